// Stand-in for the CameraFilterPack camera effects src turns on and off (and the Intensity it sets).
// Nothing is drawn: they hold the values set on them.
using UnityEngine;

public class CameraFilterPack_Glow_Glow_Color : MonoBehaviour { public float Intensity; }
public class CameraFilterPack_Blur_Radial_Fast : MonoBehaviour { public float Intensity; }
public class CameraFilterPack_Blur_Movie : MonoBehaviour { }
public class CameraFilterPack_Distortion_Dream2 : MonoBehaviour { }
public class CameraFilterPack_FX_Drunk : MonoBehaviour { }
public class CameraFilterPack_FX_Funk : MonoBehaviour { }
public class CameraFilterPack_FX_Psycho : MonoBehaviour { }
