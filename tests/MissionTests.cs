// Issue 8 jobs: story missions (start, finish, fail, skip, save) and timed jobs (kill job, tutorial,
// notifications), played through the game scene.
using System;
using System.Linq;
using dalreno;
using DarkTonic.MasterAudio;
using GameHost;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Velnotia.Notifications;
using Xunit;
using GangName = GanglandManager.GangName;

namespace GameTests
{
	/// <summary>
	/// Plays story missions and timed jobs through the game scene. Each test sends text commands to
	/// a Session, then checks the screen, the logs, the quest log and the saved keys. The helpers
	/// move the player, talk to Big Mike, open jobs from the jobs page and report kills the way a
	/// gangster's death does, so each test reads as a player's route. Start writes save keys before
	/// Play so the game loads with them, and Restart().Play() checks what survived a save. "clock"
	/// moves the device's real clock in hours, while Wait plays game time in seconds.
	/// </summary>
	public class MissionTests
	{
		/// <summary>Steers the stick toward a point (as a player following the map).</summary>
		static void WalkTo(Session s, Vector3 to, float near = 1f)
		{
			// The 10000-step cap limits a blocked walk to about 200 seconds of play (10000 × 0.02
			// s). After that the method releases the stick without failing, so a later assertion
			// is what reports the miss.
			for (int i = 0; i < 10000; i++)
			{
				Vector3 d = to - GameScene.Player.transform.position;
				// Height is dropped, so a target above or below the player still counts as reached
				// within near, and the stick gets a flat direction.
				d.y = 0f;
				if (d.magnitude < near) break;
				d.Normalize();
				// Invariant formatting keeps a dot as the decimal mark on any machine culture. For
				// example, a direction of (0.6, 0, -0.8) is sent as "stick 0.6 -0.8": stick x is
				// world x and stick y is world z.
				s.Do(FormattableString.Invariant($"stick {d.x:0.###} {d.z:0.###}"));
				s.Wait(0.02f);
			}
			// Releasing the stick and waiting half a second lets the player come to rest before
			// the caller reads the screen.
			s.Do("stick 0 0");
			s.Wait(0.5f);
		}

		/// <summary>From a few steps away (out of the selector's reach), up to Big Mike; uses him, reads his line.</summary>
		static void TalkToMike(Session s)
		{
			// The first stop, 8 units east of Mike, is out of the selector's reach, so the final
			// approach to 2 units enters it fresh and the Action button appears.
			WalkTo(s, GameScene.MissionGiver.transform.position + Vector3.right * 8f);
			WalkTo(s, GameScene.MissionGiver.transform.position + Vector3.right * 2f);
			// An empty reply means an active Action button took the click. If the walk fell short,
			// the assertion fails here.
			Assert.Equal("", s.Do("click Action"));
			s.Do("click Continue");
		}

		/// <summary>Plays on until the screen shows the text.</summary>
		static bool WaitFor(Session s, string text, float seconds)
		{
			// The screen is read before each half-second wait, so text already shown returns at
			// once. With seconds at 30, the screen is read up to 60 times.
			for (float t = 0f; t < seconds; t += 0.5f, s.Wait(0.5f)) if (s.Look().Contains(text)) return true;
			return false;
		}

		/// <summary>
		/// Entry 0 stands for the quest as a whole; any other number asks QuestLog for that entry's
		/// state.
		/// </summary>
		static QuestState Quest(string name, int entry = 0) => entry == 0 ? QuestLog.GetQuestState(name) : QuestLog.GetQuestEntryState(name, entry);

		/// <summary>A saved game at the level; jobTut: Randy's errands are done.</summary>
		static Session Start(int level, bool jobTut = false)
		{
			// The save keys must be written before Play so the loaded game starts from them. "wl"
			// gets the level first, with zeros after it.
			Session s = new Session().At(GameScene.MissionsAt);
			Singleton<ASS>.Instance.SetArray("wl", new[] { level, 0, 0, 0 });
			if (jobTut)
			{
				Singleton<ASS>.Instance.SetInt("JobTut", 1);
				// Stores 3 with the current time, matching the three steps the tutorial test
				// completes, so the errands count as done and the other jobs unlock.
				Singleton<ASS>.Instance.SetArray("Task_RandyTut", new[] { 3L, DateTime.Now.ToBinary() });
			}
			return s.Play();
		}

		[Fact]
		public void AMissionStartsFromItsConversationFinishesAtTheDropAndIsSaved()
		{
			Session s = new Session().At(GameScene.MissionsAt).Play();
			MissionManager mm = Singleton<MissionManager>.Instance;
			// Level 0 (the intro's fly-by) and level 1 are loaded.
			Assert.Equal(new[] { 0, 1 }, mm.activeLevels.Keys.OrderBy(k => k));
			// Setting the counter to 5 before accepting lets the test prove that taking the
			// mission resets it to 0.
			DialogueLua.SetVariable("GangstersKilled", 5);

			TalkToMike(s);
			Assert.Contains("NPC Line: New face", s.Look());
			s.Do("click Response1");
			Assert.Equal("Mission1", mm.currentMission.name);
			Assert.Equal(QuestState.Active, Quest("Mission1"));
			Assert.Equal(0, DialogueLua.GetVariable("GangstersKilled").AsInt);

			Assert.Contains("Quest Title: The Drop\ntext Quest Entries: Walk to Slim behind the store", s.Look());
			s.Wait(0.1f);
			// The short wait gives the scene a frame to remove the marker over Mike once the
			// mission is active.
			Assert.False(GameObject.Find("Mike Marker") != null);

			// Slim stands 24 units north of Mike. Reaching him moves the quest to its hand-over
			// entry.
			WalkTo(s, GameScene.MissionGiver.transform.position + new Vector3(0f, 0f, 24f));
			Assert.Contains("Quest Entries: Hand Slim the package", s.Look());
			s.Do("click Continue");
			// Finishing marks the quest and both entries Success, clears currentMission and pays
			// out: a fresh start ends at level 1 with 250 cash.
			Assert.Equal(QuestState.Success, Quest("Mission1"));
			Assert.Equal(QuestState.Success, Quest("Mission1", 1));
			Assert.Equal(QuestState.Success, Quest("Mission1", 2));
			Assert.Null(mm.currentMission);
			string look = s.Look();
			Assert.Contains("Notification Title: Mission Complete: The Drop", look);
			Assert.DoesNotContain("Quest Title", look);
			Assert.Contains("missionSuccess", MasterAudio.Played);
			Assert.Equal(1, Singleton<WL>.Instance.Level);
			Assert.Equal(250, Singleton<WL>.Instance.Cash);
			// The level-up loads the next level's missions.
			Assert.Equal(new[] { 0, 1, 2 }, mm.activeLevels.Keys.OrderBy(k => k));

			s.Wait(2f);
			// Restart().Play() reloads from the save, so the checks after it test what persisted
			// rather than live state.
			s = s.Restart().Play();
			Assert.Equal(QuestState.Success, Quest("Mission1"));
			Assert.Equal(new[] { 0, 1, 2 }, Singleton<MissionManager>.Instance.activeLevels.Keys.OrderBy(k => k));
			// The next mission is offered.
			TalkToMike(s);
			// With Mission1 done, Mike's conversation opens with the next mission's line.
			Assert.Contains("NPC Line: The Bloods", s.Look());
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void AFailedMissionOffersTryAgainAndAfterThreeTriesASkipThatPays()
		{
			Session s = new Session().At(GameScene.MissionsAt).Play();
			MissionManager mm = Singleton<MissionManager>.Instance;
			// Each accepted try raises MF_Mission1 by one, and the count decides the dead screen.
			// Tries 1 and 2 offer Try Again; after the third it offers a paid skip.
			for (int attempt = 1; attempt <= 3; attempt++)
			{
				TalkToMike(s);
				s.Do("click Response1");
				Assert.Equal(attempt, Singleton<ASS>.Instance.GetInt("MF_Mission1", 0));
				// Twice he gives up; the last try ends in death (he wakes at the hospital, far from here).
				if (attempt == 3)
					GameScene.PlayerNPC.IncurDamage(null, 1000f);
				else
				{
					// Big Mike again: "I can't do this."
					s.Do("click Action");
					// Mike's second conversation with Response2 gives the mission up, which fails
					// it the same way a death does.
					s.Do("click Continue");
					s.Do("click Response2");
				}
				// 1.5 seconds lets the failure screen come up before it is read.
				s.Wait(1.5f);
				string look = s.Look();
				Assert.Contains("Dead Text: \"The Drop\" Mission Failed! Slim never got the package.", look);
				// The third failure shows the skip offer instead of Try Again, so the loop stops
				// before clicking it.
				if (attempt == 3) break;
				Assert.Contains("Dead Header: Try Again!", look);
				Assert.DoesNotContain("BuyBack", look);
				s.Do("click TryAgain");
				// Try Again drops the mission and returns the quest to Unassigned, so Mike can
				// hand it out again and his marker returns.
				Assert.Null(mm.currentMission);
				Assert.Equal(QuestState.Unassigned, Quest("Mission1"));
				s.Wait(0.1f);
				Assert.Contains("Thought: \"I lost the package. Big Mike won't like it.\"", s.Look());
				Assert.NotNull(GameObject.Find("Mike Marker"));
				s.Wait(4f);
			}
			Assert.Contains("Dead Header: Skip This Mission?", s.Look());
			Assert.Contains("Price: 200", s.Look());
			// Cash is set only after the offer is shown. The skip takes the shown price of 200,
			// leaving 100 of 300, and still counts as a Success and a level-up.
			Singleton<WL>.Instance.Cash = 300;
			s.Do("click BuyBack");
			Assert.Equal(100, Singleton<WL>.Instance.Cash);
			Assert.Equal(QuestState.Success, Quest("Mission1"));
			Assert.Null(mm.currentMission);
			Assert.Equal(1, Singleton<WL>.Instance.Level);
			// The closing thought can take a while to appear, so the test waits up to 30 seconds
			// for it.
			Assert.True(WaitFor(s, "Thought: \"Big Mike took the cash and called it even.\"", 30f));
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void TheActionButtonShowsTheNameOfSomeoneWithNoOverrideName()
		{
			Session s = new Session().At(GameScene.MissionsAt).Play();
			WalkTo(s, GameScene.MissionGiver.transform.position + Vector3.right * 2f);
			// Mike has no override name, so the Usable Name label falls back to his own name.
			Assert.Contains("text Usable Name: Big Mike", s.Look());
		}

		[Fact]
		public void SkippingAFailedMissionKeepsTheWeedAndBringsBackNothingAnEarlierDeathTook()
		{
			Session s = new Session().At(GameScene.MissionsAt).Play();
			// The pistol's item is looked up first, so its owned count can be read at the end.
			WeaponItem pistol = Array.Find(GameScene.Weapons.weaponInventory, w => w.name == "Pistol");
			Singleton<WeaponInventory>.Instance.AddWeapon("Pistol", 1, 24);
			GameScene.Drugs.AddDrug("Joint", 1);
			// A death outside a mission takes them; trying again gives nothing back.
			GameScene.PlayerNPC.Kill();
			s.Wait(3f);
			s.Do("click TryAgain");
			s.Wait(5f);
			// After the hospital respawn, the player is put back at the missions spot so
			// TalkToMike only walks a short way.
			GameScene.Player.transform.position = GameScene.MissionsAt;
			// These are set after the death. The skip must keep the 20 weed and the pills, and it
			// spends the whole 200 cash.
			Singleton<WL>.Instance.Weed = 20;
			Singleton<WL>.Instance.Cash = 200;
			GameScene.Drugs.AddDrug("Pills", 1);
			for (int attempt = 1; attempt <= 3; attempt++)
			{
				// From the second try on, the previous failure screen is dismissed first.
				if (attempt > 1) { s.Do("click TryAgain"); s.Wait(4f); }
				TalkToMike(s);
				s.Do("click Response1");
				s.Do("click Action");
				s.Do("click Continue");
				s.Do("click Response2");
				s.Wait(1.5f);
			}
			s.Do("click BuyBack");
			s.Wait(3f);
			Assert.Equal(0, Singleton<WL>.Instance.Cash);
			Assert.Equal(20, Singleton<WL>.Instance.Weed);
			// Array.Find returns null for an unknown name, so each name passed must exist in
			// drugInventory.
			int Owned(string drug) => Array.Find(GameScene.Drugs.drugInventory, d => d.drugName == drug).owned;
			// Expected counts are pistol 0 and joint 0, both taken by the earlier death, and pills
			// 1, kept through the skip.
			Assert.Equal(new[] { 0, 0, 1 }, new[] { pistol.owned, Owned("Joint"), Owned("Pills") });
		}

		[Fact]
		public void BigMikeIsTheBossAFailedMissionNamesHimAndHeRevivesWhereHeStood()
		{
			Session s = new Session().At(GameScene.MissionsAt).Play();
			TalkToMike(s);
			s.Do("click Response1");
			GameScene.PlayerNPC.IncurDamage(null, 1000f);
			s.Wait(1.5f);
			s.Do("click TryAgain");
			// Eight seconds covers the hospital respawn, after which the alert naming Mike has
			// been logged.
			s.Wait(8f);
			Assert.Contains("Alert: Talk to Big Mike to repeat\n\"The Drop\"", s.Logs);
			// Killed while the player is at the hospital, out of view: he stands again after reviveTime.
			NPCBoss mike = GameScene.MissionGiver.GetComponent<NPCBoss>();
			Vector3 at = mike.transform.position;
			mike.Kill();
			// One second short of reviveTime Mike must still be dead. Two seconds past it he must
			// be up, active and back on the same spot.
			s.Wait(mike.reviveTime - 1f);
			Assert.True(mike.dead);
			s.Wait(3f);
			Assert.False(mike.dead);
			Assert.True(mike.gameObject.activeSelf);
			Assert.Equal(at, mike.transform.position);
			Assert.Empty(s.Errors);
		}

		/// <summary>A gangster of the gang dies to the player: what NPCGangster.OnDie reports.</summary>
		static void Kill(Session s, GangName gang)
		{
			// Raises the same Lua counter and sends a KILL update of 1 for the gang. The
			// 0.02-second wait lets the HUD pick up the change.
			DialogueLua.SetVariable("GangstersKilled", DialogueLua.GetVariable("GangstersKilled").AsInt + 1);
			TaskManager.Instance.UpdateTask(Task.Track.KILL, 1, gang);
			s.Wait(0.02f);
		}

		static void StartJob(Session s, string id)
		{
			// Both clicks must find an active button, and Back closes the page so play resumes.
			Assert.Equal("", s.Do("click JobsButton"));
			Assert.Equal("", s.Do("click " + id));
			s.Do("click Back");
		}

		[Fact]
		public void AKillJobCountsItsGangPaysPerSetAndFailsAndExpiresOnTheRealClock()
		{
			// Level 2 with the errands done, so Hit List is unlocked.
			Session s = Start(2, jobTut: true);
			KillTask job = GameScene.HitList;
			StartJob(s, "HitList");
			Assert.Contains("Quest Title: Hit List\ntext Quest Entries: Take out 2 Bloods.", s.Look());
			// The Crip kill does not count toward Bloods, so only the two Blood kills bring the
			// entry from 2 to 1 and then finish the step.
			Kill(s, GangName.CRIP);
			Kill(s, GangName.BLOOD);
			Assert.Contains("Quest Entries: Take out 1 Bloods.", s.Look());
			Kill(s, GangName.BLOOD);
			string look = s.Look();
			// One step of a three-step set shows as 33%.
			Assert.Contains("Notification Title: \"Hit List\" 33% Complete.", look);
			Assert.Contains("Notification Text: Continue the next stage in 3h!", look);
			Assert.DoesNotContain("Quest Title", look);

			// The next step opens three hours later on the device clock; it is timed.
			Assert.False(job.IsAvailable);
			s.Do("clock 3");
			Assert.True(job.IsAvailable);
			StartJob(s, "HitList");
			Assert.Contains("Quest Entries: Take out 1 Crip in 5m.", s.Look());
			// 310 seconds passes the five-minute limit (300 s) by 10 seconds, so the job fails and
			// the fail sound plays.
			s.Wait(310f);
			Assert.Contains("Alert: Job \"Hit List\" failed!", s.Logs);
			Assert.Contains("missionFail", MasterAudio.Played);
			// Left past its window (six hours after the step), the unfinished set's steps are lost.
			s.Do("clock 4");
			s.Wait(61f);
			Assert.Contains("Alert: Job \"Hit List\" has expired!", s.Logs);
			Assert.Equal(0, job.TimesComplete);

			// A whole set: three steps, then the reward as cash.
			for (int step = 0; step < 3; step++)
			{
				s.Do("clock 3");
				StartJob(s, "HitList");
				// Steps 0 and 2 ask for Bloods and step 1 asks for a Crip, matching the entries
				// seen earlier.
				GangName gang = step == 1 ? GangName.CRIP : GangName.BLOOD;
				if (step == 0) Assert.Contains("Quest Entries: Take out 2 Bloods.", s.Look());
				// At most four kills per step, stopping as soon as no task is active. That meets a
				// count of 2 or 1 without extra kills landing on the next step.
				for (int i = 0; i < 4 && TaskManager.Instance.IsTaskActive(); i++) Kill(s, gang);
			}
			Assert.Equal(3, job.TimesComplete);
			// The set's reward is paid as 300 cash once the third step completes.
			Assert.Equal(300, Singleton<WL>.Instance.Cash);
			Assert.True(WaitFor(s, "Notification Text: You've earned 300 BitCash!", 20f));

			// After a whole set the job waits three times as long. Starting a mission cancels a running job.
			s.Do("clock 9");
			StartJob(s, "HitList");
			TalkToMike(s);
			s.Do("click Response1");
			// Accepting Mike's mission cancels the running job and clears currentTask.
			Assert.Contains("Alert Line: Job \"Hit List\" canceled!", s.Look());
			Assert.Null(TaskManager.Instance.currentTask);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void ALockedJobOrOneWaitingOutItsTimeDoesNotStart()
		{
			// Without the errands done, Hit List is locked and starting it leaves no current task.
			Session s = Start(2);
			StartJob(s, "HitList");
			Assert.Null(TaskManager.Instance.currentTask);
			StartJob(s, "RandyTut");
			WalkTo(s, GameScene.Randy.transform.position + Vector3.left * 2f);
			s.Do("click Action");
			s.Do("click Continue");
			Assert.Equal(1, GameScene.Tutorial.TimesComplete);
			// After its first step, the tutorial waits out its time, so a second start does
			// nothing and no quest shows.
			StartJob(s, "RandyTut");
			Assert.Null(TaskManager.Instance.currentTask);
			Assert.DoesNotContain("Quest Title", s.Look());
		}

		/// <summary>To the nearest job checkpoint on the map.</summary>
		static void WalkToCheckpoint(Session s)
		{
			Vector3 me = GameScene.Player.transform.position;
			// First throws when no checkpoint exists, so this is only called while a job has one
			// on the map.
			TaskCheckpoint next = UnityEngine.Object.FindObjectsOfType<TaskCheckpoint>().OrderBy(c => Vector3.Distance(c.transform.position, me)).First();
			WalkTo(s, next.transform.position);
		}

		[Fact]
		public void RandysErrandsSpawnCheckpointsThePlayerReachesAndFinishingThemEnablesTheOtherJobs()
		{
			Session s = Start(2);
			// Hit List is not offered until Randy's first errand is done.
			Assert.DoesNotContain(GameScene.HitList, TaskManager.Instance.GetAvailableTasks());
			StartJob(s, "RandyTut");
			Assert.Contains("Quest Entries: Meet up with Randy.", s.Look());
			WalkTo(s, GameScene.Randy.transform.position + Vector3.left * 2f);
			Assert.Contains("Quest Entries: Speak with Randy.", s.Look());
			s.Do("click Action");
			Assert.Contains("NPC Line: Yo, you found me!", s.Look());
			s.Wait(0.1f);
			Assert.Contains("Notification Title: \"Randy's Errands\" 33% Complete.", s.Look());
			// Reaching Randy completes step one, which enables tasks and puts Hit List among the
			// available ones.
			Assert.True(TaskManager.Instance.TasksEnabled);
			Assert.Contains(GameScene.HitList, TaskManager.Instance.GetAvailableTasks());
			s.Do("click Continue");

			// The banana lies 200 m away; then back to Randy, who has moved.
			s.Do("clock 2");
			StartJob(s, "RandyTut");
			Assert.Contains("Quest Entries: Pickup Randy's Banana!", s.Look());
			WalkToCheckpoint(s);
			Assert.Contains("Quest Entries: Take it back to Randy.", s.Look());
			WalkToCheckpoint(s);
			Assert.Equal(2, GameScene.Tutorial.TimesComplete);

			// Two snacks and back, against the clock; then the pay.
			s.Do("clock 2");
			StartJob(s, "RandyTut");
			// The regex accepts either snack, because which one comes first is not fixed.
			Assert.Matches("Quest Entries: Pickup Randy's (Soda|Chips) in 4m", s.Look());
			// Three checkpoints: the two snacks, then back to Randy.
			for (int i = 0; i < 3; i++) WalkToCheckpoint(s);
			Assert.Equal(3, GameScene.Tutorial.TimesComplete);
			// The finished errands pay 200 and lock the tutorial job.
			Assert.Equal(200, Singleton<WL>.Instance.Cash);
			Assert.False(GameScene.Tutorial.IsUnlocked);
			Assert.Empty(s.Errors);
		}

		/// <summary>
		/// Ids are sorted so the comparison does not depend on the order the notifications were
		/// scheduled in.
		/// </summary>
		static int[] Scheduled() => AndroidNotifications.Scheduled.Select(n => n.id).OrderBy(i => i).ToArray();

		[Fact]
		public void TheJobButtonColourFollowsAvailabilityAndPauseSchedulesNotificationsAsTheSettingAllows()
		{
			Session s = Start(2, jobTut: true);
			UnityEngine.UI.Button button = GameScene.JobNotifier.taskButton;
			// After 3.5 seconds the open job turns the button green and plays the "ice" sound.
			s.Wait(3.5f);
			Assert.Equal(Color.green, button.colors.normalColor);
			Assert.Contains("ice", MasterAudio.Played);
			StartJob(s, "HitList");
			// While the job runs, and after its step ends, the button stays white.
			Kill(s, GangName.BLOOD);
			Assert.Equal(Color.white, button.colors.normalColor);
			Kill(s, GangName.BLOOD);
			Assert.Equal(Color.white, button.colors.normalColor);
			// On pause, "available" (id 100 + index) and "expiring" (id index) as the setting allows.
			Setting notify = Singleton<GameSettings>.Instance.GetSetting(Setting.Type.Notifications);
			// Indexed by the setting value. At 3 both notifications are scheduled; at 2 only
			// "available" (101); at 1 only "expiring" (1); at 0 none.
			int[][] expected = { new[] { 1, 101 }, new[] { 101 }, new[] { 1 }, new int[0] };
			for (int value = 3; value >= 0; value--)
			{
				notify.Value = value;
				s.Do("pause");
				Assert.Equal(expected[value], Scheduled());
				s.Do("resume");
				// Resume clears whatever pause scheduled.
				Assert.Empty(Scheduled());
			}
			s.Do("pause");
			NotificationInstance available = AndroidNotifications.Scheduled.First(n => n.id == 101);
			Assert.Equal("\"Hit List\" is available!", available.title);
			// The "available" notification is due about 3 hours out, less the seconds already
			// played. The "expiring" one is due about 5 hours out, one hour before the six-hour
			// window closes.
			Assert.InRange(available.delay.TotalHours, 2.9, 3.0);
			NotificationInstance expiring = AndroidNotifications.Scheduled.First(n => n.id == 1);
			Assert.Equal("\"Hit List\" is about to expire!", expiring.title);
			Assert.InRange(expiring.delay.TotalHours, 4.9, 5.0);
			s.Do("resume");
			s.Do("click Back");

			// Open again three hours later; red in the last hour of its window.
			s.Do("clock 3");
			s.Wait(60f);
			Assert.Equal(Color.green, button.colors.normalColor);
			// 3 + 2.5 = 5.5 hours puts the job in its last hour, so the button turns red and the
			// warning sound plays. Each minute of play gives the button time to refresh.
			s.Do("clock 2.5");
			s.Wait(60f);
			Assert.Equal(Color.red, button.colors.normalColor);
			Assert.Contains("warning", MasterAudio.Played);
			Assert.Empty(s.Errors);
		}
	}
}
