// Issue 5 jobs: the wallet and its HUD, the pause menu and its messages, and the black market's
// skills, weapons, outfits and crew, bought through the menu's market tab as a player does.
using DarkTonic.MasterAudio;
using GameHost;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;
using GangName = GanglandManager.GangName;

namespace GameTests
{
	/// <summary>
	/// Plays the wallet, the HUD and the pause menu, and buys skills, weapons, outfits and crew
	/// through the menu's market. Each test checks cash, screen text, player state and what a
	/// restart brings back. Market starts at the shop, sets cash when it is above 0, then opens
	/// Menu, Market and the given tab; Resume backs out twice and waits for normal speed. MoneyJob
	/// is a Task that only sums what it receives, so making it current shows which wallet changes
	/// reach a MONEY job.
	/// </summary>
	public class ShopTests
	{
		/// <summary>A job that tracks money, to see what the wallet feeds it.</summary>
		class MoneyJob : Task
		{
			public int made;
			/// <summary>
			/// Adds every amount; the test shows spending never reaches it.
			/// </summary>
			public override void UpdateTask(int amount, object data = null) { made += amount; }
		}

		static Session Market(string tab, int cash)
		{
			Session s = new Session().At(GameScene.ShopAt).Play();
			if (cash > 0) WL.Instance.Cash = cash;
			s.Do("click Menu");
			s.Do("click Market");
			s.Wait(0.1f);
			s.Do("click " + tab);
			return s;
		}

		static void Resume(Session s)
		{
			s.Do("click MarketBack");
			s.Do("click Back");
			// 1.5 seconds covers the time scale's ramp back to 1 after the menu closes.
			s.Wait(1.5f);
		}

		[Fact]
		public void PickupsFillTheWalletTheHudShowsItWeedStopsAtCapacityAndAllComesBackAfterARestart()
		{
			Session s = new Session().At(GameScene.ShopAt).Play();
			int levelUp = 0;
			WL.Instance.onLevelUp += l => levelUp = l;
			MoneyJob job = GameScene.Tasks.gameObject.AddComponent<MoneyJob>();
			job.tracking = Task.Track.MONEY;
			// Setting currentTask directly makes the test job current without going through the
			// jobs page.
			GameScene.Tasks.currentTask = job;

			// West of the district's start lie cash 1000, weed 50 and a level.
			s.Do("stick -1 0");
			// Walking west picks up 1000 cash, 50 weed capped at 28, and a level-up to 1.
			s.Wait(7.6f);
			Assert.Contains("text Cash: +1000", s.Look());
			s.Wait(2f);
			s.Do("stick 0 0");
			s.Wait(2f);
			Assert.Equal(new[] { 1000, 28, 1 }, new[] { WL.Instance.Cash, WL.Instance.Weed, WL.Instance.Level });
			Assert.Equal(1, levelUp);
			Assert.Equal(1000, job.made);
			Assert.Contains("Alert: You can't carry more than 28g of weed!", s.Logs);
			string look = s.Look();
			Assert.Contains("text Cash: 1000", look);
			Assert.Contains("text Weed: 28", look);
			// A spend flashes "-300" on the HUD, but the job's total stays at 1000.
			WL.Instance.Cash -= 300;
			Assert.Contains("text Cash: -300", s.Look());
			Assert.Equal(1000, job.made);
			s.Wait(1f);

			s = s.Restart().Play();
			// The saved "wl" array reads back as level 1, cash 700, weed 28, then 0.
			Assert.Equal(new[] { 1, 700, 28, 0 }, ASS.Instance.GetArray<int>("wl", null));
			Assert.Contains("text Cash: 700", s.Look());
		}

		[Fact]
		public void TheWeedPickupPastCapacityFlashesWhatWasKept()
		{
			Session s = new Session().At(GameScene.ShopAt).Play();
			s.Do("stick -1 0");
			s.Wait(9f);
			// The flash shows what was kept (28), not the 50 picked up.
			Assert.Contains("text Weed: +28", s.Look());
		}

		[Fact]
		public void TheMenuPausesItsTabsShowTheirPagesBackResumesAndMessagesShowAndFade()
		{
			Session s = new Session().At(GameScene.ShopAt).Play();
			s.Do("key Escape");
			Assert.True(GameScene.MainMenu.gameObject.activeInHierarchy);
			// The menu freezes time and switches to the Menu playlist.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("Menu", MasterAudio.CurrentPlaylist);
			// (The Jobs tab shows from level 2.)
			s.Do("click Store");
			Assert.True(GameScene.Pages[2].activeSelf);
			Assert.False(GameScene.Pages[0].activeSelf);
			s.Do("click Back");
			s.Wait(0.5f);
			// Half a second after Back the time scale is still ramping; by 1.5 seconds it is back
			// to 1.
			Assert.InRange(Time.timeScale, 0.1f, 0.9f);
			s.Wait(1f);
			Assert.Equal(1f, Time.timeScale);
			Assert.Contains("buttons: Menu", s.Look());
			s.Do("click Menu");
			Assert.Equal(0f, Time.timeScale);
			s.Do("click Back");

			// A notification waits while the menu is up, then shows for six seconds.
			s.Do("click Menu");
			// A notification raised while the menu is open waits, shows once play resumes, and is
			// gone within 7 seconds.
			UI.Instance.ShowNotification("Job done", "You earned 5");
			Assert.DoesNotContain("Job done", s.Look());
			s.Do("click Back");
			s.Wait(0.1f);
			Assert.Contains("text Notification Title: Job done", s.Look());
			s.Wait(7f);
			Assert.DoesNotContain("Job done", s.Look());

			UI.Instance.ShowThought("one");
			// Thoughts queue, so "two" only shows after "one" has had its turn; once both end the
			// panel fades to alpha 0.
			UI.Instance.ShowThought("two");
			s.Wait(1f);
			Assert.Contains("text Thought: \"one\"", s.Look());
			Assert.Equal(1f, GameScene.UIRoot.thinkUI.cg.alpha);
			s.Wait(5.5f);
			Assert.Contains("text Thought: \"two\"", s.Look());
			s.Wait(7f);
			Assert.Equal(0f, GameScene.UIRoot.thinkUI.cg.alpha);
		}

		[Fact]
		public void SkillUpgradesCostCashRaiseTheSkillStopAtTheCapsAndLast()
		{
			Session s = Market("Skills", 0);
			Assert.Contains("text Label: LEVEL 1", s.Look());
			// At level 0 there is no Buy button, so the reply starts with "no active button".
			Assert.StartsWith("no active button", s.Do("click Buy"));
			WL.Instance.Level = 1;
			s.Do("click Skills");
			s.Do("click Buy");
			Assert.Contains("text Popup Title: NOT ENOUGH CASH!", s.Look());
			s.Do("click Yes");
			WL.Instance.Cash = 250;
			// The first upgrade costs 100 (250 to 150) and raises capacity to 38. HEALTH then
			// costs the remaining 150 and raises health to 110.
			s.Do("click Buy");
			Assert.Equal(150, WL.Instance.Cash);
			Assert.Equal(38f, Skillz.Instance.GetSkillValue(Skillz.SkillType.Capacity));
			Assert.Contains("text Label: LEVEL 2", s.Look());
			s.Do("click HEALTH");
			s.Do("click Buy");
			Assert.Equal(0, WL.Instance.Cash);
			Assert.Equal(110f, GameScene.PlayerNPC.settings.health);

			WL.Instance.Level = 20;
			WL.Instance.Cash = 100000;
			s.Do("click Skills");
			// Nine more buys make ten capacity upgrades in all, from 28 to 128 at 10 per level,
			// which maxes it out and removes Buy.
			for (int i = 0; i < 9; i++) s.Do("click Buy");
			Assert.Contains("text Label: MAXED OUT", s.Look());
			Assert.StartsWith("no active button", s.Do("click Buy"));

			s = s.Restart().Play();
			Assert.Equal(128f, Skillz.Instance.GetSkillValue(Skillz.SkillType.Capacity));
			Assert.Equal(110f, GameScene.PlayerNPC.settings.health);
		}

		[Fact]
		public void TheSkillsTabOffersAllSixAndCarjackPreviewsTheCarClassItsNextLevelUnlocks()
		{
			Session s = Market("Skills", 300);
			string look = s.Look();
			foreach (string skill in new[] { "CAPACITY", "HEALTH", "SPEED", "COMBAT", "HUSTLE", "CARJACK" }) Assert.Contains("text Title: " + skill, look);
			WL.Instance.Level = 1;
			s.Do("click CARJACK");
			Assert.Contains("text Stat Title: Vans", s.Look());
			// Carjack level 1 previews the van class on the market's car anchor.
			CarAnchor anchor = GameScene.Market.anchor.GetComponentInChildren<CarAnchor>();
			Assert.Equal("Van Preview(Clone)", anchor.oldCar.name);
			s.Do("click Buy");
			s.Wait(0.2f);
			Assert.Equal(1, Skillz.Instance.GetSkillLevel(Skillz.SkillType.Carjack));
			// No car of class 2: the van's preview goes.
			Assert.True(anchor.oldCar == null);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void ABoughtGunAndItsAmmoCycleInOnTheHudAndLast()
		{
			Session s = Market("Weapons", 0);
			WeaponItem pistol = System.Array.Find(GameScene.Weapons.weaponInventory, w => w.name == "Pistol");
			WeaponGunBase gun = (WeaponGunBase)pistol.weapon;
			string mag = gun.magazineCapacity.ToString();
			// Cash covers the gun and one magazine plus 100, so 100 is left after both buys and
			// the launcher is out of reach.
			WL.Instance.Cash = pistol.price + pistol.ammoPrice + 100;
			s.Do("click PISTOL");
			s.Do("click Buy");
			// Once the gun is owned, the Buy button sells a magazine's worth of ammo instead.
			Assert.Contains("text Label: BUY " + mag + " AMMO", s.Look());
			s.Do("click Buy");
			Assert.Equal(100, WL.Instance.Cash);
			Assert.Contains("text Item Title: PISTOL [AMMO: " + mag + "]", s.Look());
			s.Do("click LAUNCHER");
			s.Do("click Buy");
			Assert.Contains("text Popup Title: NOT ENOUGH CASH!", s.Look());
			s.Do("click Yes");
			Resume(s);

			// The Weapon button cycles to the owned pistol, whose icon the HUD takes.
			s.Do("click Weapon");
			Assert.Equal("Pistol(Clone)", GameScene.PlayerNPC.weapon.name);
			Assert.NotNull(GameScene.Weapons.weaponIcon.sprite);
			Assert.Same(gun.weaponIcon, GameScene.Weapons.weaponIcon.sprite);
			// The reload, then the cock sound.
			s.Wait(gun.reloadTime + 1.5f);
			Assert.Equal("0 - " + mag, GameScene.Weapons.bulletCount.text);
			Assert.Empty(s.Errors);
			// The Lua function switches back to unarmed.
			Lua.Run("SwitchWeapons()");
			Assert.Equal("Unarmed(Clone)", GameScene.PlayerNPC.weapon.name);

			s = s.Restart().Play();
			s.Do("click Weapon");
			Assert.Equal("Pistol(Clone)", GameScene.PlayerNPC.weapon.name);
			Assert.Equal(mag + " - 0", GameScene.Weapons.bulletCount.text);
		}

		[Fact]
		public void AnOutfitBoughtIsWornItsGangIsThePlayersAndTheCrewsAndItLasts()
		{
			// Hiring the crew member costs 300, leaving 250. The Blood outfit costs more; the Crip
			// outfit takes 200, leaving 50.
			Session s = Market("Crew", 550);
			s.Do("click Buy");
			s.Do("click Outfits");
			s.Do("click BLOOD");
			s.Do("click Buy");
			Assert.Contains("text Popup Title: NOT ENOUGH CASH!", s.Look());
			s.Do("click Yes");
			s.Do("click CRIP");
			s.Do("click Buy");
			Assert.Equal(50, WL.Instance.Cash);
			Assert.Contains("text Label: WORN", s.Look());
			// The worn outfit sets the gang and skin of the player and of the hired crew.
			Assert.Equal(GangName.CRIP, GameScene.PlayerNPC.settings.ownGangName);
			Assert.Equal(GangName.CRIP, GameScene.Crew.crewInventory[0].npc.settings.ownGangName);
			Assert.Equal("Crip", GameScene.Player.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture.name);

			// The district lies past x 100: in the hood.
			s.Do("click CIVILIAN");
			s.Do("click Buy");
			Assert.Contains("text Popup Title: CANT CHANGE IN THE HOOD!", s.Look());
			Assert.Equal(GangName.CRIP, GameScene.PlayerNPC.settings.ownGangName);

			s = s.Restart().Play();
			Assert.Equal("Crip", OutfitInventory.Instance.outfit.ID);
			Assert.Equal(GangName.CRIP, GameScene.PlayerNPC.settings.ownGangName);
		}

		[Fact]
		public void AHiredHomieFollowsAndProtectsThePlayerComesBackAfterARestartAndLeavesWhenDead()
		{
			Session s = Market("Crew", 300);
			// The hire takes all 300, and the homie's AI memory is set to follow and protect the
			// player.
			s.Do("click Buy");
			Assert.Equal(0, WL.Instance.Cash);
			Assert.Contains("text Label: HIRED", s.Look());
			NPCHired homie = GameScene.Crew.crewInventory[0].npc;
			Assert.Equal("Homie Gangster", GameObject.Find("Homie Gangster").name);
			Assert.Same(GameScene.Player, homie.aiRig.AI.WorkingMemory.GetItem<GameObject>("followTarget"));
			Assert.Equal("Protect", homie.aiRig.AI.WorkingMemory.GetItem<string>("type"));
			Resume(s);
			Assert.Empty(s.Errors);
			s.Do("click Weapon");
			// The hired homie shows up as the weapon "Hired", counted 1 in the last slot of the
			// weapon inventory.
			Assert.Equal("Hired(Clone)", GameScene.PlayerNPC.weapon.name);
			Assert.Equal("1", GameScene.Weapons.bulletCount.text);

			s = s.Restart().Play();
			homie = GameScene.Crew.crewInventory[0].npc;
			Assert.NotNull(GameObject.Find("Homie Gangster"));
			Assert.Same(GameScene.Player, homie.followTarget);
			Assert.Equal(1, GameScene.Weapons.weaponInventory[GameScene.Weapons.weaponInventory.Length - 1].owned);

			// His death zeroes both that slot and the crew entry, so the restarted game has no
			// homie.
			homie.Kill();
			s.Wait(0.1f);
			Assert.Equal(0, GameScene.Weapons.weaponInventory[GameScene.Weapons.weaponInventory.Length - 1].owned);
			Assert.Equal(0, GameScene.Crew.crewInventory[0].owned);
			s = s.Restart().Play();
			Assert.Null(GameObject.Find("Homie Gangster"));
		}
	}
}
