// Issue 4 jobs: the game scene starts and runs, and the stick walks the player.
using GameHost;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class GameSceneTests
	{
		[Fact]
		public void GameSceneRunsAMinuteWithoutErrorsAndAgainAfterARestart()
		{
			Session s = new Session().Play();
			s.Wait(60f);
			Assert.Empty(s.Errors);
			Assert.Equal("Unarmed(Clone)", GameScene.PlayerNPC.weapon.name);

			GameScene.PlayerNPC.Health = 60f;
			GameScene.Player.transform.position = new Vector3(3f, 0f, 5f);
			GameScene.PlayerNPC.SavePosition();
			// SavePosition stores the moved position before Save writes all values, so the
			// restarted session has both the health and the place to read back.
			dalreno.Singleton<SaveManager>.Instance.Save();
			// Restart starts the game again on the same data folder with the game's statics put
			// back, and Play ticks until the game scene is active.
			s = s.Restart().Play();
			s.Wait(10f);
			Assert.Empty(s.Errors);
			Assert.Equal(60f, GameScene.PlayerNPC.Health);
			Assert.Equal(new Vector3(3f, 0f, 5f), GameScene.Player.transform.position);
		}

		[Fact]
		public void TheStickWalksThePlayerAndLettingGoStopsHim()
		{
			Session s = new Session().Play();
			Vector3 start = GameScene.Player.transform.position;
			s.Do("stick 0 1");
			s.Wait(2f);
			Vector3 walked = GameScene.Player.transform.position;
			// Up on the stick walks away from the camera, at 4 m/s.
			Assert.InRange(walked.z - start.z, 6f, 9f);
			s.Do("stick 0 0");
			// This short wait lets him come to rest before the stopped position is taken.
			s.Wait(0.1f);
			Vector3 stopped = GameScene.Player.transform.position;
			s.Wait(1f);
			Assert.True(Vector3.Distance(stopped, GameScene.Player.transform.position) < 0.01f);
		}
	}
}
