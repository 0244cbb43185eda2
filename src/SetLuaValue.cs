/*
 * Sets one Dialogue System Lua variable when the chosen event fires, after converting the
 * inspector string value to the chosen type.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

[AddComponentMenu("WL/SetLuaValue")]
public class SetLuaValue : MonoBehaviour
{
	public enum Init
	{
		OnAwake,
		OnDestroy,
		OnTriggerEnter,
		OnTriggerExit,
		OnMessage
	}
	
	public enum Type
	{
		Int,
        Double,
		String,
		Bool
	}
	
	public Init initialize = Init.OnAwake;
	public SetLuaValue.Type type = Type.Int;
	
	public string variable;
	public string value;
	
	public bool increment = true;
	
	void Start ()
	{
		if (initialize == Init.OnAwake)
		{
			Process ();
		}
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (initialize == Init.OnTriggerEnter && other.GetComponent<NPCPlayer> () != null) 
		{
			Process ();
		}
	}
	
	void OnTriggerExit (Collider other)
	{
		if (initialize == Init.OnTriggerExit && other.GetComponent<NPCPlayer> () != null) 
		{
			Process ();
		}
	}
	
	void OnDestroy ()
	{
		if (initialize == Init.OnDestroy) 
		{
			Process ();
		}
	}
	
	void Process ()
	{
		switch (type) 
		{
		case Type.Int:
			// int.Parse turns "3" into 3, but it throws FormatException on text such as "3.5" or
			// an empty value, and then the variable is left unchanged.
			DialogueLua.SetVariable (variable, int.Parse (value));
			break;

            case Type.Double:
                // double.Parse uses the current culture, so the decimal separator in value must
                // match the device's locale.
                DialogueLua.SetVariable(variable, double.Parse(value));
                break;

        case Type.String:
			DialogueLua.SetVariable (variable, value);
			break;
		case Type.Bool:
			// bool.Parse accepts "true" or "false" in any letter case.
			DialogueLua.SetVariable (variable, bool.Parse (value));
			break;
		}			
	}
}
