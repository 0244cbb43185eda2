/*
 * Syncs save data with the cloud while the game loads, then starts the level once.
 * HandleOnCloudLoadComplete unsubscribes itself and passes the decoded cloud bytes to ASS.SetData,
 * which keeps whichever copy has more play time. A 15-second Invoke of LoadLevel covers a cloud
 * load that never completes, and the loading flag lets only the first LoadLevel call reach
 * LoadManager.
 */
using UnityEngine;
using System.Collections;
using Trollpants.CloudOnce;
using dalreno;

public class Play : Singleton<Play>
{
	LoadManager lm;
	bool loading;

	public void InitCloud(LoadManager loadMan)
	{
		lm = loadMan;

		if(!Cloud.IsSignedIn)
		{
			Cloud.OnCloudLoadComplete += HandleOnCloudLoadComplete;
			print("##### INITIALIZING CLOUD ######");
			Cloud.Initialize(true,true,true);

			if(lm!=null)
			lm.loadingText.text="SYNCING PROGRESS";
			
		}else
		{
			Cloud.OnCloudLoadComplete += HandleOnCloudLoadComplete;
			LoadGame();

			if(lm!=null)
			lm.loadingText.text="LOADING PROGRESS";
		}
		Invoke("LoadLevel",15f);
	}
	
	IEnumerator ForceLoad()
	{
		yield return new WaitForSeconds(15f);
		LoadLevel();
	}

	public void SaveGame()
	{
		if(Cloud.IsSignedIn)
		{
			// The whole local save file travels as one Base64 string in CloudVariables.GameData.
			string cloudData = System.Convert.ToBase64String(Singleton<ASS>.Instance.GetData());
			if(!string.IsNullOrEmpty(cloudData))
			{
				CloudVariables.GameData=cloudData;
				Cloud.Storage.Save();
			}
		}
	}
	
	public void LoadGame()
	{
		if(Cloud.IsSignedIn)
		{
			Cloud.Storage.Load();
		}
		else
		{
			LoadLevel();
		}
	}

	void LoadLevel()
	{
		if(lm!=null)
		if(loading==false)
		{
			loading=true;
			lm.LoadGame();
		}

	}

	void HandleOnCloudLoadComplete (bool success)
	{
		// StopAllCoroutines does not cancel the pending Invoke, but the loading flag makes that
		// later call do nothing.
		StopAllCoroutines();
		Cloud.OnCloudLoadComplete -= HandleOnCloudLoadComplete;
		if (success)
		{
			ProcessCloudData();
		}
		else
		{
			LoadLevel();
		}
	}

	public void EraseGame()
	{
		Singleton<ASS>.Instance.DeleteData();
		SaveGame();
	}

	public void ProcessCloudData()
	{
		if(lm!=null)
		lm.loadingText.text="LOADING PROGRESS";
		if(!string.IsNullOrEmpty(CloudVariables.GameData))
		{
			byte[] serverData = null;
			
			// A malformed Base64 string leaves serverData null, so the local data is kept.
			try
			{
				serverData = System.Convert.FromBase64String(CloudVariables.GameData);
			}
			catch(System.Exception)
			{
				serverData = null;
				
			}
			
			//check the cloud data isn't null. If there is cloud data, set the
			//local player data equal to the cloud player data
			if(serverData != null)
			{
				Singleton<ASS>.Instance.SetData(serverData);
			}
		}
		
		LoadLevel();
	}
	
	public void IncrementAchievement(string id,int amount,bool something)
	{
		
	}
		
}
