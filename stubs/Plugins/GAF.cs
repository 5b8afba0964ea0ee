// Stand-in for the GAF converter runtime (Flash animations). Not the plugin's code: written from the
// game's calls. The game names the namespaces GAF and GAF.Core in using directives.
namespace GAF.Core
{
	/// <summary>Makes the namespaces GAF and GAF.Core exist, as the game's using directives need.</summary>
	public static class StandIn { }
}
