/*
 * Groups loading priorities by integer value, with many names sharing one number.
 */
using UnityEngine;

public enum LoadingPriority
{
    LoadingPriority_highestShare = -10,
    LoadingPriority_urgencyShare = -8,
    LoadingPriority_normalShare = -5,
    LoadingPriority_aboveNormal = -1,
    /// <summary>
    /// These four names all equal 0, so converting such a value back with ToString may return any
    /// one of them.
    /// </summary>
    LoadingPriority_high = 0,
    LoadingPriority_map = 0,
    LoadingPriority_actor = 0,
    LoadingPriority_unit = 0,
    LoadingPriority_normal = 1,
    LoadingPriority_portal = 1,
    LoadingPriority_cavePoint = 1,
    LoadingPriority_enrgyMet = 1,
    LoadingPriority_poc = 1,
    LoadingPriority_statue = 1,
    LoadingPriority_low = 2,

    /// <summary>
    /// Both background priorities share values with the normal and low entries above.
    /// </summary>
    LoadingPriority_backgroud_high = 1,
    LoadingPriority_backgroud_normal = 2,
}
