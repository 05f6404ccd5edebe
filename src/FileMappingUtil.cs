/*
 * Static lookup tables keyed by FileType: one gives the project folder holding each type's assets,
 * and the other gives a display label. Both tables list the same seven types.
 */
using System.Collections.Generic;

public class FileMappingUtil
{
	/// <summary>
	/// A type missing from the table makes the indexer throw.
	/// </summary>
	public static Dictionary<FileType, string> FileTypePathDict = new Dictionary<FileType, string>() 
    {
        {FileType.Hall, "Assets/ArtHall/Scene/Prefab"},
        {FileType.BullCatch, "Assets/ArtGame1/Scene/Prefab"},
        {FileType.BearCatch,"Assets/ArtGame2/Scene/Prefab"},
        {FileType.Pvz,"Assets/ArtGame3/Scene/Prefab"},
        {FileType.Dll, "Assets/DllBytes"},
        {FileType.Xml, "Assets/BundleConfigs"},
        {FileType.NoneBundled, "Assets/ArtUI/Altas"}
    };
    
    /// <summary>
    /// Dll and Xml share the same label.
    /// </summary>
    public static Dictionary<FileType, string> FileTypeDescriptDict = new Dictionary<FileType, string>() 
    {
        {FileType.Hall, "大厅"},
        {FileType.BullCatch, "套牛"},
        {FileType.BearCatch,"抓熊乐"},
        {FileType.Pvz,"植物大战僵尸"},
        {FileType.Dll, "配置"},
        {FileType.Xml, "配置"},
        {FileType.NoneBundled, "图标"}
    };

}
