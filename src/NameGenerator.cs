/*
 * Builds random full names from three text assets, keeping only the first space-separated word of
 * each line. GetName joins a random first name of the requested gender with a random last name.
 * Each part keeps its first character and lowercases the rest, so "JOHN" and "SMITH" give "John
 * Smith".
 */
using UnityEngine;
using System.Linq;
using dalreno;

public class NameGenerator : Singleton<NameGenerator> 
{
	public TextAsset maleAsset;
	public TextAsset femaleAsset;
	public TextAsset lastAsset;

	string[] maleNames;
	string[] femaleNames;
	string[] lastNames;
	void Awake()
	{
		maleNames=ProcessNames(maleAsset);
		femaleNames=ProcessNames(femaleAsset);
		lastNames=ProcessNames(lastAsset);
	}

	/// <summary>
	/// Each list must hold at least one name for the indexing below to succeed.
	/// </summary>
	public string GetName(bool isMale)
	{
		string name;
		if(isMale)
		{
			name=maleNames[Random.Range(0,maleNames.Length)];
		}else
		{
			name=femaleNames[Random.Range(0,femaleNames.Length)];
		}
		string lastName = lastNames[Random.Range(0,lastNames.Length)];

		return CapitalizeFirst(name) +" "+CapitalizeFirst(lastName);
	}

	string CapitalizeFirst(string text)
	{
		return text.Substring(0,1) +"" +text.Substring(1,text.Length-1).ToLower();
	}
	
	public string[] ProcessNames(TextAsset asset)
	{
		string[] tempLines=asset.text.Split(new string[]{ "\r\n","\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries).ToArray();
		
		//Split out just the first name (useful when assets containing more than one name per line)
		for (int i=0;i<tempLines.Length;i++) {
			tempLines[i]=tempLines[i].Split(new string[]{ " "}, System.StringSplitOptions.RemoveEmptyEntries)[0];
		}
		
		return tempLines;
	}
}
