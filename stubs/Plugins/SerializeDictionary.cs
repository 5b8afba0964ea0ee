// Stand-in for the SerializeDictionary plugin (a dictionary Unity's inspector can serialize). Not
// the plugin's code: written from the game's calls, which use it as a plain dictionary.
using System.Collections.Generic;

namespace SerializeDictionary
{
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
	}
}
