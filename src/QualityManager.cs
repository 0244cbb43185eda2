/*
 * Holds the per-level quality presets and applies the chosen one across the scene. SetQualityTo
 * picks a preset by index. InitSettings then pushes it to Unity's quality level, the registered
 * ShaderSwitcher and ObjectSwitcher lists, the two props, the flare layer, the camera render
 * distances and the active SpawnerManagers, and finally raises onQualityChanged. The starting
 * level comes from GameSettings in Start; until then the first preset is current.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class QualitySetting
{
	/// <summary>
	/// Passed to QualitySettings.SetQualityLevel and also used here as a tier: 0 turns off the
	/// flare and effects, and 1 and 2 decide how many props exist.
	/// </summary>
	public int qualityLevel;

	public Shader objectShader;
	[Space(10)]
	public float clippingDistance = 150;
	public float fogStart = 50f;
	public float fogEnd = 150f;

	public float propDistance = 100f;

	public float npcDistance = 80f;
	public int npcMaxCount = 20;
	public float carDistance = 100f;
	public int carMaxCount = 5;

	[Space(10)]
	public bool simpleCars = true;
	public bool simpleWater = true;
	public bool simpleTerrain = true;
}

public class QualityManager : dalreno.Singleton<QualityManager>
{
	public delegate void OnQualityChanged(QualitySetting setting);
	public OnQualityChanged onQualityChanged;
	public int qualityLevel = 0;
	public GameObject ocean;
	public FlareLayer flare;
	public QualitySetting[] qualitySettings;
	public QualitySetting maxLimits { get { return qualitySettings[qualitySettings.Length - 1]; } }

	private Transform player;
	private QualitySetting currentQuality;
	private RenderDistances renderSettings;
	private DMM.DMMap map;
	
	public GameObject[] props;

	private List<ShaderSwitcher> shaderObjects = new List<ShaderSwitcher>();
	private List<ObjectSwitcher> switchableObjects = new List<ObjectSwitcher>();
	
	
	/// <summary>
	/// Instances of props[0] and props[1], created and destroyed by ManageProps; a null slot means
	/// that prop is not in the scene.
	/// </summary>
	private GameObject[] activeProps = new GameObject[2];
	void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		renderSettings = FindObjectOfType<RenderDistances>();
		map = FindObjectOfType<DMM.DMMap>();
		// Set here so CurrentQuality is non-null for components that read it before Start applies
		// the saved level.
		currentQuality = qualitySettings[0];
	}
		
	void Start()
	{
		player = Manager.Instance.stoner.player;
		qualityLevel = GameSettings.Instance.GetSetting (Setting.Type.Quality).Value;
		SetQualityTo (qualityLevel);
	}

	public Transform Player
	{
		get {
			if (player == null) {
				player = FindObjectOfType<StonerController>().transform;
				return Player;
			}
			return player;
		}
		
	}

	public QualitySetting CurrentQuality
	{
		set
		{
			currentQuality = value;
		}
		get
		{
			return currentQuality;
		}
	}
	
	public void AddObject(ShaderSwitcher item)
	{
		shaderObjects.Add(item);
	}
	
	public void RemoveObject(ShaderSwitcher item)
	{
		shaderObjects.Remove(item);
	}

	public void AddObject(ObjectSwitcher item)
	{
		switchableObjects.Add(item);
	}
	
	public void RemoveObject(ObjectSwitcher item)
	{
		switchableObjects.Remove(item);
	}

	public void SetQualityTo(int qualityLevel)
	{
		// Levels past the end are ignored and the current preset stays. A negative level passes
		// this check and throws on the array index.
		if(qualitySettings.Length > qualityLevel)
		{
			CurrentQuality = qualitySettings[qualityLevel];
			InitSettings();
		}
	}

	public void InitSettings()
	{
		// Set unity quality
		QualitySettings.SetQualityLevel(CurrentQuality.qualityLevel);
		
		// shaders
		foreach(ShaderSwitcher sw in shaderObjects)
		{
			sw.SetShader(CurrentQuality.objectShader);
		}
		
		foreach(ObjectSwitcher sw in switchableObjects)
		{
			sw.Switch(CurrentQuality.qualityLevel);
		}

		ManageProps();

		flare.enabled = CurrentQuality.qualityLevel > 0;

		renderSettings.ChangeCameraSettings(CurrentQuality);

		// Spawners are looked up on each call rather than registered, so only those active in the
		// scene at that moment are updated.
		SpawnerManager[] spawners = FindObjectsOfType<SpawnerManager>();
		foreach(SpawnerManager sm in spawners)
		{
			sm.QualityChanged();
		}

		if (onQualityChanged != null)
		{
			onQualityChanged(CurrentQuality);
		}
	}

	public void ToggleQuality()
	{
		qualityLevel++;
		// Cycles through the presets: with three presets, level 2 goes to 3 and wraps back to 0.
		if(qualityLevel >= qualitySettings.Length)
		{
			qualityLevel = 0;
		}

		SetQualityTo(qualityLevel);
	}

	public bool IsWithinDistance(Vector3 objectPosition, float distance)
	{
		// The cached field is checked rather than the Player getter, so every distance test fails
		// until Start has set it.
		if(player == null)
		{
			return false;
		}
		// Comparing against the squared distance avoids a square root.
		return UT.SqrDistance (objectPosition, Player.position) < UT.Sqr (distance);
	}
	
		
	private void ManageProps()
	{
		bool unloadAssets = false;
		// Level 0 removes both props, level 1 keeps only the first and level 2 creates both; any
		// other level leaves the props as they are. Assets are unloaded only after something was
		// destroyed.
		switch(currentQuality.qualityLevel)
		{
			case 0:
                for (var i = 0; i < activeProps.Length; i++)
                {
                    if (activeProps[i] != null)
                    {
                        Destroy(activeProps[i]);
                        activeProps[i] = null;
                        unloadAssets = true;
                    }
                }
				break;
			case 1:
				if(activeProps[0] == null)
				{
					activeProps[0] = Instantiate(props[0]);
				}
				
				if(activeProps[1] != null)
				{
					Destroy(activeProps[1]);
					activeProps[1] = null;
					unloadAssets = true;
				}
				break;
			case 2:
				for(int i=0; i<activeProps.Length; i++)
				{
					if(activeProps[i] == null)
					{
						activeProps[i] = Instantiate(props[i]);
					}
				}
				break;
		}
		
		// From docs
		// Another common cause of memory issues is the sharing of assets between several scenes. 
		// Assets are shared often, between a static menu scene and scenes with actual game play. 
		// Assets contain the mipmaps of textures so potentially switching scenes only to load the 
		// same texture again (in a different mipmap) will increase the memory load within the 
		// opened scene. It is best to unload such assets manually.
		if(unloadAssets)
		{
			Resources.UnloadUnusedAssets();
		}
	}
}
