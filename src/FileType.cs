/*
 * Numbered file categories spaced apart, with SUM set to -1 below them.
 */
using UnityEngine;

public enum FileType
{

    Hall = 50,
    BullCatch = 100,
    BearCatch = 110,
    Pvz = 120,
    Dll = 500,
    Xml = 510,
    NoneBundled = 10000,

    SUM = -1
}
