/*
 * Two enums: camera adjustment targets and mouse input sources.
 */
using UnityEngine;

public enum TargetEnum {
    Height,
    Distance,
    PanX,
    PanY,
    Pivot
}

public enum MouseCodeEnum {
    None,
    ScrollWheel,
    X,
    Y
}
