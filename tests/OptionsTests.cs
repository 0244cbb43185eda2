// Issue 11 jobs: the options page, the quality tiers, the map, discovering places.
using System.Linq;
using dalreno;
using DarkTonic.MasterAudio;
using DMM;
using GameHost;
using RG_GameCamera.Modes;
using Trollpants.CloudOnce;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// Works the options page, the quality tiers and the map in the game scene. Each test checks
	/// the screen text and the engine state a change applies, then often restarts to see what was
	/// saved. Options clicks Menu then Options and returns the same session, so a test can chain a
	/// Do onto it. Tier bundles everything one quality level controls: quality level, far plane,
	/// fog, NPC cull distance, spawner radius, props, trees and flares.
	/// </summary>
	public class OptionsTests
	{
		static Session Options(Session s)
		{
			s.Do("click Menu");
			s.Do("click Options");
			return s;
		}

		/// <summary>
		/// GameObject.Find only returns active objects, so a null here also means the object is
		/// inactive.
		/// </summary>
		static GameObject Find(string name) => GameObject.Find(name);

		[Fact]
		public void EachOptionCyclesAppliesAndPersists()
		{
			Session s = Options(new Session().At(GameScene.OptionsAt).Play());
			Assert.Contains("text Quality State: MEDIUM", s.Look());
			// One click moves each option to its next state; the expected states are listed below.
			foreach (string o in new[] { "Quality", "Sound", "Music", "InvertAim", "AutoAimCam", "Steering", "Notifications" }) s.Do("click " + o);
			string look = s.Look();
			foreach (string state in new[] { "Quality State: HIGH", "Sound State: OFF", "Music State: OFF", "InvertAim State: ON", "AutoAimCam State: ON",
				"Steering State: JOYSTICK", "Notifications State: NEW JOBS" })
				Assert.Contains(state, look);
			Assert.Contains("Please Wait!", Velnotia.Notifications.AndroidNotifications.Toasts);
			// HIGH is quality level 2.
			Assert.Equal(2, QualitySettings.GetQualityLevel());
			Assert.Contains("SFX", MasterAudio.MutedBuses);
			Assert.True(MasterAudio.PlaylistMuted);
			Assert.True(GameScene.Hud.touchpad.axisY.invertedAxis);
			Assert.True(Object.FindObjectOfType<UniversalCameraMode>().autoAimCam);
			s.Do("click Back");
			// In a car the joystick steers.
			GameScene.Hud.ShowCarControls();
			Assert.True(GameScene.Hud.joystick.gameObject.activeSelf);
			Assert.False(GameScene.UIRoot.carUI.steerButtons.activeSelf);

			// After the restart the notifications, quality, mute and inverted-aim settings must
			// still hold.
			s = Options(s.Restart().Play());
			Assert.Contains("text Notifications State: NEW JOBS", s.Look());
			Assert.Equal(2, QualitySettings.GetQualityLevel());
			Assert.Contains("SFX", MasterAudio.MutedBuses);
			Assert.True(MasterAudio.PlaylistMuted);
			Assert.True(GameScene.Hud.touchpad.axisY.invertedAxis);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void AdsOfferTheStoreAndStayOn()
		{
			Session s = Options(new Session().At(GameScene.OptionsAt).Play());
			// Clicking Ads raises a store offer but leaves Ads ON. Yes opens the store page
			// (Pages[2]) without changing the "Dude" key.
			s.Do("click Ads");
			Assert.Contains("text Popup Title: GET SOME ICE!", s.Look());
			Assert.Contains("text Ads State: ON", s.Look());
			s.Do("click Yes");
			Assert.True(GameScene.Pages[2].activeSelf);
			Assert.Equal(0, Singleton<ASS>.Instance.GetInt("Dude", 0));
		}

		[Fact]
		public void ResetAsksThenWipesTheSaveAndQuits()
		{
			Session s = Options(new Session().At(GameScene.OptionsAt).Play());
			Singleton<WL>.Instance.Cash = 900;
			// The save goes first, so declining the reset can be checked against saved cash of
			// 900.
			Singleton<SaveManager>.Instance.Save();
			s.Do("click Reset");
			Assert.Contains("RESET GAME PROGRESS!", s.Look());
			s.Do("click No");
			Assert.False(Application.QuitRequested);
			Assert.Equal(900, Singleton<WL>.Instance.Cash);
			s.Do("click Reset");
			s.Do("click Yes");
			// Yes requests a quit and empties CloudVariables.GameData, so the next start has 0
			// cash.
			Assert.True(Application.QuitRequested);
			Assert.Equal(string.Empty, CloudVariables.GameData);
			s = s.Restart().Play();
			Assert.Equal(0, Singleton<WL>.Instance.Cash);
		}

		[Fact]
		public void QualityTiersApplyFromTheTitleDefaultAndFromOptions()
		{
			Session s = new Session().At(GameScene.OptionsAt).Play();
			Camera cam = GameScene.MainCamera;
			// Exactly one of the three trees may be active. Props need level 1 or above, and high
			// props need level 2.
			void Tier(int level, float far, float fog, float npc, string tree, bool flare)
			{
				Assert.Equal(level, QualitySettings.GetQualityLevel());
				Assert.Equal(far, cam.farClipPlane);
				Assert.Equal(fog, RenderSettings.fogEndDistance);
				Assert.Equal(npc, cam.layerCullDistances[LayerMask.NameToLayer("NPCs")]);
				Assert.Equal(npc, Object.FindObjectOfType<SpawnerHelper>().enableTrigger.radius);
				Assert.Equal(level > 0, Find("Props(Clone)") != null);
				Assert.Equal(level > 1, Find("Props High(Clone)") != null);
				Assert.Equal(new[] { tree }, new[] { "Tree Low", "Tree Medium", "Tree High" }.Where(n => Find(n) != null));
				Assert.Equal(flare, cam.GetComponent<FlareLayer>().enabled);
				Assert.Equal(flare, Find("Flares") != null);
			}
			// The title scene's default for this device is 1.
			Tier(1, 150f, 150f, 80f, "Tree Medium", true);
			Assert.Null(Find("Grass"));
			// Quality cycles 1, 2, 0 and back to 1; this click moves it to 2 (HIGH).
			Options(s).Do("click Quality");
			s.Wait(0.1f);
			Tier(2, 300f, 300f, 120f, "Tree High", true);
			Assert.Equal("Standard", Find("Building").GetComponent<MeshRenderer>().material.shader.name);
			Singleton<FXManager>.Instance.fxPsycho.enabled = true;
			// Dropping to level 0 turns off the psycho effect and makes SpawnFX return null for
			// the blood trail.
			s.Do("click Quality");
			s.Wait(0.1f);
			Tier(0, 100f, 100f, 50f, "Tree Low", false);
			Assert.False(Singleton<FXManager>.Instance.fxPsycho.enabled);
			Assert.Null(Singleton<ParticleManager>.Instance.SpawnFX("bloodTrail", GameScene.Player.transform.position, Quaternion.identity, 1f));
			Assert.Empty(s.Errors);

			// Grass shows from the start on high only.
			s.Do("click Quality");
			s.Do("click Quality");
			s = s.Restart().Play();
			Assert.NotNull(Find("Grass"));
		}

		[Fact]
		public void TheMapPageShowsTheFullMapPansZoomsAndListsTheLegend()
		{
			Session s = new Session().At(GameScene.OptionsAt).Play();
			DMMap map = GameScene.Map;
			// Config 0 is the minimap and config 1 the full map; the icon panel is reparented with
			// each switch.
			Assert.Equal(0, map.loadedConfig);
			Assert.Equal("MiniMap Icons", map.iconPanel.parent.name);
			s.Do("click MapButton");
			Assert.Equal(1, map.loadedConfig);
			Assert.Equal("Full Map", map.iconPanel.parent.name);
			string look = s.Look();
			Assert.Contains("text Legend: Your Location", look);
			Assert.Contains("text Legend: Hood", look);
			Assert.DoesNotContain("Liquor Store", look);
			Transform cam = map.DMMapCamera.transform;
			Vector3 at = cam.position;
			float zoom = map.configs[1].zoom;
			s.Do("key A");
			s.Do("key W");
			// A and W each move the camera one unit, together −1 on x and on z.
			Assert.Equal(at - new Vector3(1f, 0f, 1f), cam.position);
			s.Do("key Z");
			Assert.Equal(zoom + 1f, map.configs[1].zoom);
			s.Do("pinch 40");
			// From zoom + 1, a 40 pinch lowers the zoom by 40, to zoom − 39.
			Assert.Equal(zoom - 39f, map.configs[1].zoom);
			at = cam.position;
			s.Do("drag 100 0");
			// Dragging 100 to the right moves the camera toward smaller x.
			Assert.True(cam.position.x < at.x);
			s.Do("click Back");
			Assert.Equal(0, map.loadedConfig);
			Assert.Equal("MiniMap Icons", map.iconPanel.parent.name);
			// Walking, the player stays in the minimap's middle.
			s.Do("stick 0 1");
			s.Wait(1f);
			// The player icon stays within 0.5 of the minimap's centre while walking.
			Assert.True(GameScene.MapHelper.playerIcon.iconGO.transform.localPosition.magnitude < 0.5f);
			s.Do("click MapToggle");
			Assert.DoesNotContain("MapButton", s.Look());
			s.Do("click MapToggle");
			Assert.Contains("MapButton", s.Look());
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void TheMapButtonsLegendListsWhatTheFullMapShows()
		{
			// A Session with no At starts at the default spot, where the legend does not list Big
			// Mike.
			Session s = new Session().Play();
			s.Do("click MapButton");
			string look = s.Look();
			foreach (string place in new[] { "Your Location", "Hood", "Unknown", "Closed" }) Assert.Contains("text Legend: " + place, look);
			Assert.DoesNotContain("Big Mike", look);
		}

		[Fact]
		public void TheFullMapShowsTheCityAndAroundEachDistrictListsWhatStandsThere()
		{
			foreach ((Vector3 at, string[] places) in new[] { (GameScene.DealingAt, new[] { "Gas Station", "Dealer" }),
				(GameScene.MissionsAt, new[] { "Big Mike" }), (GameScene.FightsAt, new[] { "Barrel" }), (GameScene.OptionsAt, new[] { "Hood", "Closed" }) })
			{
				Session s = new Session().At(at).Play();
				s.Do("click Menu");
				s.Do("click Map");
				string look = s.Look();
				foreach (string place in places) Assert.Contains("text Legend: " + place, look);
				// Each district's full map must show its icon image.
				Assert.True(GameScene.Map.map.iconGO.GetComponent<UnityEngine.UI.Image>().enabled);
			}
		}

		[Fact]
		public void WalkingIntoPlacesRevealsAndSwapsTheirIcons()
		{
			Session s = new Session().At(GameScene.OptionsAt).Play();
			DMMapIcon gas = Find("Liquor Store").GetComponent<DMMapIcon>();
			// The Liquor Store icon stays disabled until the player walks into it, about 2.5
			// seconds west.
			Assert.False(gas.enabled);
			s.Do("stick -1 0");
			s.Wait(2.5f);
			s.Do("stick 0 0");
			Assert.True(gas.enabled);
			Assert.Contains("Discovered Liquor Store!", s.Look());
			s.Do("stick 1 0");
			// Six seconds east passes Hood HQ and the pawn shop. The pawn shop's closed icon loses
			// its DMMapIcon, so the legend lists no Closed.
			s.Wait(6f);
			s.Do("stick 0 0");
			Assert.Equal("Hood", Find("Hood HQ").GetComponent<DMMapIcon>().iconName);
			Assert.Null(Find("Pawn Closed").GetComponent<DMMapIcon>());
			s.Do("click MapButton");
			string look = s.Look();
			Assert.Contains("text Legend: Pawn Shop", look);
			Assert.Contains("text Legend: Liquor Store", look);
			Assert.DoesNotContain("Closed", look);
			Assert.Empty(s.Errors);

			s = s.Restart().Play();
			// Discovery is saved, so the icon is still enabled after a restart.
			Assert.True(Find("Liquor Store").GetComponent<DMMapIcon>().enabled);
		}
	}
}
