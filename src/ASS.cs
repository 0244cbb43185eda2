/*
 * Keeps the game's save data in one file in the Android app's internal directory, with an
 * in-memory ES2Data copy that every getter reads. Setters update the copy and write one tag to
 * disk, and getters fall back to a caller default when a tag is absent. Cloud blobs come in
 * through SetData and Conflict, which compare their timePlayed tag with local play time. Each
 * method that replaces or deletes the file ends with LoadAll, so the copy matches the disk.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using RG_GameCamera;
using dalreno;

public class ASS : Singleton<ASS>
{
	public ES2Data data;
	private ES2Writer writer;
	public string internalPath=String.Empty;
	/// <summary>
	/// After Awake this becomes the internal directory plus the file name plus the tag query, so
	/// save+tag addresses one tag inside the same file that LoadAll reads.
	/// </summary>
	private static string save="thl.dat2?tag=";
	private static string file="thl.dat2";

	void Awake()
	{
		ES2.Init();
		internalPath=GetInternal();
		save = internalPath + save;
		file = internalPath + file;
		DontDestroyOnLoad(this);

		LoadAll();
	}

	public byte[] GetData()
	{
		return ES2.LoadRaw(file);
	}

	public void SetData(byte[] data)
	{
		ES2.SaveRaw(data,internalPath+"temp.dat");
		// Local play time defaults to 1 when it is untagged, so on a fresh install cloud data with
		// more than one second of play wins. For example, a cloud value of 120 against a local 90
		// overwrites the file, while 80 against 90 leaves it alone.
		if(ES2.Exists(internalPath+"temp.dat?tag=timePlayed"))
		{
			float cloudTime = ES2.Load<float>(internalPath+"temp.dat?tag=timePlayed");
			print("Cloud "+ cloudTime + " : "+GetFloat("timePlayed",1f));

			if(cloudTime > GetFloat("timePlayed",1f))
				ES2.SaveRaw(data,file);
		}else
		{
			Debug.Log("No Cloud Data Found");
		}
		ES2.Delete(internalPath+"temp.dat");

		LoadAll();
	}

	public void DeleteData()
	{
		ES2.Delete(file);
		LoadAll();
	}
	
	/// <summary>
	/// Unlike DeleteData, this leaves the in-memory copy untouched. Later setters start a new file
	/// that holds only the tags they write, while getters still see the old values.
	/// </summary>
	public void DeleteBeforeSave() 
	{
		ES2.Delete(file);
	}

	public  byte[] Conflict(byte[] local, byte[] server)
	{
		// Both blobs go to scratch files only so their timePlayed tags can be read, and they are
		// deleted before returning.
		ES2.SaveRaw(local,internalPath+"lc.dat");
		ES2.SaveRaw(server,internalPath+"sr.dat");

		// Compares by timePlayed read as float, as it is saved; ties keep the local copy.
		float localTime=ES2.Load<float>(internalPath+"lc.dat?tag=timePlayed");
		float serverTime=ES2.Load<float>(internalPath+"sr.dat?tag=timePlayed");

		ES2.Delete(internalPath+"lc.dat");
		ES2.Delete(internalPath+"sr.dat");

		if(localTime>=serverTime)
		{
			return local;
		}
		else
		{
			return server;
		}
	}

	public void LoadAll()
	{
		if(ES2.Exists(file))
		{
			data=ES2.LoadAll(file);
		}else
		{
			data= new ES2Data();
		}
	}

	/// <summary>
	/// Each setter updates the in-memory copy first, so getters see the value at once, and then
	/// writes that single tag to disk.
	/// </summary>
	public void SetString(string tag,string value)
	{
		data.Add(tag,value);
		ES2.Save<string>(value,save+tag);
	}
			
	public void SetInt(string tag,int value)
	{
		data.Add(tag,value);
		ES2.Save<int>(value,save+tag);
	}
		
	public void SetFloat(string tag,float value)
	{
		data.Add(tag,value);
		ES2.Save<float>(value,save+tag);
	}

	public void SetLong(string tag,long value)
	{
		data.Add(tag,value);
		ES2.Save<long>(value,save+tag);
	}
		
	public void SetIntArray(string tag,int[] value)
	{
		data.Add(tag,value);
		ES2.Save<int>(value,save+tag);
	}
	
	public void Set<T>(string tag,T value)
	{
		data.Add(tag,value);
		ES2.Save<T>(value,save+tag);
	}
	
	/// <summary>
	/// Removes the tag from both the in-memory copy and the file, so getters return their default
	/// afterwards.
	/// </summary>
	public void Delete(string tag)
	{
		data.loadedData.Remove(tag);
		ES2.Delete(save+tag);
	}
	
	public void SetDictionary<TKey, TValue>(string tag, Dictionary<TKey,TValue> value)
	{
		data.Add(tag,value);
		ES2.Save<TKey,TValue>(value,save+tag);
	}
	
	public void SetList<T>(string tag,List<T> value)
	{
		data.Add(tag,value);
		ES2.Save<T>(value,save+tag);
	}
	
	public void SetArray<T>(string tag,T[] value)
	{
		data.Add(tag,value);
		ES2.Save<T>(value,save+tag);
	}
	
		
	public string GetString(string tag, string dValue)
	{
		if(data.TagExists(tag))
		{
			return data.Load<string>(tag);
		}else
		{
			return dValue;
		}
	}
			
	public int GetInt(string tag,int dValue)
	{
		if(data.TagExists(tag))
		{
			return data.Load<int>(tag);
		}else
		{
			return dValue;
		}
	}
		
	public float GetFloat(string tag,float dValue)
	{
		if(data.TagExists(tag))
		{
			return data.Load<float>(tag);
		}else
		{
			return dValue;
		}
	}
	public long GetLong(string tag,long dValue)
	{
		if(data.TagExists(tag))
		{
			return data.Load<long>(tag);
		}else
		{
			return dValue;
		}
	}
	
	public T Get<T>(string tag,T dValue)
	{
		if(data.TagExists(tag))
		{
			return data.Load<T>(tag);
		}else
		{
			return dValue;
		}
	}
	
	
	public T[] GetArray<T>(string tag,T[] dValue)
	{
		if(data.TagExists(tag))
		{
			return data.LoadArray<T>(tag);
		}else
		{
			return dValue;
		}
	}

	/// <summary>
	/// Without a default, a missing tag yields a new empty array rather than null.
	/// </summary>
	public T[] GetArray<T>(string tag)
	{
		if(data.TagExists(tag))
		{
			return data.LoadArray<T>(tag);
		}else
		{
			return new T[0];
		}
	}

	public Dictionary<TKey, TValue> GetDictionary<TKey,TValue>(string tag, Dictionary<TKey, TValue> dValue)
	{
		if(data.TagExists(tag))
		{
			return data.LoadDictionary<TKey,TValue>(tag);
		}else
		{
			return dValue;
		}
	}
	
	
	public List<T> GetList<T>(string tag,List<T> dValue)
	{
		if(data.TagExists(tag))
		{
			return data.LoadList<T>(tag);
		}else
		{
			return dValue;
		}
	}
	

	public int GetLevel()
	{
		// The level is the first element of the wl array, and a missing or empty array gives 0.
		int[] w = GetArray<int>("wl",new int[0]);
		if(w.Length>0)return w[0];
		return 0;
	}

	/// <summary>
	/// Returns the app's private files directory as a canonical path with a trailing slash. The
	/// path is fetched from the current Unity activity through the Android Java bridge.
	/// </summary>
	public string GetInternal()
	{
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject dir = ca.Call<AndroidJavaObject>("getFilesDir");
		string ip=dir.Call<string>("getCanonicalPath");
		return ip+"/";
	}
}
