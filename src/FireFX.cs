using UnityEngine;

/// <summary>
/// Muzzle effect of a gun: the flash shows for a moment on each shot, turned at random; the
/// light is only used for the player's shots.
/// </summary>
public class FireFX : MonoBehaviour
{
	public GameObject flash;
	public GameObject playerLight;
	public float flashTime = 0.05f;

	void Awake()
	{
		HideFX();
	}

	public void ShootFX(bool isPlayer)
	{
		if (flash != null)
		{
			flash.SetActive(true);
			flash.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
		}
		if (playerLight != null)
		{
			playerLight.SetActive(isPlayer);
		}
		CancelInvoke("HideFX");
		Invoke("HideFX", flashTime);
	}

	void HideFX()
	{
		if (flash != null)
		{
			flash.SetActive(false);
		}
		if (playerLight != null)
		{
			playerLight.SetActive(false);
		}
	}
}
