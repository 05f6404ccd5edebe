/*
 * Platform targets numbered upward from zero in declaration order.
 */
using UnityEngine;

public enum PlatformType
{
    WebPlayer = 0,
    StandaloneWindows,
    iPhone,
    Android,
    StandaloneWindows64,
}
