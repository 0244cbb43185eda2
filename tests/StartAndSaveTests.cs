// Issue jobs: the start (title to game scene), save and restore, cloud sync.
using System.IO;
using dalreno;
using GameHost;
using Trollpants.CloudOnce;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
	public class StartAndSaveTests
	{
		[Fact]
		public void PlayShowsSyncThenLoadsTheGameScene()
		{
			Session s = new Session();
			Assert.Contains("buttons: Play", s.Look());
			s.Do("click Play");
			Assert.Contains("SYNCING PROGRESS", s.Look());
			Assert.DoesNotContain("Play", s.Look().Split("buttons:")[1]);
			bool sawPercent = false;
			for (int i = 0; i < 200 && SceneManager.GetActiveScene().buildIndex == 0; i++)
			{
				s.Wait(0.02f);
				sawPercent |= s.Look().Contains("% COMPLETE!");
			}
			Assert.True(sawPercent);
			Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		}

		[Fact]
		public void SavedValuesComeBackAfterARestart()
		{
			Session s = new Session().Play();
			Singleton<ASS>.Instance.SetInt("cash", 1234);
			// The game scene's WL owns "wl" and saves it with the others.
			Singleton<WL>.Instance.Level = 3;
			bool autoSaved = false;
			Singleton<SaveManager>.Instance.onSave += () => autoSaved = true;
			Singleton<SaveManager>.Instance.Save();
			Assert.True(autoSaved);

			s = s.Restart();
			Assert.Equal(1234, Singleton<ASS>.Instance.GetInt("cash", 0));
			Assert.Equal(3, Singleton<ASS>.Instance.GetLevel());
		}

		[Fact]
		public void TheAutoSaveKeepsPlayWhenTheAppIsKilled()
		{
			Session s = new Session().Play();
			s.Wait(16f);
			// Killed with no pause or quit: only what the autosave stored comes back.
			s = s.Restart().Play();
			Assert.InRange(Singleton<TM>.Instance.TimeWorld, 15f, 16.5f);
		}

		[Fact]
		public void LeavingTheAppWithTheMenuOpenSavesWhatWasSpentThere()
		{
			Session s = new Session();
			Singleton<ASS>.Instance.SetIntArray("wl", new[] { 1, 1000, 0, 0 });
			s.Play();
			s.Do("stick 0 1");
			s.Wait(1f);
			s.Do("stick 0 0");
			s.Do("click Action");
			s.Do("click Buy");
			// The app leaves from the car page and is never resumed.
			s.Do("pause");
			s = s.Restart().Play();
			Assert.Equal(1, GameScene.ShopCar.owned);
			Assert.Equal(0, Singleton<WL>.Instance.Cash);
		}

		[Fact]
		public void CloudCopyWinsOnlyWithMorePlayTime()
		{
			Session s = new Session().Play();
			Singleton<ASS>.Instance.SetFloat("timePlayed", 100f);
			Singleton<ASS>.Instance.SetInt("cash", 500);
			// Straight to the cloud: a full save would store TM's own play time.
			Singleton<Play>.Instance.SaveGame();
			Assert.NotEqual("0", CloudVariables.GameData);

			// The local save is lost; the cloud copy has more play time than the default.
			Singleton<ASS>.Instance.DeleteData();
			s = s.Restart();
			Assert.Equal(0, Singleton<ASS>.Instance.GetInt("cash", 0));
			s.Play();
			Assert.Equal(500, Singleton<ASS>.Instance.GetInt("cash", 0));

			// A local save with more play time than the cloud copy stays.
			Singleton<ASS>.Instance.SetFloat("timePlayed", 900f);
			Singleton<ASS>.Instance.SetInt("cash", 7);
			s = s.Restart().Play();
			Assert.Equal(7, Singleton<ASS>.Instance.GetInt("cash", 0));
		}
	}
}
