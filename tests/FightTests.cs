// Issue 9 jobs: fights, NPCs, gangs, police, death and respawn, on the fight ground (GameScene.FightsAt).
using System.Linq;
using dalreno;
using GameHost;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;
using GangName = GanglandManager.GangName;

namespace GameTests
{
	/// <summary>
	/// Most tests start through Start at GameScene.FightsAt and place the player with Stand, so
	/// positions are offsets from that point.
	/// </summary>
	public class FightTests
	{
		/// <summary>
		/// Each named weapon gets 24 rounds, the Launcher 2, and Weapon is clicked once per weapon
		/// added; the 3 s wait lets the scene settle before the test acts.
		/// </summary>
		static Session Start(params string[] weapons)
		{
			Session s = new Session().At(GameScene.FightsAt).Play();
			foreach (string w in weapons) Singleton<WeaponInventory>.Instance.AddWeapon(w, 1, w == "Launcher" ? 2 : 24);
			foreach (string w in weapons) s.Do("click Weapon");
			s.Wait(3f);
			return s;
		}

		/// <summary>The player stands at a spot turned toward a target (as walking there would leave him).</summary>
		static void Stand(float x, float z, Component target)
		{
			// The direction is flattened to y = 0 so the player turns only about the vertical
			// axis.
			Vector3 at = GameScene.FightsAt + new Vector3(x, 0f, z), d = target.transform.position - at;
			GameScene.Player.transform.position = at;
			GameScene.Player.transform.rotation = Quaternion.LookRotation(new Vector3(d.x, 0f, d.z));
		}

		/// <summary>
		/// The extra 0.5 s after release lets the last swing or shot finish before anything is
		/// checked.
		/// </summary>
		static void Attack(Session s, float seconds) { s.Do("hold Attack"); s.Wait(seconds); s.Do("release Attack"); s.Wait(0.5f); }

		static void Kill(Session s, NPC npc)
		{
			s.Do("hold Attack");
			// Polls in 0.1 s steps for at most 100 steps, 10 s of game time, then fails if the NPC
			// is still alive.
			for (int i = 0; i < 100 && !npc.dead; i++) s.Wait(0.1f);
			s.Do("release Attack");
			s.Wait(0.5f);
			Assert.True(npc.dead);
		}

		/// <summary>
		/// Returns 0 when the gang has no rivalDic entry for that gang, so no relation reads as no
		/// hatred.
		/// </summary>
		static float Hatred(GangName gang, GangName of) => Gangland(gang).rivalDic.TryGetValue(of, out GangRelations r) ? r.Hatred : 0f;
		static Gang Gangland(GangName gang) => GanglandManager.Instance.GetGangInfo(gang);
		/// <summary>
		/// Counts only the bar segments whose GameObject is active.
		/// </summary>
		static int Bars(WantedBar bar) => bar.bars.Count(b => b.gameObject.activeSelf);

		[Fact]
		public void TheAttackButtonTargetsTheNearestVisibleEnemy()
		{
			Session s = Start();
			Stand(-19f, 0.5f, GameScene.Blood);
			// A click rather than a hold picks Blood as the target without leaving combat.attack
			// set, and logs a meleeAttack.
			s.Do("click Attack");
			Combat combat = GameScene.Player.GetComponent<Combat>();
			Assert.Equal(GameScene.Blood.transform, combat.target);
			Assert.False(combat.attack);
			Assert.Contains("meleeAttack", string.Join(" ", s.Logs));
		}

		[Fact]
		public void FistsKnockDownAndTheBatKillsOnceWithItsDeadMessage()
		{
			Session s = Start();
			Stand(-19f, 0f, GameScene.Blood);
			bool down = false, undead = false;
			s.Do("hold Attack");
			// 4 s of punches must knock Blood down at least once yet leave his health between 1
			// and 70.
			for (int i = 0; i < 40; i++) { s.Wait(0.1f); down |= GameScene.Blood.IsDown; }
			s.Do("release Attack");
			Assert.True(down);
			Assert.InRange(GameScene.Blood.Health, 1f, 70f);
			Singleton<WeaponInventory>.Instance.AddWeapon("Bat", 1, 0);
			s.Do("click Weapon");
			Assert.Equal("Bat(Clone)", GameScene.PlayerNPC.weapon.name);
			s.Do("hold Attack");
			// undead records any step in which IsDead is true while dead is still false; it must
			// never happen, and GangstersKilled must count the kill exactly once.
			for (int i = 0; i < 100 && !GameScene.Blood.dead; i++) { s.Wait(0.1f); undead |= GameScene.Blood.IsDead && !GameScene.Blood.dead; }
			Attack(s, 2f);
			Assert.True(GameScene.Blood.dead);
			Assert.False(undead);
			Assert.Equal(1, DialogueLua.GetVariable("GangstersKilled").AsInt);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void GunShotsHitCarsTargetsAndNpcsWhileAmmoRunsDownAndReloads()
		{
			Session s = Start("Pistol");
			// With 24 rounds the ammo text reads 16 - 8; 1.5 s of fire brings the second number
			// down to 4.
			Assert.Contains("text Ammo: 16 - 8", s.Look());
			Stand(-24f, -10f, GameScene.FightCar.transform);
			Attack(s, 1.5f);
			Assert.Equal(5f, GameScene.FightCar.GetComponent<CarDamage>().Damage, 2);
			// A pedestrian nearby gets the flee flag set in its AI working memory from the
			// gunfire.
			Assert.True(GameScene.Pedestrians[0].aiRig.AI.WorkingMemory.GetItem<bool>("flee"));
			Assert.Contains("text Ammo: 16 - 4", s.Look());
			Stand(-24f, -10f, GameScene.Barrels[0]);
			// Shooting one barrel must disable the Target on every barrel, so the blasts chain.
			Attack(s, 1f);
			Assert.All(GameScene.Barrels, b => Assert.False(b.GetComponent<Target>().enabled));
			Stand(-19f, 0f, GameScene.Blood);
			Kill(s, GameScene.Blood);
			// Killing Blood uses at least the rest of the first 8.
			Assert.Contains("text Ammo: 8 - ", s.Look());
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void TheTouchPadTurnsTheCameraThatTheStickAndTheGunFollowAndTheAimOptionsTurnIt()
		{
			Session s = Start("Pistol");
			Transform cam = GameScene.MainCamera.transform, player = GameScene.Player.transform;
			Combat combat = player.GetComponent<Combat>();
			// Flat drops the height so camera and target directions are compared on the ground
			// plane.
			Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);
			// Pad holds the pad input for the given time and then releases it.
			void Pad(string held, float seconds) { s.Do("pad " + held); s.Wait(seconds); s.Do("pad 0 0"); }
			// The pad turns the camera east, where Blood stands (Crip a little north of him).
			Stand(-32f, 0f, GameScene.Blood);
			Pad("1 0", 1f);
			// A second of pad to the right leaves the camera within 1° of due east.
			Assert.True(Vector3.Angle(Flat(cam.forward), Vector3.right) < 1f);
			s.Do("stick 0 1");
			s.Wait(1f);
			s.Do("stick 0 0");
			// A second of forward stick then walks the player 3 to 5 m east of his start, along
			// the camera's heading.
			Assert.InRange(player.position.x - GameScene.FightsAt.x + 32f, 3f, 5f);
			s.Do("hold Attack");
			s.Wait(0.2f);
			Assert.Same(GameScene.Blood.transform, combat.target);
			s.Do("release Attack");
			// Up on the pad looks up; with Invert Aim on, down.
			float down = -cam.forward.y;
			Pad("0 1", 0.5f);
			Assert.True(-cam.forward.y < down - 0.1f);
			// (Leaving the menu eases the game's time back over a second.)
			foreach (string c in new[] { "Menu", "Options", "InvertAim", "AutoAimCam", "Back" }) s.Do("click " + c);
			// The 1 s wait covers the time the game needs to return to full speed after the menu.
			s.Wait(1f);
			down = -cam.forward.y;
			Pad("0 1", 0.5f);
			Assert.True(-cam.forward.y > down + 0.1f);
			// With Auto Aim Camera on, the camera turned back north turns to the gun's target (Crip).
			Pad("-1 0", 1f);
			s.Do("hold Attack");
			s.Wait(0.5f);
			Assert.True(Vector3.Angle(Flat(cam.forward), Flat(combat.target.position - player.position)) < 1f);
			Assert.True(Vector3.Angle(Flat(cam.forward), Vector3.forward) > 10f);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void TheLauncherBlastChainsTheBarrelsAndThrowsTheCarIntoTheHydrant()
		{
			Session s = Start("Launcher");
			Stand(-20f, -10f, GameScene.FightCar.transform);
			// The rocket and the chain it sets off should throw the car more than 30 m west of
			// FightsAt, free the hydrant's Rigidbody and play exactly three explosion sounds.
			Attack(s, 1f);
			s.Wait(1f);
			Assert.True(GameScene.FightCar.GetComponent<CarDamage>().Damage > 0f);
			Assert.True(GameScene.FightCar.transform.position.x < GameScene.FightsAt.x - 30f);
			Assert.False(GameScene.Hydrant.GetComponent<Rigidbody>().isKinematic);
			Assert.All(GameScene.Barrels, b => Assert.False(b.GetComponent<Target>().enabled));
			Assert.Equal(3, s.Logs.Count(l => l == "MasterAudio: play explosion"));
			Assert.Contains("MasterAudio: play waterSpray", s.Logs);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void ARocketBlowsUpAtTheStreetBarrierThatHasNoBody()
		{
			// Starts at a fixed world position rather than the fight ground, facing the barrier.
			Session s = new Session().At(new Vector3(4f, 0f, 92f)).Play();
			Singleton<WeaponInventory>.Instance.AddWeapon("Launcher", 1, 2);
			s.Do("click Weapon");
			s.Wait(3f);
			Attack(s, 1f);
			s.Wait(1f);
			Assert.Contains("MasterAudio: play explosion", s.Logs);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void ABarrelBlastSparesOneWhoseBodyOnlyReachesIntoIt()
		{
			Session s = Start("Pistol");
			// 6.2 m south of the second barrel (radius 6): his body reaches 5.9 m from it.
			NPCCustomer walker = GameScene.Pedestrians[3];
			// Placed 6.2 m south of the second barrel; the barrel blast must leave the walker's
			// health exactly as it was.
			walker.transform.position = GameScene.Barrels[1].transform.position + new Vector3(0f, 0f, -6.2f);
			float health = walker.Health;
			Stand(-24f, -10f, GameScene.Barrels[0]);
			Attack(s, 1f);
			Assert.All(GameScene.Barrels, b => Assert.False(b.GetComponent<Target>().enabled));
			Assert.Equal(health, walker.Health);
		}

		[Fact]
		public void GangHatredAndHeatShowOnTheWantedBarsAndCoolDown()
		{
			Session s = Start("Pistol");
			// A civilian who kills a pedestrian gets police heat; gangs ignore him.
			Stand(-19f, -13f, GameScene.Pedestrians[0]);
			Kill(s, GameScene.Pedestrians[0]);
			Assert.Equal(0.3f, Gangland(GangName.POLICE).GetHatredForPlayer(), 2);
			// Weapon is clicked once to switch away from the pistol.
			s.Do("click Weapon");
			Stand(-19f, 0f, GameScene.Blood);
			Attack(s, 1f);
			// Without gang colours, hitting Blood leaves the Bloods' hatred for NONE at 0.
			Assert.Equal(0f, Hatred(GangName.BLOOD, GangName.NONE));
			// In Crip colours the Bloods hate him, more for a kill.
			Singleton<OutfitInventory>.Instance.SetGang("CRIP");
			Attack(s, 1f);
			// A round of hits in Crip colours raises the hatred to about 1.01; the kill then
			// brings it to between 2.02 and 2.2.
			Assert.InRange(Hatred(GangName.BLOOD, GangName.CRIP), 1.01f, 1.03f);
			Kill(s, GameScene.Blood);
			float hate = Hatred(GangName.BLOOD, GangName.CRIP);
			Assert.InRange(hate, 2.02f, 2.2f);
			s.Wait(1f);
			// A second later the Blood bar shows two segments.
			Assert.Equal(2, Bars(GanglandManager.Instance.bloodBar));
			s.Wait(20f);
			// Over 20 s the hatred falls by 0.02, about 0.001 a second.
			Assert.Equal(hate - 0.02f, Hatred(GangName.BLOOD, GangName.CRIP), 2);
			Singleton<OutfitInventory>.Instance.SetGang("");
			// After a further 45 s the police heat from the pedestrian kill has fallen back to 0.
			s.Wait(45f);
			Assert.Equal(0f, Gangland(GangName.POLICE).GetHatredForPlayer(), 2);
		}

		[Fact]
		public void APedestrianShotDeadFromBeyondThePistolsSpookRangeBringsHeat()
		{
			Session s = Start("Pistol");
			// 18 m off: past the 15 m in which the gun frightens pedestrians (and so marks him).
			Stand(-2f, -13f, GameScene.Pedestrians[0]);
			Kill(s, GameScene.Pedestrians[0]);
			Assert.Equal(0.3f, Gangland(GangName.POLICE).GetHatredForPlayer(), 2);
		}

		[Fact]
		public void RunningOverAGangsterRaisesItsHatredOnce()
		{
			Session s = Start();
			Singleton<OutfitInventory>.Instance.SetGang("CRIP");
			Rigidbody car = GameScene.FightCar.GetComponent<Rigidbody>();
			// The car starts 6 m south of the ground's centre line and is sent north at 16 m/s,
			// about 8 m in the 0.5 s wait.
			car.transform.position = GameScene.FightsAt + new Vector3(-20f, 0f, -6f);
			GameScene.Stoner.EnterCar(car.GetComponent<AwesomeController>());
			car.velocity = new Vector3(0f, 0f, 16f);
			s.Wait(0.5f);
			Assert.True(GameScene.Blood.Health < 100f);
			// The hatred is 1.01 after the run-over, the value of one hit, not one per contact.
			Assert.Equal(1.01f, Hatred(GangName.BLOOD, GangName.CRIP), 2);
		}

		/// <summary>Four pedestrians shot dead: heat 1.2, the first wanted level.</summary>
		static void KillPedestrians(Session s)
		{
			// Each pedestrian is approached from x = -19 at its own z so it stands straight ahead.
			foreach (NPCCustomer p in GameScene.Pedestrians)
			{
				Stand(-19f, p.transform.position.z, p);
				Kill(s, p);
			}
		}

		[Fact]
		public void WithHeatPoliceComeFromTheSpawnPointsAndGoAfterThePlayer()
		{
			Session s = Start("Pistol");
			KillPedestrians(s);
			// Wanted level 1 shows as one police bar a second later.
			Assert.Equal(1, GameScene.Police.curWanted);
			s.Wait(1f);
			Assert.Equal(1, Bars(GanglandManager.Instance.policeBar));
			s.Wait(25f);
			// After 25 s the police pool holds exactly two cops, both following the player in
			// Attack mode; DespawnSWAT removes them all.
			NPCGangster[] cops = GameScene.Police.pool.GetComponentsInChildren<NPCGangster>();
			Assert.Equal(2, cops.Length);
			Assert.All(cops, c => Assert.Equal(GameScene.Player, c.aiRig.AI.WorkingMemory.GetItem<GameObject>("followTarget")));
			Assert.All(cops, c => Assert.Equal(NPCGangster.FollowType.Attack, c.type));
			GameScene.Police.DespawnSWAT();
			Assert.Empty(GameScene.Police.pool.GetComponentsInChildren<NPCGangster>());
		}

		[Fact]
		public void DeathOffersTheBuyBackAndTheHospitalWakesThePlayer()
		{
			Session s = Start("Bat", "Pistol");
			// With 500 cash the buy back price of 105 leaves 395.
			Singleton<WL>.Instance.Cash = 500;
			KillPedestrians(s);
			// Hurt, he shoots the barrel beside him.
			GameScene.PlayerNPC.Health = 20f;
			// The player stands beside the barrel he shoots, and its blast kills him at 20 health.
			Stand(-27f, -12f, GameScene.Barrels[0]);
			Attack(s, 1f);
			s.Wait(2f);
			Assert.True(GameScene.PlayerNPC.dead);
			string dead = s.Look();
			Assert.Contains("text Price: 105", dead);
			Assert.Contains("TryAgain", dead);
			s.Do("click BuyBack");
			s.Wait(5f);
			Assert.Equal(395, Singleton<WL>.Instance.Cash);
			// Buying back keeps the weapon in slot 2, clears the wanted level, moves the player to
			// the hospital and saves health as 100.
			Assert.Equal(1, Singleton<WeaponInventory>.Instance.weaponInventory[2].owned);
			Assert.Equal(GameScene.Hospital.position, GameScene.Player.transform.position);
			Assert.Equal(0, GameScene.Police.curWanted);
			Assert.DoesNotContain("BuyBack", s.Look());
			Assert.Equal(100f, Singleton<ASS>.Instance.GetFloat("playerHealth", 0f));

			// Nearly dead again, he walks up to a gangster whose AI swings at him.
			GameScene.PlayerNPC.Health = 5f;
			Stand(-19f, 0f, GameScene.Blood);
			// StartAttack drives Blood's swing directly, so the hit does not depend on the AI's
			// own timing.
			GameScene.Blood.weapon.StartAttack();
			s.Wait(2f);
			Assert.True(GameScene.PlayerNPC.dead);
			s.Do("click TryAgain");
			s.Wait(5f);
			// Choosing TryAgain instead of buying back loses the weapon in slot 2.
			Assert.Equal(0, Singleton<WeaponInventory>.Instance.weaponInventory[2].owned);
			Assert.False(GameScene.PlayerNPC.dead);
		}

		[Fact]
		public void ASaveLeftDeadStartsDeadWithNoError()
		{
			Session s = Start("Pistol");
			GameScene.PlayerNPC.Health = 20f;
			Stand(-27f, -12f, GameScene.Barrels[0]);
			Attack(s, 1f);
			s.Wait(2f);
			Assert.True(GameScene.PlayerNPC.dead);
			// Pausing makes the game save while the player is dead, and the Restart then loads
			// that save.
			s.Do("pause");
			s = s.Restart().Play();
			s.Wait(2f);
			Assert.True(GameScene.PlayerNPC.dead);
			Assert.Contains("TryAgain", s.Look());
			s.Do("pause");
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void SpawnersFillTheStreetsUpToTheCountAndRemoveFarNPCs()
		{
			Session s = Start();
			s.Wait(40f);
			// The main spawner fills up to the smaller of the quality's npcMaxCount and its own
			// maxActiveNPC; HoodSpawn fills to its own maximum.
			int max = Mathf.Min(QualityManager.Instance.CurrentQuality.npcMaxCount, GameScene.Spawner.maxActiveNPC);
			Assert.Equal(max, GameScene.Spawner.npcPool.Count);
			Assert.Equal(GameScene.HoodSpawn.maxActiveNPC, GameScene.HoodSpawn.npcPool.Count);
			// The three Blood Set gangsters in GangsPool are kept so they can be checked after the
			// player has left.
			NPCGangster[] set = Object.FindObjectsOfType<NPCGangster>().Where(g => g.settings.waypointNetwork == "Blood Set" && g.transform.parent.name == "GangsPool").ToArray();
			Assert.Equal(3, set.Length);
			// 300 m north of the fight ground, both pools empty within 5 s and the set's gangsters
			// are inactive.
			GameScene.Player.transform.position = GameScene.FightsAt + new Vector3(0f, 0f, 300f);
			s.Wait(5f);
			Assert.Equal(0, GameScene.Spawner.npcPool.Count);
			Assert.Equal(0, GameScene.HoodSpawn.npcPool.Count);
			Assert.All(set, g => Assert.False(g.gameObject.activeSelf));
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void WalkingIntoTheOceanDrownsThePlayerAndHeWakesAtTheHospital()
		{
			Session s = new Session().At(GameScene.ShoreAt).Play();
			// Four seconds of walking back puts the player in water still alive; six more seconds
			// drown him.
			s.Do("stick 0 -1");
			s.Wait(4f);
			s.Do("stick 0 0");
			Assert.True(GameScene.Player.GetComponent<ThirdPersonController>().inWater);
			Assert.False(GameScene.PlayerNPC.dead);
			s.Wait(6f);
			Assert.True(GameScene.PlayerNPC.dead);
			Assert.Contains("Dead Title: YOU GOT WRECKED!", s.Look());
			s.Do("click TryAgain");
			s.Wait(5f);
			Assert.False(GameScene.PlayerNPC.dead);
			Assert.Equal(GameScene.Hospital.position, GameScene.Player.transform.position);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void TheCrewZoneBringsAFollowerWhoSeesThePlayersAttacker()
		{
			Session s = Start();
			// Five seconds of walking east brings the player into the crew zone, where the
			// follower stands at a fixed offset and follows him.
			s.Do("stick 1 0");
			s.Wait(5f);
			s.Do("stick 0 0");
			NPCGangster homie = GameScene.Homie, rival = GameScene.Rival;
			Assert.Equal(GameScene.FightsAt + new Vector3(21f, 0f, -1.5f), homie.transform.position);
			Assert.Equal(GameScene.Player, homie.aiRig.AI.WorkingMemory.GetItem<GameObject>("followTarget"));
			Assert.Equal(GangName.NONE, homie.settings.ownGangName);
			Assert.Equal(GangName.BLOOD, rival.settings.ownGangName);
			Assert.Equal(NPCGangster.FollowType.Attack, rival.type);
			// The rival's AI swings at the player standing before him.
			Stand(rival.transform.position.x - GameScene.FightsAt.x - 1f, rival.transform.position.z, rival);
			rival.transform.rotation = Quaternion.LookRotation(Vector3.left);
			rival.weapon.StartAttack();
			s.Wait(2f);
			Assert.True(GameScene.PlayerNPC.Health < 100f);
			// After the hit, the player's target for the homie is the rival who struck him.
			Assert.Equal(rival, GameScene.PlayerNPC.GetTarget(homie));
		}

		[Fact]
		public void TheCrewZonesFollowerCountsOnceAndTheCrewSlotFollowsItsMembersAfterARestart()
		{
			Session s = Start();
			s.Do("stick 1 0");
			s.Wait(5f);
			s.Do("stick 0 0");
			// In the zone, the Weapon button selects the Hired slot with a count of 1.
			s.Do("click Weapon");
			Assert.Equal("Hired(Clone)", GameScene.PlayerNPC.weapon.name);
			Assert.Equal("1", GameScene.Weapons.bulletCount.text);
			// Back out of the zone, the game saves as the app leaves; the follower is not saved.
			s.Do("stick -1 0");
			s.Wait(3f);
			s.Do("stick 0 0");
			s.Do("pause");
			s = s.Restart().Play();
			// After the Restart, the Weapon button leaves the player unarmed, since the follower
			// was not saved.
			s.Do("click Weapon");
			Assert.Equal("Unarmed(Clone)", GameScene.PlayerNPC.weapon.name);
		}
	}
}
