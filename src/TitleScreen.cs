using UnityEngine;
using System;

/// <summary>
/// One title screen picture set: LoadManager picks one at random for the background and the cast.
/// </summary>
[Serializable]
public class TitleScreen
{
	public Sprite bgr;
	public Sprite cast;
}
