/*
 * Holds asset paths, file names and resource server settings as public static fields. None is
 * readonly or const, so any code can read or overwrite them. Paths are relative to the Unity
 * project root under Assets.
 */
using UnityEngine;

public class BundleStaticDefines
{
    static public string clientConfigDir = "Assets/BundleConfigs/";
    static public string fileMappingXmlPathName = "Assets/BundleConfigs/FileMapping.xml";
    static public string tiynFileMappingXmlPathName = "Assets/BundleConfigs/TinyFileMapping.xml";
    static public string fileMappingScriptPath = "Assets/Script/FileMappingStatic.cs";
    static public string buildVersionFileName = "Assets/Scripts/Log/BuildVersion.cs";
    static public string fileMappingPrefabPathName = "Assets/BundleConfigs/FileMappingConfig.prefab";
    static public int fileMappingFileId = 80001;
    /// <summary>
    /// Bare file name only, matching the last part of the full path above.
    /// </summary>
    static public string fileMappingFileName = "FileMapping.xml";
    static public string fileVersionPrintXmlName = "FileVersionPrint.xml";
    static public string normalXmlBundleName = "80000.unity3d";

    static public string resServerIP = "res2.game.example";
    static public int resServerPort = 8101;

    
    //添加渠道标识符
    static public int operatorChannelID = -1;
    /// <summary>
    /// Both flags start empty, like the -1 ID above, until some code assigns them.
    /// </summary>
    static public string operatorChannelFlag = string.Empty;
    static public string operatorContentFlag = string.Empty;
}
