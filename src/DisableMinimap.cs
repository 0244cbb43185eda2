/*
 * Button actions: toggles the map panel, hides the canvas for three seconds, and applies the Joint
 * and Malt drugs through DrugInventory.
 */
using UnityEngine;
using dalreno;
using PixelCrushers.DialogueSystem;

public class DisableMinimap : MonoBehaviour
{
	public GameObject mappanel;
	public GameObject canvas;

	void Start()
	{

	}

	void Update()
	{

	}

	public void GetHigh()
	{
		Singleton<DrugInventory>.Instance.TakeDrugs("Joint");
		Singleton<DrugInventory>.Instance.TakeDrugs("Malt");
	}

	public void Toggle()
	{
		mappanel.SetActive(!mappanel.activeInHierarchy);
	}

	public void TimedDisable()
	{
		canvas.SetActive(false);
		// Invoke looks up CanvasEnable by name, so renaming that method stops the canvas from
		// coming back.
		Invoke("CanvasEnable", 3f);
	}

	private void CanvasEnable()
	{
		canvas.SetActive(true);
	}
}
