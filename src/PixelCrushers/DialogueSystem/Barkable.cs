using UnityEngine;
using UnityEngine.UI;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem
{
	/// <summary>
	/// This script attaches to a GameObject and makes it show barks.
	/// The BarkUI is spawned from the "UIPool" pool the first time a bark is shown.
	/// </summary>
	[AddComponentMenu("Dialogue System/UI/Unity UI/Bark/Barkable")]
	public class Barkable : MonoBehaviour, IBarkUI
	{
		/// <summary>
		/// Fetched in Start, so Start must have run before the first Bark.
		/// </summary>
		public PathologicalGames.SpawnPool pool;
		public BarkUI barkUI;

		public bool IsPlaying
		{
			// False until a first bark has spawned a BarkUI.
			get { return (barkUI != null) && barkUI.IsPlaying; }
		}		
		
		public void Start ()
		{
			pool = PathologicalGames.PoolManager.Pools ["UIPool"];
		}

		public void Bark (Subtitle subtitle)
		{
			// The BarkUI is spawned on the first bark only and reused for all later ones.
			if (barkUI == null)
			{
				var instance = pool.Spawn ("BarkUI");
				barkUI = instance.GetComponent<BarkUI> ();
			}
			barkUI.ShowBark (subtitle, this);
		}
	}
}
