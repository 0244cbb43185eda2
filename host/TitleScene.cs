// Build index 0, the title scene, as its scene file holds it: the title screen (LoadManager with
// its pictures, the Play button and the loading screen) and the managers that live on through
// the game (Play, ASS, SaveManager).
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
	public static class TitleScene
	{
		public static void Build()
		{
			GameObject canvas = Kit.UI("Canvas", null);
			Image bgr = Kit.Image("Background", canvas);
			Image cast = Kit.Image("Cast", canvas);
			GameObject loading = Kit.UI("LoadingScreen", canvas);
			Text loadingText = Kit.Text("LoadingText", loading);
			loading.SetActive(false);

			LoadManager lm = Kit.Add<LoadManager>("LoadManager");
			lm.bgrImage = bgr;
			lm.castImage = cast;
			lm.loadingScreen = loading;
			lm.loadingText = loadingText;
			lm.playButton = Kit.Button("Play", canvas, "PLAY", lm.StartGame).gameObject;
			lm.screens = new[] { new TitleScreen { bgr = Kit.Sprite("Background"), cast = Kit.Sprite("Cast") } };

			Kit.Add<Play>("Play Manager");
			Kit.Add<ASS>("ASS");
			Kit.Add<SaveManager>("SaveManager");
		}
	}
}
