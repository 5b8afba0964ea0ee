/*
 * Wraps the U3DXT iCloudPrefs key-value store behind typed read and write methods that first check
 * for an iCloud account and report failure by throwing exceptions. Reads synchronize before
 * testing the key and throw when it is absent. Writes validate the key (and, for strings, the
 * value) before setting it; only WriteFile and SyncAndSaveData synchronize afterwards. The scene's
 * single manager is found lazily through Instance, and SaveToICloud and LoadFromICloud forward to
 * an iCloudSystem in the scene. On a device, Start subscribes to the account-change and
 * external-change events, and OnDestroy removes those subscriptions.
 */
using System;
using U3DXT.iOS.Data;
using U3DXT.iOS.GUI;
using UnityEngine;

public class iCloudManager : MonoBehaviour
{
	/// <summary>
	/// Holds the lookup result; while no manager exists, FindObjectOfType is retried on every read
	/// of Instance.
	/// </summary>
	private static iCloudManager instance;
	
	public static iCloudManager Instance
	{
		get
		{
			// Unity's overloaded == also treats a destroyed component as null, so a destroyed
			// manager triggers a fresh scene search.
			if (instance == null)
				instance = FindObjectOfType<iCloudManager>();
			
			return instance;
		}
	}
	
    void Start ()
    {
        // Handlers are added only on a device, but OnDestroy removes them unconditionally;
        // removing a handler that was never added is a no-op for C# events.
        if (U3DXT.Core.CoreXT.IsDevice)
        {
            iCloudPrefs.AccountChanged += OnAccountChanged;
            iCloudPrefs.ValuesChangedExternally += OnValuesChanged;
        }
    }

    protected void OnDestroy()
    {
        iCloudPrefs.AccountChanged -= OnAccountChanged;
        iCloudPrefs.ValuesChangedExternally -= OnValuesChanged;
    }

    private void OnAccountChanged(object sender, EventArgs e)
    {
    }

    private void OnValuesChanged(object sender, iCloudPrefsChangedEventArgs e)
    {
    }

    /// <summary>
    /// Throws iCloudNotConnectedException when no account ID is present, and
    /// iCloudKeyNotFoundException when the key is absent after synchronizing.
    /// </summary>
    public string GetFile(string fileName)
	{
        if (IsICloudConnected())
        {
            iCloudPrefs.Synchronize();
            
            if (iCloudPrefs.HasKey(fileName))
            {
                return iCloudPrefs.GetString(fileName);
            }
            else
            {
                throw new iCloudKeyNotFoundException();
            }
        }
        else
        {
            throw new iCloudNotConnectedException();
        }
    }

    public string GetStringFromKey(string key)
    {
        if (IsICloudConnected())
        {
            iCloudPrefs.Synchronize();

            if (iCloudPrefs.HasKey(key))
            {
                return iCloudPrefs.GetString(key);
            }
            else
            {
                throw new iCloudKeyNotFoundException();
            }
        }
        else
        {
            throw new iCloudNotConnectedException();
        }
    }

    /// <summary>
    /// The HasKey check makes a missing key throw rather than return the store's default of 0.
    /// </summary>
    public int GetIntFromKey(string key)
    {
        if (IsICloudConnected())
        {
            iCloudPrefs.Synchronize();

            if (iCloudPrefs.HasKey(key))
            {
                return iCloudPrefs.GetInt(key);
            }
            else
            {
                throw new iCloudKeyNotFoundException();
            }
        }
        else
        {
            throw new iCloudNotConnectedException();
        }
    }

    public float GetFloatFromKey(string key)
    {
        if (IsICloudConnected())
        {
            iCloudPrefs.Synchronize();

            if (iCloudPrefs.HasKey(key))
            {
                return iCloudPrefs.GetFloat(key);
            }
            else
            {
                throw new iCloudKeyNotFoundException();
            }
        }
        else
        {
            throw new iCloudNotConnectedException();
        }
    }

    /// <summary>
    /// Null or empty text is rejected before the connection check, so it fails even offline;
    /// fileName itself is not validated.
    /// </summary>
    public void WriteFile(string fileName, string text)
	{
        if (text == null || text.Equals(string.Empty))
        {
            throw new iCloudFailedToWriteFileException();
        }

        if (IsICloudConnected())
        {
            iCloudPrefs.SetString(fileName, text);
            // Unlike WriteKey, this write synchronizes immediately.
            iCloudPrefs.Synchronize();
        }
        else
        {
            throw new iCloudNotConnectedException();
        }
    }

    /// <summary>
    /// Both key and value must be non-empty. The int and float overloads check only the key, so 0
    /// is a valid value. No WriteKey overload synchronizes; callers end a batch with
    /// SyncAndSaveData.
    /// </summary>
    public void WriteKey(string key, string value)
    {
        if(key == null || key.Equals(string.Empty) || value == null || value.Equals(String.Empty))
        {
            throw new iCloudFailedToSaveKeyException();
        }

        if (IsICloudConnected())
        {
            iCloudPrefs.SetString(key, value);
        }
        else
        {
            throw new iCloudNotConnectedException();
        }
    }

    public void WriteKey(string key, int value)
    {
        if (key == null || key.Equals(String.Empty))
        {
            throw new iCloudFailedToSaveKeyException();
        }

        if (IsICloudConnected())
        {
            iCloudPrefs.SetInt(key, value);
        }
        else
        {
            throw new iCloudNotConnectedException();
        }
    }

    public void WriteKey(string key, float value)
    {
        if (key == null || key.Equals(String.Empty))
        {
            throw new iCloudFailedToSaveKeyException();
        }

        if (IsICloudConnected())
        {
            iCloudPrefs.SetFloat(key, value);
        }
        else
        {
            throw new iCloudNotConnectedException();
        }
    }

    /// <summary>
    /// Synchronizes once after a batch of WriteKey calls; throws when no account ID is present.
    /// </summary>
    public void SyncAndSaveData()
    {
        if (IsICloudConnected())
        {
            iCloudPrefs.Synchronize();
        }
        else
        {
            throw new iCloudNotConnectedException();
        }
    }

    /// <summary>
    /// Searches the scene for an iCloudSystem on each call; if none exists, the null result makes
    /// the call throw NullReferenceException.
    /// </summary>
    public void SaveToICloud()
    {
        FindObjectOfType<iCloudSystem>().SaveToICloud();
    }
    
    public void LoadFromICloud()
    {
        FindObjectOfType<iCloudSystem>().LoadFromICloud();
    }
	
    /// <summary>
    /// Connection is judged only by a non-empty account ID; nothing here checks the network.
    /// </summary>
    public bool IsICloudConnected()
    {
        if (iCloudPrefs.iCloudID == null || iCloudPrefs.iCloudID.Equals(string.Empty))
            return false;
        else
            return true;
    }

    /// <summary>
    /// Reads the flag that SaveToICloud writes as 1 after its batch, without a connection check. A
    /// missing key reads as 0, so this returns true only for exactly 1.
    /// </summary>
    public bool HasSaveData()
    {
        int hasData = iCloudPrefs.GetInt(iCloudSystem.ICLOUD_SAVEDATA, 0);

        if (hasData == 1) return true;
        return false;
    }

}
