// Starts the game as the Unity player would: the engine stand-in gets its data folder and the
// scene builders (build index 0: the title scene; 1: the game scene), then scene 0 loads.
using UnityEngine;

namespace GameHost
{
	public static class Game
	{
		public static void Start(string dataPath)
		{
			Engine.Reset(dataPath);
			Engine.RegisterScene(0, "Title", TitleScene.Build);
			Engine.RegisterScene(1, "Game", GameScene.Build);
			Engine.LoadScene(0);
		}
	}
}
