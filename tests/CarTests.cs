// Issue 10 jobs: cars (enter, drive, exit; gas; the car shop; damage; lights; traffic; the police
// cruiser; running over people; camera modes and the camera following), played through the game scene's controls.
using System;
using System.Linq;
using dalreno;
using GameHost;
using RG_GameCamera;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// Each test builds a fresh Session, writes the save through Start or ASS before Play, then
	/// plays the scene only through text commands (stick, hold, release, click) and timed Waits. It
	/// checks results through GameScene handles, the Look text, the Logs and the saved values. The
	/// helpers keep no state of their own: Sedan and CamMode read the live scene on every use, so
	/// they follow the objects a Restart brings back. Mode and UI changes are checked straight
	/// after a click, while position, speed and damage are checked only after a Wait.
	/// </summary>
	public class CarTests
	{
		static AwesomeController Sedan => GameScene.ShopCar.carController;
		static string CamMode => CameraManager.Instance.GetCameraMode().configMode;

		/// <summary>A saved game with cash and, if owned, the sedan with the gas and damage given.</summary>
		static Session Start(bool owned = true, float gas = 100f, float damage = 0f)
		{
			Session s = new Session();
			ASS save = Singleton<ASS>.Instance;
			// The second entry is the 5000 that WL.Instance.Cash starts from, as the 4900 left
			// after one $100 fill-up shows.
			save.SetIntArray("wl", new[] { 1, 5000, 0, 0 });
			// Without this key the car starts unowned, and using it opens the shop rather than the
			// driver's seat.
			if (owned) save.SetInt("Car_Sedan", 1);
			// Gas and damage are written even for an unowned car, so every test starts from known
			// tank and damage values.
			save.SetFloat("SEDAN_Gas", gas);
			save.SetFloat("SEDAN_Damage", damage);
			return s.Play();
		}

		/// <summary>Walks up to the lot and uses the car there.</summary>
		static void UseCar(Session s)
		{
			// One second of full forward stick brings the player from the spawn to the lot. The
			// stick is let go before Action so that the player stands still when using the car.
			s.Do("stick 0 1");
			s.Wait(1f);
			s.Do("stick 0 0");
			s.Do("click Action");
		}

		static void WaitFor(Session s, Func<bool> done, float seconds)
		{
			// The loop polls every 0.1 s until done holds or the time runs out. The final Assert
			// then fails the test if the condition was never met; for example, 5 seconds allows at
			// most 50 waits.
			for (float t = 0f; t < seconds && !done(); t += 0.1f) s.Wait(0.1f);
			Assert.True(done());
		}

		[Fact]
		public void UsingAnOwnedCarSeatsThePlayerAndThePedalsAndSteeringDriveIt()
		{
			Session s = Start();
			UseCar(s);
			Assert.Equal(InputR.Mode.Driving, GameScene.Stoner.input.mode);
			Assert.Same(GameScene.PlayerNPC, Sedan.driver);
			Assert.True(GameScene.UIRoot.carUI.gameObject.activeInHierarchy);
			Assert.Equal("DefaultCar", CamMode);
			Assert.Same(Sedan.transform, CameraManager.Instance.CameraTarget);

			s.Do("hold Accel");
			s.Wait(2f);
			Assert.InRange(Sedan.transform.position.z, 10f, 20f);
			s.Do("hold SteerLeft");
			s.Wait(1f);
			// A forward.x below -0.3 means the heading has turned left by more than about 17.5
			// degrees, since asin 0.3 ≈ 17.5.
			Assert.True(Sedan.transform.forward.x < -0.3f);
			s.Do("release SteerLeft");
			s.Do("release Accel");
			s.Do("hold Brake");
			s.Wait(1.5f);
			s.Do("release Brake");
			Assert.True(Sedan.m_rigidbody.velocity.magnitude < 3f);

			s.Do("click Exit");
			Assert.Equal(InputR.Mode.Walking, GameScene.Stoner.input.mode);
			Assert.Null(Sedan.driver);
			// Leaving the car places the player beside it, 2 to 3 m away, rather than at the lot.
			Assert.InRange(Vector3.Distance(GameScene.Player.transform.position, Sedan.transform.position), 2f, 3f);
			Assert.Equal("Default", CamMode);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void DrivingBurnsGasAnEmptyTankStopsTheCarAndThePumpFillsIt()
		{
			Session s = Start(gas: 1f);
			UseCar(s);
			// The meter's arrow: +58 degrees empty, -58 full.
			Assert.InRange(GameScene.UIRoot.carUI.gasArrowRect.localRotation.eulerAngles.z, 56f, 57.5f);
			s.Do("hold Accel");
			s.Wait(1f);
			Assert.True(Sedan.car.Gas <= 0f);
			float speed = Sedan.m_rigidbody.velocity.z;
			s.Wait(1f);
			// With the tank empty after the first second, the forward speed must fall during the
			// next one.
			Assert.True(Sedan.m_rigidbody.velocity.z < speed);
			s.Do("release Accel");

			Assert.Contains("Fill Up [$100]", s.Look());
			s.Do("click Action");
			s.Wait(1.5f);
			// 5000 - 100 = 4900, and the tank is full again.
			Assert.Equal(4900, WL.Instance.Cash);
			Assert.Equal(100f, Sedan.car.Gas);
			// A full tank's -58 degrees reads as about 302 because eulerAngles reports angles from
			// 0 to 360.
			Assert.InRange(GameScene.UIRoot.carUI.gasArrowRect.localRotation.eulerAngles.z, 301f, 303f);
		}

		[Fact]
		public void ThePumpChargesNothingWhenNoCarWasDriven()
		{
			Session s = Start(owned: false);
			s.Do("stick 1 0.3");
			s.Wait(2.5f);
			s.Do("stick 0 0");
			s.Do("click Action");
			// With no car driven, using the pump leaves the 5000 untouched.
			Assert.Equal(5000, WL.Instance.Cash);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void TheShopSellsPaintsTowsAndFuelsTheCarAndItComesBackAfterARestart()
		{
			Session s = Start(owned: false);
			UseCar(s);
			string look = s.Look();
			Assert.Contains("Item Title: SEDAN", look);
			Assert.Contains("Usable Name: SEDAN", look);
			Assert.Contains("BUY NOW!", look);
			s.Do("click Paint1");
			Assert.Contains("Price Text: 1200", s.Look());
			s.Do("click Buy");
			Assert.Contains("BOUGHT A NEW RIDE!", s.Look());
			// Paint1 costs 1200, so 5000 - 1200 = 3800.
			Assert.Equal(3800, WL.Instance.Cash);
			s.Do("click Yes");
			s.Do("click MarketBack");
			s.Do("click Back");
			s.Wait(1.5f);

			s.Do("click Action");
			s.Do("hold Accel");
			s.Wait(1.5f);
			s.Do("release Accel");
			s.Do("hold Brake");
			s.Wait(1.5f);
			s.Do("release Brake");
			s.Do("click Exit");
			s.Do("click Menu");
			s.Do("click Market");
			s.Wait(0.1f);
			s.Do("click Cars");
			Assert.Contains("TOW CAR", s.Look());
			s.Do("click Buy");
			Assert.Contains("TOW SERVICE ORDERED", s.Look());
			// The tow puts the car back at (4, 0, 4), wherever it was left.
			Assert.Equal(new Vector3(4f, 0f, 4f), Sedan.transform.position);
			Assert.Contains("GET GAS", s.Look());
			s.Do("click Buy");
			Assert.Equal(100f, Sedan.car.Gas);
			s.Do("click Paint2");
			Assert.Contains("RE-SPRAY", s.Look());
			s.Do("click Buy");
			// The three later purchases bring the cash down to 3250.
			Assert.Equal(3800 - 100 - 50 - 400, WL.Instance.Cash);

			// Restart and Play reload the scene from the save, so ownership, paint number 2 (blue)
			// and the full tank must all have been written there.
			s = s.Restart().Play();
			Assert.Equal(1, GameScene.ShopCar.owned);
			Assert.Equal(2, Sedan.car.colorNo);
			Assert.Equal(Color.blue, Sedan.GetComponentInChildren<MeshRenderer>().materials[0].color);
			Assert.Equal(100f, Sedan.car.Gas);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void CrashesSmokeSlowAndSetTheCarOnFireUntilItExplodesKillsTheDriverAndIsLost()
		{
			Session s = Start();
			UseCar(s);
			s.Do("hold Accel");
			// Running the pedestrian over: a broken headlight, barely a dent.
			WaitFor(s, () => Sedan.transform.position.z > 45f, 5f);
			Assert.Contains(Sedan.GetComponent<CarLights>().lights, l => l.busted);
			Assert.Null(Sedan.transform.Find("carSmoke(Clone)"));
			// The street light: smoke, a weaker engine; the light is broken.
			WaitFor(s, () => Sedan.transform.position.z > 75f, 5f);
			Assert.NotNull(Sedan.transform.Find("carSmoke(Clone)"));
			Assert.InRange(Sedan.unc.health, 0.4f, 0.99f);
			Assert.False(GameScene.Lamp.lightObject.activeSelf);
			Assert.True(GameScene.Lamp.deformedVersion.activeSelf);
			// The barrier: the service warning and fire; the driver stops by the bystander.
			WaitFor(s, () => Sedan.transform.Find("carFire(Clone)") != null, 5f);
			// The health must stop at exactly 0.4, compared to 3 decimal places, once the fire
			// starts.
			Assert.Equal(0.4f, Sedan.unc.health, 3);
			s.Do("release Accel");
			s.Do("hold Brake");
			s.Wait(2f);
			Assert.Contains("MasterAudio: play carWarning", s.Logs);
			// 15.2 m off (the blast reaches 15): his body reaches into it, but he is spared.
			NPCCustomer walker = GameScene.Pedestrians[0];
			walker.transform.position = Sedan.transform.position + new Vector3(15.2f, 0f, 0f);
			s.Wait(4f);
			Assert.Contains("MasterAudio: play carExplode", s.Logs);
			Assert.True(GameScene.PlayerNPC.IsDead);
			// The bystander, closer to the car, is hurt, while the walker at 15.2 m keeps his full
			// 100.
			Assert.True(GameObject.Find("Bystander").GetComponent<NPC>().Health < 100f);
			Assert.Equal(100f, walker.Health);
			Assert.Equal(0, GameScene.ShopCar.owned);
			// Losing the car writes 0 to the save; the default of -1 would show that the key had
			// never been written.
			Assert.Equal(0, Singleton<ASS>.Instance.GetInt("Car_Sedan", -1));
		}

		[Fact]
		public void LeavingACarWhoseServiceWarningFlashesFadesTheWarningIconBackToBlack()
		{
			// 24 of 30: past the warning's 0.7, short of a wreck.
			Session s = Start(damage: 24f);
			UseCar(s);
			s.Wait(0.8f);
			Assert.Contains("MasterAudio: play carWarning", s.Logs);
			s.Do("click Exit");
			s.Wait(1f);
			// After 1 s the red channel of the icon has faded below 0.01.
			Assert.True(GameScene.UIRoot.carUI.serviceIcon.color.r < 0.01f);
		}

		[Fact]
		public void WalkingIntoTheParkedCarBarelyDentsIt()
		{
			Session s = Start();
			s.Do("stick 1 1");
			s.Wait(2f);
			s.Do("stick 0 0");
			// Bumping into the parked car on foot must add some damage, but less than 1.
			Assert.InRange(Sedan.car.Damage, 0.01f, 1f);
		}

		[Fact]
		public void AGunAimsAtThePedestrianByTheLotAndShootsHim()
		{
			Session s = Start(owned: false);
			Singleton<WeaponInventory>.Instance.AddWeapon("Pistol", 1, 24);
			s.Do("click Weapon");
			s.Wait(3f);
			// Up the street, then a turn toward him, 20 m off.
			s.Do("stick 0 1");
			s.Wait(5f);
			// (0.196, 0.98) is close to a unit vector about 11.3 degrees right of straight ahead
			// (atan 0.196/0.98); held for 0.1 s, it turns the player toward the pedestrian.
			s.Do("stick 0.196 0.98");
			s.Wait(0.1f);
			s.Do("stick 0 0");
			s.Do("hold Attack");
			s.Wait(2f);
			Assert.Same(GameScene.Pedestrian.transform, GameScene.Aim.target);
			Assert.True(GameScene.Pedestrian.Health < 100f);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void RunningSomeoneOverHurtsHimAndThrowsHimAside()
		{
			Session s = Start();
			UseCar(s);
			s.Do("hold Accel");
			WaitFor(s, () => GameScene.Pedestrian.Health < 100f, 5f);
			Assert.NotNull(GameScene.Pedestrian.transform.Find("bloodSpatter(Clone)"));
			s.Wait(0.5f);
			// Being thrown aside is measured as ending more than 3 m from (4, 0, 40).
			Assert.True(Vector3.Distance(GameScene.Pedestrian.transform.position, new Vector3(4f, 0f, 40f)) > 3f);
		}

		[Fact]
		public void CarAndStreetLightsComeOnAtNightAndGoOffByDay()
		{
			Session s = Start();
			GameObject headlight = Sedan.GetComponent<CarLights>().lights[0].carLight;
			Assert.False(headlight.activeSelf);
			// The hour is set just short of a switch so that the change falls within the 62 s
			// wait; the same is done for the morning.
			TOD_Sky.Instance.Cycle.Hour = 17.99f;
			s.Wait(62f);
			Assert.True(headlight.activeSelf);
			Assert.True(GameScene.Lamp.lightObject.activeSelf);
			TOD_Sky.Instance.Cycle.Hour = 5.99f;
			s.Wait(62f);
			Assert.False(headlight.activeSelf);
			Assert.False(GameScene.Lamp.lightObject.activeSelf);
		}

		[Fact]
		public void TrafficSpawnsOutOfSightFollowsTheNodesStopsAtRedAndGoesBackToThePool()
		{
			Session s = Start();
			AwesomeTrafficAI seen = null;
			bool stoppedAtRed = false, despawned = false;
			// At most 1200 steps of 0.1 s, which is 120 s of game time, before both flags must be
			// set.
			for (int i = 0; i < 1200 && !(stoppedAtRed && despawned); i++)
			{
				s.Wait(0.1f);
				foreach (AwesomeTrafficAI car in UnityEngine.Object.FindObjectsOfType<AwesomeTrafficAI>())
				{
					// Parked cars (the dealership's, the cruiser) have their AI switched off.
					if (car.gameObject == Sedan.gameObject || !car.enabled) continue;
					// Spawned behind the camera, on the lane toward the player.
					if (seen == null) { seen = car; Assert.True(car.transform.position.z < -50f); }
					// The flag is or-ed in, so a single car that was ever seen standing at a red
					// light is enough.
					stoppedAtRed |= car.TrafficLight != null && car.TrafficLight.m_status == TrafficSystemTrafficLight.Status.RED && car.m_rigidbody.velocity.magnitude < 0.1f;
				}
				// The first car seen counts as sent back to the pool once its object is inactive,
				// and that must happen more than 100 m from the player.
				if (seen != null && !seen.gameObject.activeSelf && !despawned)
				{
					despawned = true;
					Assert.True(Vector3.Distance(seen.transform.position, GameScene.Player.transform.position) > 100f);
				}
			}
			Assert.True(stoppedAtRed);
			Assert.True(despawned);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void ATrafficCarThatRunsIntoAParkedCarWaitsAndStopsAgainWhenRammedAfterwards()
		{
			// The sedan parked on the traffic's lane, facing the cars that come up it; the player beside it.
			Session s = new Session();
			Singleton<ASS>.Instance.SetInt("Car_Sedan", 1);
			Singleton<ASS>.Instance.SetArray("SEDAN_PR", new[] { new Vector3(-10f, 0f, 20f), new Vector3(0f, 180f, 0f) });
			// The player starts 3 m from the sedan, close enough for Action to seat him.
			s.At(new Vector3(-7f, 0f, 20f)).Play();
			AwesomeTrafficAI car = null;
			// The loop waits up to 200 s for any enabled traffic car to report a crash into the
			// parked sedan, and keeps that car.
			WaitFor(s, () => (car = UnityEngine.Object.FindObjectsOfType<AwesomeTrafficAI>().FirstOrDefault(c => c.enabled && c.CrashDetected)) != null, 200f);
			// The player backs the sedan off it, waits out its crash and rams it.
			s.Do("click Action");
			s.Do("hold Brake");
			s.Wait(1f);
			s.Do("release Brake");
			// The crash flag must clear on its own within 6 s; the sedan is then driven into the
			// car, and the flag must come back within 5 s.
			WaitFor(s, () => !car.CrashDetected, 6f);
			s.Do("hold Accel");
			WaitFor(s, () => car.CrashDetected, 5f);
		}

		[Fact]
		public void AWantedPlayerIsChasedByACruiserWithItsSirenAndAnOfficerGetsOutToAttack()
		{
			Session s = Start();
			// The police hate gangs: the player joins one (a mission's Lua call).
			PixelCrushers.DialogueSystem.Lua.Run("SetGang(\"PLAYER\")");
			Gang police = GanglandManager.Instance.GetGangInfo(GanglandManager.GangName.POLICE);
			// Three calls on the police gang give a wanted level of 3.
			for (int i = 0; i < 3; i++) police.IncreaseMurdererHatred(GameScene.PlayerNPC);
			Assert.Equal(3, GameScene.Police.curWanted);
			WaitFor(s, () => s.Logs.Contains("MasterAudio: play siren"), 60f);
			NPCGangster officer = null;
			// The officer is found by his gang setting, since the cruiser brings him only after
			// the siren.
			WaitFor(s, () => (officer = UnityEngine.Object.FindObjectsOfType<NPCGangster>().FirstOrDefault(g => g.settings.ownGangName == GanglandManager.GangName.POLICE)) != null, 30f);
			// The short wait gives the officer time to choose his follow type and target.
			s.Wait(0.2f);
			Assert.Equal(NPCGangster.FollowType.Attack, officer.type);
			Assert.Same(GameScene.Player, officer.followTarget);
		}

		[Fact]
		public void RammingACruiserStartsAChase()
		{
			Session s = Start();
			PixelCrushers.DialogueSystem.Lua.Run("SetGang(\"PLAYER\")");
			UseCar(s);
			// Turning left out of the lot runs into the cruiser parked there.
			s.Do("hold SteerLeft");
			s.Do("hold Accel");
			WaitFor(s, () => s.Logs.Contains("MasterAudio: play siren"), 5f);
			s.Do("release Accel");
			// One ram gives a wanted level of 1 and switches on the parked cruiser's chase.
			Assert.Equal(1, GameScene.Police.curWanted);
			Assert.True(GameScene.ParkedCruiser.GetComponent<ChaseAI>().enabled);
		}

		[Fact]
		public void TheCameraFollowsThePlayerAndTheCarHeDrivesAtItsModesDistanceAndHeight()
		{
			Session s = Start();
			Transform cam = GameScene.MainCamera.transform;
			UseCar(s);
			s.Do("hold Accel");
			s.Wait(2f);
			// The car camera sits at a world offset of (0, 4, -8) from the sedan, within 1 cm,
			// after 2 s of driving.
			Assert.True(Vector3.Distance(Sedan.transform.position + new Vector3(0f, 4f, -8f), cam.position) < 0.01f);
			s.Do("click Camera");
			Assert.True(Vector3.Distance(Sedan.transform.position + new Vector3(0f, 7f, -13f), cam.position) < 0.01f);
			Assert.True(Vector3.Angle(cam.forward, Sedan.transform.position - cam.position) < 0.1f);
			Assert.Contains("camera: Universal DistantCar", s.Look());
			s.Do("release Accel");
			s.Do("click Exit");
			// After leaving the car in the distant mode, the camera sits at (0, 7, -10) from the
			// player.
			Assert.True(Vector3.Distance(GameScene.Player.transform.position + new Vector3(0f, 7f, -10f), cam.position) < 0.01f);
		}

		[Fact]
		public void TheCameraButtonCyclesModesAndTheCarSwitchesToTheirCarVersions()
		{
			Session s = Start();
			// The button cycles Default, Distant, Top and back to Default; inside the car each
			// mode is replaced by its name with Car added, and leaving the car drops the suffix
			// again.
			s.Do("click Camera");
			Assert.Equal("Distant", CamMode);
			UseCar(s);
			Assert.Equal("DistantCar", CamMode);
			s.Do("click Camera");
			Assert.Equal("TopCar", CamMode);
			s.Do("click Exit");
			Assert.Equal("Top", CamMode);
			s.Do("click Camera");
			Assert.Equal("Default", CamMode);
		}
	}
}
