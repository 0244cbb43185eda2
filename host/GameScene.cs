// Build index 1, the game scene, as its scene file holds it.
using UnityEngine;

namespace GameHost
{
	public static partial class GameScene
	{
		public static void Build()
		{
		}
	}
}
