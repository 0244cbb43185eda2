// Starts the game as the Unity player would: the engine stand-in gets its data folder and the
// scene builders (build index 0: the title scene; 1: the game scene) and the project's script
// execution order, then scene 0 loads.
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
			// The intro helper starts first, so what it switches off for the intro starts when it
			// comes back on; the joystick's release is set before a dead player's start hides the HUD.
			Engine.ExecutionOrder(typeof(IntroHelper), -2);
			Engine.ExecutionOrder(typeof(OnDisableMoveEnd), -1);
			Engine.LoadScene(0);
		}
	}
}
