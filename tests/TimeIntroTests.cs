// Issue 12 jobs: time, day and night, the first-run intro and a mission's fly-by intro, the offer
// wall, DLC cars, the analytics they send.
using System;
using System.Linq;
using dalreno;
using DarkTonic.MasterAudio;
using GameHost;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// Each test starts a fresh Session, drives it with waits, clicks and stick input, then checks
	/// what shows on screen, the logs and errors, the save and the scene objects.
	/// </summary>
	public class TimeIntroTests
	{
		/// <summary>
		/// Shorthand for the ASS singleton, where the tests read the saved keys such as timeWorld,
		/// timePlayed, dateTime and IntroShown.
		/// </summary>
		static ASS Save => Singleton<ASS>.Instance;

		[Fact]
		public void PlayAndWorldTimeAdvanceAndAreSavedWithTheSkyDate()
		{
			Session s = new Session().At(GameScene.IntroAt).Play();
			s.Wait(120f);
			s.Do("click Menu");
			// Both times are read after the Menu click, and the checks below depend on reading
			// them then.
			float world = Save.GetFloat("timeWorld", 0f), played = Save.GetFloat("timePlayed", 0f);
			Assert.InRange(world, 119f, 122f);
			// Nothing has paused world time yet, so play time can only equal or exceed it.
			Assert.True(played >= world);
			// 120 s of a 30-minute day from noon: the sky is near 1:36 PM, and saved so.
			DateTime sky = DateTime.FromBinary(Save.GetLong("dateTime", 0));
			Assert.Equal(sky, TOD_Sky.Instance.Cycle.DateTime);
			// Only the first ten characters are compared, so any minute from 1:30 to 1:39 passes.
			Assert.Equal("DAY 1, 1:3", Singleton<TM>.Instance.GetTimeString().Substring(0, 10));

			// The menu stops world time and the sky; play time goes on.
			s.Wait(10f);
			// Back and then Menu again means the saved times are read at the same point as before,
			// after ten seconds spent in the menu.
			s.Do("click Back");
			s.Do("click Menu");
			// The 0.2 s margin allows for frame timing around the ten-second wait.
			Assert.InRange(Save.GetFloat("timePlayed", 0f) - played, 10f, 10.2f);
			Assert.InRange(Save.GetFloat("timeWorld", 0f) - world, 0f, 0.1f);

			// After a restart, world time and the sky must carry on from the saved values rather
			// than from noon.
			s = s.Restart().Play();
			Assert.InRange(Singleton<TM>.Instance.TimeWorld - world, 0f, 1f);
			Assert.InRange((TOD_Sky.Instance.Cycle.DateTime - sky).TotalMinutes, 0, 1);
		}

		[Fact]
		public void NightSwitchesOnTheLightsFlaresAndWaterTintAndDaySwitchesThemOff()
		{
			Session s = new Session().At(GameScene.IntroAt).Play();
			// The headlight transform is taken before night so its children can be counted as
			// night comes and goes.
			Transform head = GameScene.ParkedCarLights.lights[0].carLight.transform;
			Assert.DoesNotContain("lights:", s.Look());
			// Noon to past 6 PM, and the lighting's next minute check.
			s.Wait(500f);
			// 500 s is 6 h 40 min of a 30-minute day, so the clock reads about 6:40 PM.
			Assert.Matches("lights: .*Lamp.*FL.*RL", s.Look());
			Assert.Equal("HeadFlare(Clone)", head.GetChild(0).name);
			Assert.Equal(0.9f, GameScene.Lighting.water.config.colorTextureRatio);
			// Past 6 AM.
			s.Wait(920f);
			Assert.DoesNotContain("lights:", s.Look());
			Assert.Equal(0, head.childCount);
			Assert.Equal(0f, GameScene.Lighting.water.config.colorTextureRatio);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void TheFirstRunIntroPlaysThenReturnsControlAndASecondStartSkipsIt()
		{
			// During the intro the player is held at a fixed spot and the NPCs are switched off.
			Session s = new Session().At(GameScene.IntroAt).Play(intro: true);
			s.Wait(3f);
			string screen = s.Look();
			Assert.Contains("Subtitle: FABRIKAM STUDIO PRESENTS", screen);
			Assert.DoesNotContain("Menu", screen);
			Assert.Equal(new Vector3(-3f, 0f, 0f), GameScene.Player.transform.position);
			Assert.False(GameScene.NPCs.activeSelf);
			// The paths' events start parts 2 to 4.
			s.Wait(10f);
			Assert.Contains("Subtitle: A FABRIKAM STUDIO PRODUCTION", s.Look());
			s.Wait(9f);
			Assert.Contains("Subtitle: IN ASSOCIATION WITH", s.Look());
			s.Wait(9f);
			Assert.Contains("Subtitle: CONTOSO PARTNERS", s.Look());
			s.Wait(3f);
			Assert.False(GameScene.PlayerNPC.anim.GetBool("Out"));
			Assert.Equal(Vector3.one, GameScene.Intro.introSequence.GetComponent<IntroSequence>().logo.transform.localScale);
			Assert.Equal("IntroEnd", MasterAudio.CurrentClip);
			// At about 46 s after the start the menu is back and the intro has set the IntroShown
			// flag.
			s.Wait(12f);
			Assert.Contains("Menu", s.Look());
			Assert.True(GameScene.NPCs.activeSelf);
			// Set to 5 as the screen clears; it heals from there.
			Assert.InRange(GameScene.PlayerNPC.Health, 5f, 6f);
			Assert.Equal(1, Save.GetInt("IntroShown", 0));
			Assert.True(GameScene.DlcObject.activeSelf);
			Assert.Equal("BGM", MasterAudio.CurrentPlaylist);
			Assert.Equal(0f, GameScene.UIRoot.fadeUI.GetComponent<CanvasGroup>().alpha);
			s.Wait(7f);
			Assert.Contains("Thought: \"what the hell happened here?\"", s.Look());
			Assert.Empty(s.Errors);

			// IntroShown is now 1, so after a restart the intro is skipped even though it is asked
			// for.
			s = s.Restart().Play(intro: true);
			s.Wait(1f);
			Assert.DoesNotContain("Subtitle", s.Look());
			Assert.Contains("Menu", s.Look());
			Assert.Equal("BGM", MasterAudio.CurrentPlaylist);
			Assert.Equal(0f, GameScene.UIRoot.fadeUI.GetComponent<CanvasGroup>().alpha);
		}

		[Fact]
		public void WhatTheIntroSwitchesOffStartsWhenItEnds()
		{
			// With no At, play begins at the default start point, away from the gang set.
			Session s = new Session().Play(intro: true);
			s.Wait(50f);
			// The gang set's three, parked by the simulator while the player is far from them.
			NPCGangster[] set = PathologicalGames.PoolManager.Pools["Gangs"].GetComponentsInChildren<NPCGangster>(true);
			Assert.Equal(3, set.Length);
			Assert.All(set, g => Assert.False(g.gameObject.activeSelf));
			// The hood's points send gangsters once the player is near; Dre talks to him.
			GameScene.Player.transform.position = GameScene.FightsAt;
			s.Wait(2f);
			Assert.True(GameScene.HoodSpawn.npcPool.Count > 0);
			GameScene.Player.transform.position = GameScene.DealingAt + new Vector3(-28f, 0f, 30f);
			s.Wait(2f);
			s.Do("click Action");
			Assert.Contains("Dialogue: Dealer: \"New face. Name's Dre. I sell, you buy, nobody talks.\"", s.Logs);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void ANewSaveAtQualityZeroStartsWithoutTheIntro()
		{
			Session s = new Session();
			// The quality is set after creating the session and before Play, so the start runs at
			// quality zero.
			PlayerPrefs.SetInt("Setting_Quality", 0);
			s.At(GameScene.IntroAt).Play(intro: true);
			s.Wait(1f);
			Assert.DoesNotContain("Subtitle", s.Look());
			Assert.Equal("BGM", MasterAudio.CurrentPlaylist);
			Assert.True(GameScene.DlcObject.activeSelf);
		}

		[Fact]
		public void AMissionsFlybyShowsItsTitleThenFinishesTheMission()
		{
			Session s = new Session().At(GameScene.IntroAt).Play();
			// The stick is held down for 5.2 s and then released, and the flyby title appears
			// within the next second.
			s.Do("stick 0 -1");
			s.Wait(5.2f);
			s.Do("stick 0 0");
			s.Wait(1f);
			Assert.Contains("Intro Title: THE BLOCK", s.Look());
			s.Wait(3f);
			// About four seconds into the flyby, the camera sits at a fixed offset from IntroAt.
			Assert.Equal(GameScene.IntroAt + new Vector3(20f, 15f, 20f), GameScene.MainCamera.transform.position);
			s.Wait(3f);
			string screen = s.Look();
			Assert.Contains("Notification Title: Mission Complete: Tour the block", screen);
			Assert.Contains("Menu", screen);
			Assert.Equal(QuestState.Success, QuestLog.GetQuestState("Flyby"));
			Assert.Equal(1, Singleton<WL>.Instance.Level);
			// About 12.2 s of play is roughly 9.8 game minutes, so the logged time is still in the
			// 12 o'clock hour.
			Assert.Contains(s.Logs, l => l.StartsWith("Analytics LevelUp {Level: 1, Cash: 0, Weed: 0, Time: DAY 1, 12:"));
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void TheOfferWallHasNoOffersAndCreditsNothing()
		{
			Session s = new Session().At(GameScene.IntroAt).Play();
			s.Do("click Menu");
			s.Do("click Store");
			// The click is turned down because the OfferWall button is not active.
			Assert.Equal("no active button OfferWall\n", s.Do("click OfferWall"));
			// The offer wall and then the currency request are both sent, in that order.
			Assert.Equal(new[] { "OFFER_WALL", "VIRTUAL_CURRENCY" }, FyberPlugin.FyberCallback.Requests);
			Assert.Contains(s.Logs, l => l.StartsWith("Delta of coins request failed."));
			Assert.Equal(0, Singleton<WL>.Instance.Cash);
			Assert.DoesNotContain(s.Logs, l => l.StartsWith("Analytics Offerwall"));
		}

		[Fact]
		public void TheDlcVanComesByInTraffic()
		{
			Session s = new Session().Play();
			bool VanDriving() => UnityEngine.Object.FindObjectsOfType<CarDamage>().Any(c => c.carName == "Van" && c.gameObject.activeInHierarchy);
			// The check runs once a second for at most 300 s and stops as soon as the van is
			// found.
			for (int i = 0; i < 300 && !VanDriving(); i++) s.Wait(1f);
			Assert.True(VanDriving());
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void DlcCarsAreListedAndTheBundleIsUnavailableWithoutNetwork()
		{
			Session s = new Session().At(GameScene.IntroAt).Play();
			Assert.Equal("Van", GameScene.Cars.cars.Last().carInfo.carName);
			Assert.Single(GameScene.Cars.cars, c => c.carInfo.carName == "Van");
			// With no network the bundle download fails, yet the Van is still listed as the last
			// car.
			Assert.Contains(s.Logs, l => l.StartsWith("Exception: WWW download had an error:no network: cannot download https://dlc.example.invalid/"));
			// Nothing in the game asks for a DLC asset yet: asked here, it is reported unavailable.
			bool answered = false;
			// The callback would set answered, but the lookup fails with an error and the callback
			// is never called.
			GameScene.DlcObject.GetComponent<DLC>().GetAsset("Van", o => answered = true);
			Assert.Contains("DLC Not Available", s.Errors);
			Assert.False(answered);
		}
	}
}
