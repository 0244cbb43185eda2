// Issue 6 jobs: buy drugs, take them from the HUD, their effects and wear-off, the screen effects,
// free doses from Lua and GetHigh.
using System.Collections.Generic;
using dalreno;
using GameHost;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// Each test starts its own session at GameScene.DrugsAt and plays it, so drug counts, cash and
	/// effects begin fresh unless a Restart reloads the saved state.
	/// </summary>
	public class DrugTests
	{
		/// <summary>A job that tracks drugs and keeps what it is fed.</summary>
		class DrugJob : Task
		{
			/// <summary>
			/// Holds every data value passed to UpdateTask, in call order, so a test can compare it
			/// with the drug names it expects.
			/// </summary>
			public readonly List<object> fed = new List<object>();
			/// <summary>
			/// The amount is ignored; only the data object is kept.
			/// </summary>
			public override void UpdateTask(int amount, object data) { fed.Add(data); }
		}

		/// <summary>
		/// Array.Find returns the element type's default when no drugName matches, so a misspelt
		/// name gives no DrugItem.
		/// </summary>
		static DrugItem Item(string name) => System.Array.Find(GameScene.Drugs.drugInventory, d => d.drugName == name);
		/// <summary>
		/// Expression-bodied, so Me and FX are read again on every use and still reach the live
		/// objects after a Restart.
		/// </summary>
		static NPCSettings Me => GameScene.PlayerNPC.settings;
		static FXManager FX => Singleton<FXManager>.Instance;

		[Fact]
		public void BuyingInTheDrugsTabAddsToTheCountWhichPersists()
		{
			Session s = new Session().At(GameScene.DrugsAt).Play();
			// A joint costs 20: two buys take 250 to 210.
			Singleton<WL>.Instance.Cash = 250;
			s.Do("click Menu"); s.Do("click Market"); s.Do("click Drugs");
			s.Do("click Buy"); s.Do("click Buy");
			Assert.Contains("text Item Title: JOINT [CARRYING: 2]", s.Look());
			Assert.Equal(210, Singleton<WL>.Instance.Cash);
			// The first Psycho takes the cash from 210 to 10.
			s.Do("click PSYCHO"); s.Do("click Buy");
			s.Do("click Buy");
			// 10 short of a second: refused.
			Assert.Contains("NOT ENOUGH CASH!", s.Look());
			Assert.Equal(10, Singleton<WL>.Instance.Cash);

			// Restart reloads the saved game, so the counts bought above must have been saved, and
			// the HUD must list one entry per drug owned.
			s = s.Restart().Play();
			Assert.Equal(2, Item("Joint").owned);
			Assert.Equal(1, Item("Psycho").owned);
			Assert.Contains("Drug(Clone)[Joint], Drug(Clone)[Psycho]", s.Look());
		}

		[Fact]
		public void TakingOneFromTheHudUsesItFeedsTheJobAndItWearsOffAfterItsTimePlusAddedDoses()
		{
			Session s = new Session().At(GameScene.DrugsAt).Play();
			GameScene.Drugs.AddDrug("Joint", 2);
			// Registered as the current task with DRUGS tracking, the job should be fed once for
			// each drug taken.
			DrugJob job = GameScene.Tasks.gameObject.AddComponent<DrugJob>();
			job.tracking = Task.Track.DRUGS;
			GameScene.Tasks.currentTask = job;
			// Starting at 50 leaves room to see the heal: the joint gives 25, 50 to 75.
			GameScene.PlayerNPC.Health = 50f;

			s.Do("click Joint");
			Assert.Equal(1, Item("Joint").owned);
			Assert.Contains("text Quantity: 1", s.Look());
			Assert.Equal(new object[] { "Joint" }, job.fed);
			Assert.Equal(75f, GameScene.PlayerNPC.Health, 0);
			// The screen effect needs a moment to come in, so it is checked 2.2 s after taking.
			s.Wait(2.2f);
			Assert.Contains("screen effects: Wiggle", s.Look());

			// The second joint is taken about 12.2 s after the first.
			s.Wait(10f);
			s.Do("click Joint");
			Assert.Equal(0, Item("Joint").owned);
			// With none left, no HUD entry remains.
			Assert.DoesNotContain("Drug(Clone)", s.Look());
			// 30 s a dose: the second, 12 s in, leaves 48 s.
			s.Wait(46f);
			Assert.True(FX.fxWiggle.enabled);
			// 46 s plus 6 s puts the check about 64 s after the first dose, past the 60 s the two
			// doses give.
			s.Wait(6f);
			Assert.False(FX.fxWiggle.enabled);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void ADoseAfterPillsWoreTheDrugOffLastsItsOwnTime()
		{
			Session s = new Session().At(GameScene.DrugsAt).Play();
			GameScene.Drugs.AddDrug("Joint", 2);
			GameScene.Drugs.AddDrug("Pills", 1);
			s.Do("click Joint");
			s.Wait(5f);
			// Pills are taken 5 s after the joint, then a fresh joint at once.
			s.Do("click Pills");
			s.Do("click Joint");
			s.Wait(3f);
			Assert.True(FX.fxWiggle.enabled);
			// 30 s and the 3 s fade, not the 25 s the first dose had left on top.
			s.Wait(33f);
			Assert.False(FX.fxWiggle.enabled);
		}

		[Fact]
		public void EachDrugsEffectStartsAndWearsOffAndPillsWearTheOthersOff()
		{
			Session s = new Session().At(GameScene.DrugsAt).Play();
			// One of each is added; only the first four are taken now, and SpeedWeed and Pills are
			// kept for later.
			foreach (string d in new[] { "Malt", "Psycho", "SanPedro", "Retro", "SpeedWeed", "Pills" }) GameScene.Drugs.AddDrug(d, 1);
			foreach (string d in new[] { "Malt", "Psycho", "SanPedro", "Retro" }) s.Do("click " + d);
			// The four together slow the controller to 0.8, double combat and make the player
			// invincible and invisible with cars drivable.
			Assert.Equal(0.8f, GameScene.Player.GetComponent<ThirdPersonController>().m_DrugSpeed);
			Assert.Equal(2f, Me.dCombat);
			Assert.True(Me.invincible && Me.invisible && GameScene.Cars.drivable);
			s.Wait(3f);
			// The screen listing names one filter per drug taken, in this order.
			Assert.Contains("screen effects: Pixelate, CameraFilterPack_FX_Drunk, CameraFilterPack_FX_Funk, CameraFilterPack_FX_Psycho", s.Look());
			// Psycho's 20 s are up, the others' not.
			s.Wait(20f);
			Assert.False(Me.invincible);
			Assert.True(Me.invisible);
			// About 48 s after taking, every other effect has worn off and each multiplier is back
			// to 1.
			s.Wait(25f);
			Assert.False(Me.invisible || GameScene.Cars.drivable);
			Assert.Equal(1f, GameScene.Player.GetComponent<ThirdPersonController>().m_DrugSpeed);
			Assert.Equal(1f, Me.dCombat);
			Assert.Equal(1f, Me.dSpeed);
			Assert.DoesNotContain("screen effects", s.Look());

			s.Do("click SpeedWeed");
			Vector3 from = GameScene.Player.transform.position;
			// One second of full forward stick under SpeedWeed moves the player between 5.5 and
			// 6.5 m along z.
			s.Do("stick 0 1"); s.Wait(1f); s.Do("stick 0 0");
			Assert.InRange(GameScene.Player.transform.position.z - from.z, 5.5f, 6.5f);
			GameScene.PlayerNPC.Health = 40f;
			// Pills reset the speed to 1 and heal 25, 40 to 65.
			s.Do("click Pills");
			Assert.Equal(1f, GameScene.Player.GetComponent<ThirdPersonController>().m_DrugSpeed);
			Assert.Equal(65f, GameScene.PlayerNPC.Health, 0);
			s.Wait(6f);
			// The trailing newline makes ChromaticAberration the only listed effect.
			Assert.Contains("screen effects: ChromaticAberration\n", s.Look());
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void DamageDeathAndTheToggleSwitchTheScreenEffectsAndTheBloodTrailComesAndGoes()
		{
			Session s = new Session().At(GameScene.DrugsAt).Play();
			s.Do("click Menu"); s.Do("click Options");
			// Each FXToggle click steps to the next entry; null means the effects are off, and the
			// cycle wraps back to Wiggle.
			string[] cycle = { "Wiggle", "Pixelate", "CameraFilterPack_FX_Drunk", "CameraFilterPack_FX_Psycho", null, "Wiggle" };
			foreach (string fx in cycle)
			{
				s.Do("click FXToggle");
				if (fx == null) Assert.DoesNotContain("screen effects", s.Look());
				else Assert.Contains("screen effects: " + fx + "\n", s.Look());
			}
			// Leaving the menu and waiting 2 s lets the game run at normal time again.
			s.Do("click Back"); s.Wait(2f);

			GameScene.Drugs.AddDrug("Joint", 1);
			// Low health should show the damage overlay at an alpha between 0.7 and 0.8 and switch
			// on the player's blood trail.
			GameScene.PlayerNPC.Health = 20f;
			s.Wait(0.02f);
			Assert.True(GameScene.Hud.damageCG.gameObject.activeSelf);
			Assert.InRange(GameScene.Hud.damageCG.alpha, 0.7f, 0.8f);
			Transform trail = GameScene.Player.transform.Find("bloodTrail(Clone)");
			Assert.True(trail != null && trail.gameObject.activeSelf);
			s.Wait(0.5f);
			Assert.False(GameScene.Hud.damageCG.gameObject.activeSelf);
			// The joint's heal takes health from 20 to 45, and afterwards the blood trail is no
			// longer active in the hierarchy.
			s.Do("click Joint");
			Assert.False(trail.gameObject.activeInHierarchy);

			GameScene.Drugs.AddDrug("Joint", 1);
			GameScene.Drugs.AddDrug("Pills", 1);
			// The drugs added just before the death must all be gone afterwards.
			GameScene.PlayerNPC.Kill();
			s.Wait(3f);
			Assert.Contains("screen effects: CameraFilterPack_Glow_Glow_Color", s.Look());
			// Death outside a mission loses every drug.
			Assert.All(GameScene.Drugs.drugInventory, d => Assert.Equal(0, d.owned));
			s.Do("click TryAgain");
			// 3.5 s after TryAgain the death filter is gone and no other effect is listed.
			s.Wait(3.5f);
			Assert.DoesNotContain("screen effects", s.Look());
		}

		[Fact]
		public void ParticlesSpawnNearAtQualityAboveZeroAndDespawnAfterTheirTime()
		{
			Session s = new Session().At(GameScene.DrugsAt).Play();
			ParticleManager pm = Singleton<ParticleManager>.Instance;
			// A spawn 5 m away comes back active and goes inactive once its 1 s lifetime ends; one
			// 150 m away returns null.
			Transform near = pm.SpawnFX("bloodSpatterHit", GameScene.DrugsAt + new Vector3(5f, 0f, 5f), Quaternion.identity, 1f);
			Assert.True(near.gameObject.activeSelf);
			Assert.Null(pm.SpawnFX("bloodSpatterHit", GameScene.DrugsAt + new Vector3(150f, 0f, 0f), Quaternion.identity, 1f));
			s.Wait(1.1f);
			Assert.False(near.gameObject.activeSelf);

			// Index 0 becomes a default QualitySetting and index 1 keeps the current one, so
			// SetQualityTo(0) selects the default, under which SpawnFX returns null.
			GameScene.Quality.qualitySettings = new[] { new QualitySetting(), GameScene.Quality.CurrentQuality };
			GameScene.Quality.SetQualityTo(0);
			Assert.Null(pm.SpawnFX("bloodSpatterHit", GameScene.DrugsAt, Quaternion.identity, 1f));
			// A drug at quality 0 works but shows no screen effect.
			GameScene.Drugs.TakeDrugs("Malt");
			s.Wait(3f);
			Assert.Equal(0.8f, Me.dSpeed);
			Assert.DoesNotContain("screen effects", s.Look());
		}

		[Fact]
		public void TheStrangersFreeDoseAndGetHighGiveTheEffectWithoutUsingTheCount()
		{
			Session s = new Session().At(GameScene.DrugsAt).Play();
			GameScene.Drugs.AddDrug("Joint", 1);
			GameScene.PlayerNPC.Health = 50f;
			// Walking left for 3 s brings the player to the stranger, whose dialogue offers the
			// free joint.
			s.Do("stick -1 0"); s.Wait(3f); s.Do("stick 0 0");
			Assert.Contains("First one's on the house", s.Look());
			s.Do("click Continue");
			s.Do("click Pass it over.");
			// The free joint heals 25 as a bought one does but leaves the owned count at 1.
			Assert.Equal(75f, GameScene.PlayerNPC.Health, 0);
			Assert.Equal(1, Item("Joint").owned);
			s.Wait(2.2f);
			Assert.Contains("screen effects: Wiggle", s.Look());

			// GetHigh heals to 100 and sets dSpeed to 0.8 while the Joint and Malt counts stay as
			// they were.
			s.Do("click Menu"); s.Do("click Options"); s.Do("click GetHigh");
			Assert.Equal(100f, GameScene.PlayerNPC.Health, 0);
			Assert.Equal(0.8f, Me.dSpeed);
			Assert.Equal(1, Item("Joint").owned);
			Assert.Equal(0, Item("Malt").owned);
			Assert.Empty(s.Errors);
		}
	}
}
