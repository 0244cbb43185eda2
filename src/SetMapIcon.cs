/*
 * Copies map icon settings between this object's DMMapIcon and targetMapIcon when the chosen event
 * fires, which includes another script calling OnUse. By default this object's icon is the source.
 * With flip set, the target becomes the source and the settings are written into this object's
 * icon.
 */
using UnityEngine;
using DMM;

[AddComponentMenu("WL/SetMapIcon")]
public class SetMapIcon : MonoBehaviour
{
	public enum Init
	{
		OnAwake,
		OnDestroy,
		OnTriggerEnter,
		OnTriggerExit,
		OnMessage,
		OnUse
	}
	
	public Init initialize = Init.OnAwake;
	public DMMapIcon targetMapIcon;
	public bool flip = false;
	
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

    public void OnUse()
    {
		print("fucking shit ");
        if (initialize == Init.OnUse)
        {
            Process();
        }
    }
	
	public void Process ()
	{
		DMMapIcon sourceMapIcon = GetComponent<DMMapIcon>();
		if (flip)
		{
			// The swap is stored in the targetMapIcon field, so after a flipped call that field
			// refers to this object's own icon.
			DMMapIcon tmp = targetMapIcon;
			targetMapIcon = sourceMapIcon;
			sourceMapIcon = tmp;
		}
		// Without a source icon nothing is copied. Otherwise every listed property on the target
		// is overwritten, including enabled.
		if (sourceMapIcon != null)
		{
			targetMapIcon.enabled = sourceMapIcon.enabled;
			targetMapIcon.directionIcon = sourceMapIcon.directionIcon;
			targetMapIcon.icon = sourceMapIcon.icon;
			targetMapIcon.iconName = sourceMapIcon.iconName;
			targetMapIcon.rotate = sourceMapIcon.rotate;
			targetMapIcon.rotateWithMap = sourceMapIcon.rotateWithMap;
			targetMapIcon.scaleWithZoom = sourceMapIcon.scaleWithZoom;
			targetMapIcon.tint = sourceMapIcon.tint;
			targetMapIcon.useDirectionIndicator = sourceMapIcon.useDirectionIndicator;
			targetMapIcon.visibleOffMap = sourceMapIcon.visibleOffMap;
			targetMapIcon.visibleOnDisable = sourceMapIcon.visibleOnDisable;
			targetMapIcon.visibleOnFullMap = sourceMapIcon.visibleOnFullMap;
		}
	}
}
