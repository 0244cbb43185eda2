/*
 * Runs the death and game-over sequence and the restart that follows it. GameOver records the
 * player's inventory worth, strips inventories unless a mission is active, slows time to half
 * speed and schedules a save. RestartGame or RestoreGame then respawns a dead player at the
 * hospital, returns time to normal and saves again. The restore flag carries the choice between
 * the two: GameOverRoutine clears it, and RestoreGame sets it just before the restart, which then
 * puts the inventories back.
 */
using UnityEngine;
using System.Collections;
using PixelCrushers.DialogueSystem;
using RG_GameCamera;
using Modes = RG_GameCamera.Modes;
using dalreno;

public class GameStateManager : Singleton<GameStateManager>
{
	public bool hood;
	public Transform hospital;
	NPCPlayer player;
	bool restore;
	public float inventoryWorth;


	void Awake()
	{
		player = FindObjectOfType<NPCPlayer>();
	}

	public void GameOver()
	{
		StartCoroutine("GameOverRoutine");
	}

	IEnumerator GameOverRoutine()
	{
		restore = false;

		// Worth is read before the removal calls below, so it reflects what the player held.
		inventoryWorth = GetInventoryWorth();

		if(!Singleton<MissionManager>.Instance.IsMissionActive())
		{
			Singleton<WeaponInventory>.Instance.RemoveInventory();
			Singleton<DrugInventory>.Instance.RemoveInventory();
			Singleton<OutfitInventory>.Instance.RemoveInventory();
			Singleton<WL>.Instance.RemoveInventory(hood);
		}

		Singleton<UI>.Instance.hudUI.Show(false);
		CameraManager.Instance.SetMode(Modes.Type.Dead);

		yield return new WaitForSeconds(0.5f);
		
		// Tweens the time scale from 1 to 0.5 over 0.5 seconds, calling SetTimescale on each step.
		LeanTween.value(this.gameObject,SetTimescale,1f,0.5f,0.5f);
		Singleton<AudioManager>.Instance.PlayMissionOver(false);

		Singleton<UI>.Instance.ShowGameoverScreen();

		// WaitForSeconds uses scaled time, and time is slowing toward 0.5 here, so this wait and
		// the next one take longer in real time.
		yield return new WaitForSeconds(0.5f);

		Singleton<SaveManager>.Instance.SaveDelayed(2f);

		yield return new WaitForSeconds(0.5f);

		if(Singleton<Manager>.Instance.stoner.PlayerNPC.IsDead)
		{
			Singleton<DrugInventory>.Instance.WearOff();

			Singleton<FXManager>.Instance.ShowDead(true);

		}
		UsableUI us = FindObjectOfType<UsableUI>();
		if(us!=null)us.HideIt();
	}

	IEnumerator RestartRoutine()
	{
		yield return new WaitForSeconds(0.5f);

		CameraManager.Instance.SetMode(Modes.Type.Universal);

		// A dead driver is pulled out of the car before being moved to the hospital.
		if(Singleton<Manager>.Instance.stoner.PlayerNPC.IsDead && Singleton<Manager>.Instance.stoner.input.mode == InputR.Mode.Driving)
		{
			Singleton<Manager>.Instance.stoner.ExitCar();
		}

		if(Singleton<Manager>.Instance.stoner.PlayerNPC.IsDead)
		{
			// The fade covers the teleport, the weapon reset and the heat clearing, and it is
			// hidden only after they finish.
			Singleton<UI>.Instance.fadeUI.Show();

			yield return new WaitForSeconds(0.5f);
			player.ResetPlayer(hospital.position);
			player.weapon.Remove();
			player.weapon = Singleton<WeaponInventory>.Instance.GetUnarmed(player);

			Singleton<FXManager>.Instance.ShowDead(false);

			Singleton<GanglandManager>.Instance.ClearHeat();
			Singleton<PoliceManager>.Instance.DespawnSWAT();

			yield return new WaitForSeconds(0.5f);
			
			Singleton<UI>.Instance.fadeUI.Hide();
			

		}
		if(restore)
		{
			Singleton<WeaponInventory>.Instance.RestoreInventory();
			Singleton<DrugInventory>.Instance.RestoreInventory();
			Singleton<OutfitInventory>.Instance.RestoreInventory();
			Singleton<WL>.Instance.RestoreInventory();
		}
		Singleton<OutfitInventory>.Instance.CheckOutfit();
		Singleton<GanglandManager>.Instance.ClearHate();
		Singleton<SaveManager>.Instance.Save();

		// Tweens from whatever scale game over left back to 1 over one second.
		LeanTween.value(this.gameObject,SetTimescale,Time.timeScale,1f,1f);

		yield return new WaitForSeconds(1f);

		Singleton<AudioManager>.Instance.PlayBGM();
		Singleton<UI>.Instance.ShowHUD();
		// ShowAlert runs two seconds later and clears the mission message afterwards, so the
		// message is shown once.
		Invoke("ShowAlert",2f);

	}

	void ShowAlert()
	{
		string t = Singleton<MissionManager>.Instance.repeatMissionMessage;
		if(!string.IsNullOrEmpty(t))
		{
			DialogueManager.ShowAlert(t,5f);
		}
		Singleton<MissionManager>.Instance.repeatMissionMessage=null;
	}
	
	public void RestoreGame()
	{
		restore =true;
		RestartGame();
	}
	
	public void RestartGame()
	{
		StartCoroutine("RestartRoutine");

	}

	public void QuitGame()
	{
		StartCoroutine("QuitRoutine");
	}

	

	IEnumerator QuitRoutine()
	{
		yield return new WaitForSeconds(1f);

	}

	void SetTimescale(float val)
	{
		Time.timeScale=val;
	}

	/// <summary>
	/// Sums owned count times price over weapons and drugs, adds Weed at 10 each, and adds the
	/// outfit price when the outfit belongs to a gang. It then keeps 30% below level 5 and 50% from
	/// level 5 on. For example, two weapons at 100 plus Weed 5 give 250, which becomes 75 at level
	/// 3 or 125 at level 5.
	/// </summary>
	float GetInventoryWorth()
	{
		float worth = 0f;
		WeaponItem[] weaponInventory = Singleton<WeaponInventory>.Instance.weaponInventory;
		for(int i=0;i<weaponInventory.Length;i++)
		{
			if(weaponInventory[i].owned>0)
			{
				worth = worth + (weaponInventory[i].owned * weaponInventory[i].price);
			}
		}

		worth = worth +(Singleton<WL>.Instance.Weed * 10);

		DrugItem[] drugInventory = Singleton<DrugInventory>.Instance.drugInventory;
		for(int i=0;i<drugInventory.Length;i++)
		{
			if(drugInventory[i].owned>0)
			{
				worth = worth + (drugInventory[i].owned * drugInventory[i].price);
			}
		}

		if(Singleton<OutfitInventory>.Instance.outfit && Singleton<OutfitInventory>.Instance.outfit.gangName!=GanglandManager.GangName.NONE)
			worth = worth + Singleton<OutfitInventory>.Instance.outfit.price;

		if(Singleton<WL>.Instance.Level<5)
		{
			worth *= 0.3f;
		}else
		{
			worth *= 0.5f;
		}

		return worth;
	}
}
