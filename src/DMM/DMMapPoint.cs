/*
 * Removes itself from its parent shape when destroyed, including in edit mode.
 */
using UnityEngine;

namespace DMM
{
	[System.Serializable,ExecuteInEditMode]
	public class DMMapPoint : MonoBehaviour
	{
		[HideInInspector]
		public DMMapShape parentShape;

		public void OnDestroy()
		{
			parentShape.RemovePoint (this);
			parentShape = null;
		}
	}
}
