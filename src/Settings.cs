using UnityEngine;
using System;
using Ionic.Zip;

/// <summary>
/// Persists across scene loads and owns the music and sound-effect toggles, their volumes, crash
/// info and achievement calls.
/// </summary>
public class Settings : MonoBehaviour
{
	public const string CRASH_INFO = "LastCrashedAt";

	public const string CD_PPREFS_VER = "ChickyDuoAppVersion";
	public const string CD_CURRENT_VER = "1.1";

	public const int CHAPTER_ONE = 1;
	public const int CHAPTER_TWO = 4;
	public const int CHAPTER_THREE = 5;
	public const int CHAPTER_FOUR = 6;
	public const int CHAPTER_FIVE = 8;
	public const string EMPTY_SCENE = "EmptyScene";
	public const string MAIN_MENU = "MainMenu";

	private float _bgmVolume;
	private float _sfxVolume;
	public bool _bgmToggle = true;
	public bool _sfxToggle = true;
	public float BGM_MAXVOLUME = 0.8f;
	public float SFX_MAXVOLUME = 0.7f;
	private GameObject _dev;
	private bool _allowDeveloperMode;
	
	private const int FRAME_RATE = 60;

	private bool promptRate;
	private bool isDeciding;
	private float sizel;

	void Awake() 
	{
		// Survives scene loads, so OnLevelWasLoaded reapplies the saved toggles in every new
		// scene.
		DontDestroyOnLoad(gameObject);
		// Volumes start at max. LoadAudioSettings then drops either one to 0 if its stored setting
		// is off.
		_bgmVolume = BGM_MAXVOLUME;
		_sfxVolume = SFX_MAXVOLUME;
		LoadAudioSettings();

		Application.targetFrameRate = FRAME_RATE;

		if (_dev == null)
		{
			_dev = Instantiate(Resources.Load("Prefabs/DevMode")) as GameObject;			
			if(!_allowDeveloperMode)_dev.GetComponent<BoxCollider2D>().enabled = false;
		}
	}

	void OnLevelWasLoaded(int level)
	{
		if(Application.loadedLevelName.Equals(EMPTY_SCENE))
		{
			CustomLogger.Log("[Settings.cs] Info: OnLevelWasLoaded() called in Empty Scene");
			return;
		}
		
		// Reapplying the toggles snaps volume to max or 0, which discards any reduced level or
		// fade still running.
		UpdateAudioSettings();
	}

	void SaveAudioSettings(string audioType, string onOrOff)
	{
		PlayerPrefs.SetString(audioType, onOrOff);
	}

	void LoadAudioSettings()
	{
		// A missing key counts as "On". Any stored value other than "On" counts as off.
		if(PlayerPrefs.GetString("BGM", "On").Equals("On"))
			SetBGMToggle(true);
		else
			SetBGMToggle(false);

		if(PlayerPrefs.GetString("SFX", "On").Equals("On"))
			SetSFXToggle(true);
		else
			SetSFXToggle(false);
	}
	
	void SetBGMToggle(bool flag)
	{
		_bgmToggle = flag;
		if (_bgmToggle)
			SetBGMVolume(BGM_MAXVOLUME);
		else
			SetBGMVolume(0);
	}
	void SetSFXToggle(bool flag)
	{
		_sfxToggle = flag;
		if (_sfxToggle)
			SetSFXVolume(SFX_MAXVOLUME);
		else
			SetSFXVolume(0);
	}	

	void SFXFadeModifier(float value)
	{
		SetSFXVolume(value);
	}
	
	void BGMFadeModifier(float value)
	{
		SetBGMVolume(value);
	}

	public void UpdateAudioSettings()
	{
		SetBGMToggle(_bgmToggle);
		SetSFXToggle(_sfxToggle);
	}

	//when the SFX/BGM is set off, the value fades off
	//when the SFX/BGM is on, the value increases to the max volume of the audio
	public void SetBGMToggle()
	{
		// Fades over one second from the current volume. Estimated time keeps the fade running
		// while Time.timeScale is 0. The setting is saved at once, not when the fade ends.
		_bgmToggle = !_bgmToggle;

		if (_bgmToggle)
		{
			LeanTween.value(gameObject, BGMFadeModifier, _bgmVolume, BGM_MAXVOLUME, 1f).setUseEstimatedTime(true);
			SaveAudioSettings("BGM", "On");
		}						
		else
		{
			LeanTween.value(gameObject, BGMFadeModifier, _bgmVolume, 0, 1f).setUseEstimatedTime(true);
			SaveAudioSettings("BGM", "Off");
		}
	}

	public void SetSFXToggle()
	{
		_sfxToggle = !_sfxToggle;

		if (_sfxToggle)
		{
			LeanTween.value(gameObject, SFXFadeModifier, _sfxVolume, SFX_MAXVOLUME, 1f).setUseEstimatedTime(true);
			SaveAudioSettings("SFX", "On");
		}
		else
		{
			LeanTween.value(gameObject, SFXFadeModifier, _sfxVolume, 0, 1f).setUseEstimatedTime(true);
			SaveAudioSettings("SFX", "Off");
		}
	}

	public void SetBGMVolume(float volume)
	{
		_bgmVolume = volume;
		AudioController.SetCategoryVolume("BGM", _bgmVolume);
	}

	public void SetSFXVolume(float volume)
	{
		_sfxVolume = volume;
		AudioController.SetCategoryVolume("AllSFX", _sfxVolume);
	}

	public void ReduceBGMVolume(float percentage)
	{
		// Does nothing while music is off.
		if (_bgmToggle) 
		{
			// The target is relative to the current volume, e.g. 50 at 0.8 fades to 0.4. Repeated
			// calls compound.
			LeanTween.value(gameObject, BGMFadeModifier, _bgmVolume, (percentage / 100f) * _bgmVolume, 1f).setUseEstimatedTime(true);
		}
	}

	public void IncreaseBGMVolume(float percentage)
	{
		if (_bgmToggle) 
		{
			// The target is percentage / 100 on a full scale and ignores the current volume, e.g.
			// 80 fades to 0.8 even if BGM_MAXVOLUME is lower.
			LeanTween.value(gameObject, BGMFadeModifier, _bgmVolume, (percentage / 100f), 1f).setUseEstimatedTime(true);
		}
	}
	
	public bool GetBGMToggle()
	{
		return _bgmToggle;
	}
	
	public bool GetSFXToggle()
	{
		return _sfxToggle;
	}
	
	public float GetBGMMaxVolume()
	{
		return BGM_MAXVOLUME;
	}
	
	public float GetSFXMaxVolume()
	{
		return SFX_MAXVOLUME;
	}

	public void RewardAchievement(string achievementCode)
	{
		GetComponent<AchievementSystem>().QueueAchievement(achievementCode);
	}

	public bool HasRewarded(string achievementCode)
	{
		return gameObject.GetComponent<AchievementSystem>().IsUnlocked(achievementCode);
	}

	/// <summary>
	/// The key is deleted on a normal quit, so if it is still present at startup the last session
	/// ended some other way.
	/// </summary>
	public void UpdateCrashInfo()
	{
		PlayerPrefs.SetString(CRASH_INFO, Application.loadedLevelName);
	}

	public void UpdateCrashInfo(string levelName)
	{
		PlayerPrefs.SetString(CRASH_INFO, levelName);
	}

	public bool GetRatingPrompt()
	{
		return promptRate;
	}

	public void SetRatingPrompt(bool rateWhenReturnToMenu)
	{
		promptRate = rateWhenReturnToMenu;
	}

	void OnApplicationQuit()
	{
		//Delete saved scene information when user exits the app normally
		PlayerPrefs.DeleteKey(CRASH_INFO);
	}

	public void RequestUnusedAssetsRelease(string message)
	{
		Resources.UnloadUnusedAssets();
	}


	/// <summary>
	/// Unlisted formats return 0, which makes GetMemorySize report 0.
	/// </summary>
	static int GetBitsPerPixel(TextureFormat format) 
	{
		switch (format) 
		{
		case TextureFormat.Alpha8: //  Alpha-only texture format, 8 bit integer
			return 8;
		case TextureFormat.ARGB4444: //  A 16 bits/pixel texture format. Texture stores color with an alpha channel.
			return 16;
		case TextureFormat.RGB24:// A color texture format, 8 bits per channel.
			return 24;
		case TextureFormat.RGBA32: //  Color with alpha texture format, 8 bits per channel.
			return 32;
		case TextureFormat.ARGB32: //  Color with alpha texture format, 8 bits per channel.
			return 32;
		case TextureFormat.RGB565: //  A 16 bit color texture format.
			return 16;
		case TextureFormat.DXT1: // Compressed color texture format.
			return 4;
		case TextureFormat.DXT5: // Compressed color with alpha channel texture format.
			return 8;
		case TextureFormat.PVRTC_RGB2: //  PowerVR (iOS) 2 bits/pixel compressed color texture format.
			return 2;
		case TextureFormat.PVRTC_RGBA2: //  PowerVR (iOS) 2 bits/pixel compressed with alpha channel texture format.
			return 2;
		case TextureFormat.PVRTC_RGB4: //  PowerVR (iOS) 4 bits/pixel compressed color texture format.
			return 4;
		case TextureFormat.PVRTC_RGBA4: //  PowerVR (iOS) 4 bits/pixel compressed with alpha channel texture format.
			return 4;
		case TextureFormat.ETC_RGB4: //  ETC (GLES2.0) 4 bits/pixel compressed RGB texture format.
			return 4;
		case TextureFormat.ATC_RGB4: //  ATC (ATITC) 4 bits/pixel compressed RGB texture format.
			return 4;
		case TextureFormat.ATC_RGBA8: //  ATC (ATITC) 8 bits/pixel compressed RGB texture format.
			return 8;
		case TextureFormat.BGRA32: //  Color with alpha texture format, 8 bit integer per channel, BGRA byte ordering.
			return 32;
		case TextureFormat.ATF_RGB_DXT1: // Flash ATF compressed formats.
		case TextureFormat.ATF_RGBA_JPG:
		case TextureFormat.ATF_RGB_JPG:
			return 0;
		default:
			return 0;
		}
	}

	public static int GetMemorySize(Texture2D texture) 
	{
		int sizeW = texture.width;
		int sizeH = texture.height;
		if (texture is Texture2D) 
		{
			// The formula to calculate a texture memory requirement is:
			// bits per pixel * mipmap factor * width * height / 8
			int bitsPerPixel = GetBitsPerPixel(texture.format);
			int mipMapCount = texture.mipmapCount;
			int mipLevel = 1;
			int mem = 0;
			// Sums every mip level, halving each side with integer division. A 1024x1024 RGBA32
			// texture with 11 mips comes to 5,592,404 bytes.
			while (mipLevel <= mipMapCount) {
				mem += (int)((long)sizeW * sizeH * bitsPerPixel / 8);
				sizeW /= 2;
				sizeH /= 2;
				mipLevel++;
			}
			
			// Truncates to whole megabytes, so the example above gives 5 and anything under 1 MB
			// gives 0.
			return mem / 1048576;
		}
		return 0;
	}
}
