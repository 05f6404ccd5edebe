/*
 * Loads an XML list of file entries into groups keyed by the integer value of their file type. It
 * then answers lookups by id or by bare file name within one type group. SCreate must run before
 * Instance returns anything other than null, and LoadXml must run before lookups can find entries.
 * The static bundleNamePrefix is read while loading, so it must be set beforehand to affect bundle
 * names. Group lookups return an entry only when exactly one entry matches, so duplicate ids or
 * names behave like misses.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// One record parsed from a Node element: numeric id, type, file name with extension, prefixed
/// bundle name and the Exist flag.
/// </summary>
public class FileMapItem 
	{
		public int fileId;
		public FileType fileType;
        public string fileName;
        public string bundleName;
        public bool isFileExist;

        public  FileMapItem()
        {
            // An id of -1 fails the fileId > 0 test in GetFileFullPath, so an item that was never
            // filled in yields an empty path.
            fileId = -1;
            fileName = string.Empty;
            bundleName = string.Empty;
            isFileExist = false;
        }


        /// <summary>
        /// Builds "folder/fileName" from the folder registered for the item's type in
        /// FileMappingUtil.FileTypePathDict. It returns empty when the type is SUM, when the id is
        /// 0 or negative, or when the type has no folder. Example: folder "UI" and fileName
        /// "bg.png" give "UI/bg.png".
        /// </summary>
        public string GetFileFullPath()
        {
            
            if (fileType!=FileType.SUM && fileId > 0)
            {
                string path = string.Empty;
                if (FileMappingUtil.FileTypePathDict.TryGetValue(fileType, out path))
                {
                    return path+"/"+fileName;
                }
               
            }
            return string.Empty;

        }

        public string GetFileNameExtension()
        {
            // Splits at the first dot, not the last, so "a.b.png" gives "b.png". A name with no
            // dot, or one that starts with a dot (index 0), gives an empty string.
            int index = fileName.IndexOf(".");
            if (index > 0)
            {
                return fileName.Substring(index + 1, fileName.Length - index-1);
            }
            return string.Empty;

        }

        /// <summary>
        /// Cuts at the first dot and trims surrounding white space, so " icon.png" gives "icon" and
        /// logs one leading space. The group lookup by name and FileMapping's name getters all
        /// compare against or return this form.
        /// </summary>
        public string GetFileNameWithNoExtension()
        {
            if (fileName.IndexOf(".") > 0)
            {
                return GetStringWithNoSpace(fileName.Substring(0, fileName.IndexOf(".")));
            }
            else
            {
                return GetStringWithNoSpace(fileName);
            }
        }

        /// <summary>
        /// TrimStart and TrimEnd remove every white-space character, not only spaces, and the
        /// difference in length is what gets logged. Example: "  a " logs 2 at start, then 1 at
        /// end, and returns "a".
        /// </summary>
        private string GetStringWithNoSpace(string raw)
        {
            string res = raw.TrimStart();

            if (res.Length != raw.Length)
            {
                Debug.LogError("Has " + (raw.Length - res.Length) + " Spaces at Start");
            }

            raw = res;
            res = raw.TrimEnd();

            if (res.Length != raw.Length)
            {
                Debug.LogError("Has " + (raw.Length - res.Length) + " Spaces at End");
            }

            return res;


        }

    }



/// <summary>
/// Holds all items of one file type in load order; both lookups are linear scans over mapList.
/// </summary>
public class FileMapItemGroup
{ 
        public FileType fileType;
        public List<FileMapItem> mapList;

        public FileMapItemGroup()
        {
            mapList = new List<FileMapItem>();
        }

        /// <summary>
        /// Scans the whole list and counts matches instead of stopping at the first one. The item
        /// is returned only when exactly one entry has this id, so two entries with id 7 give null,
        /// the same as no entry.
        /// </summary>
        public FileMapItem GetFileMapItem(int fileId)
        {
            FileMapItem res=null;
            int sameIdCounter = 0;
            for (int i = 0; i < mapList.Count; i++)
            {
               if (fileId == mapList[i].fileId)
                {
                    sameIdCounter++;
                    res = mapList[i];
                }
            }
            if (sameIdCounter == 1)
            {                
                return res;
            }
            else
            {
                return null;
            }

        }




        /// <summary>
        /// Uses the same exactly-one rule, compared case-sensitively against each item's trimmed
        /// name without extension. The caller must pass the bare name: "hero" matches "hero.png",
        /// but "hero.png" matches nothing.
        /// </summary>
        public FileMapItem GetFileMapItem(string fileName)
        {
            FileMapItem res = null;
            int sameIdCounter = 0;
            for (int i = 0; i < mapList.Count; i++)
            {
                if (fileName == mapList[i].GetFileNameWithNoExtension())
                {
                    sameIdCounter++;
                    res = mapList[i];
                }
            }
            if (sameIdCounter == 1)
            {
                return res;
            }
            else
            {
                return null;
            }

        }


}


public class FileMapping
{

        /// <summary>
        /// Set only by SCreate; each call replaces it with a new, empty mapping, and earlier loaded
        /// data goes with the old one.
        /// </summary>
        static FileMapping instance;
        /// <summary>
        /// Keyed by the int cast of FileType; the capacity of 20 is only a sizing hint.
        /// </summary>
        public Dictionary<int, FileMapItemGroup> mapGroupDict = new Dictionary<int, FileMapItemGroup>(20);

        /// <summary>
        /// Prepended to bundle names during LoadXml; items already loaded keep whatever prefix was
        /// set when they were read.
        /// </summary>
        static public string bundleNamePrefix = string.Empty;

        static FileMapping()
        {
            bundleNamePrefix = string.Empty;
            UseTinyFileMapping = false;
        }

        public static FileMapping Instance
        {
            get { return instance; }
        }

        public static void SCreate()
        {
            instance = new FileMapping();
        }
        static public bool UseTinyFileMapping { set; get; }


        /// <summary>
        /// Each /NodeList/Node becomes a FileMapItem appended to its type group, and a group is
        /// created the first time its type appears. Items accumulate across calls, so loading the
        /// same XML twice duplicates every entry, and every id lookup then returns null under the
        /// exactly-one rule.
        /// </summary>
        public void LoadXml(TextAsset fileMappingXml)
        {

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(fileMappingXml.text);
            XmlNodeList xmlNodeList = xml.SelectNodes("/NodeList/Node");
            if (xmlNodeList != null)
            {
                int count = xmlNodeList.Count;
                for (int i = 0; i < count; i++)
                {
                    XmlNode node = xmlNodeList[i];
                    FileMapItem fileMapItem = new FileMapItem();
                    // A non-integer FileId skips the node. A missing FileId attribute is not
                    // skipped: the indexer gives null and reading Value throws, which ends the
                    // load.
                    if (!int.TryParse(node.Attributes["FileId"].Value, out fileMapItem.fileId))
                    {
                        continue;
                    }

                    int fileType = -1;
                    if(!int.TryParse(node.Attributes["FileType"].Value, out fileType))
                    {
                        continue;
                    }
                    // Nodes whose FileType parses to -1 are dropped as well as unparsable ones.
                    if (fileType == -1)
                    {
                        continue;
                    }
                    // Exist must be present, while FileName and BundleName are read without a
                    // check.
                    if (node.Attributes["Exist"] == null)
                    {
                        continue;
                    }
                      

                    fileMapItem.fileType = (FileType)fileType;
                    fileMapItem.fileName = node.Attributes["FileName"].Value;
                    fileMapItem.bundleName = node.Attributes["BundleName"].Value;
                    fileMapItem.bundleName = bundleNamePrefix + fileMapItem.bundleName;

                    // Only "1" marks the file as existing; "0" or "2" give false, and non-numeric
                    // text makes int.Parse throw.
                    fileMapItem.isFileExist = int.Parse(node.Attributes["Exist"].Value) == 1;

                    if (!mapGroupDict.ContainsKey(fileType))
                    {
                        FileMapItemGroup newTypeGroup = new FileMapItemGroup();
                        newTypeGroup.fileType = (FileType)fileType;
                        mapGroupDict.Add(fileType, newTypeGroup);
                    }
                    mapGroupDict[(int)fileMapItem.fileType].mapList.Add(fileMapItem);



                }
            }
        }


        /// <summary>
        /// Logs an error and returns null when no node of this type was loaded; the lookups below
        /// turn that null into their own empty result.
        /// </summary>
        public  FileMapItemGroup GetMapListOfType(FileType fileType)
        {
            FileMapItemGroup mapGroup=null;
             if (mapGroupDict.TryGetValue((int)fileType,out mapGroup))
            {
                return mapGroup;
            }
             else
             {
                 Debug.LogError("No map list for fileType = "+fileType);
                 return null;
             }
           

        }

 


        public  FileMapItem GetFileMapItem(int fileId,FileType fileType)
        {

            FileMapItemGroup mapGroup = GetMapListOfType(fileType);
            if (mapGroup != null)
            {
                return mapGroup.GetFileMapItem(fileId);
            }
            return null;
            
        }

        /// <summary>
        /// Returns 0 when the type has no group or the name matches zero or several items, so 0
        /// cannot be told apart from an entry whose id is 0.
        /// </summary>
        public int GetMapFileId(string fileName, FileType fileType)
        {

            FileMapItem item = null;
            FileMapItemGroup mapGroup = GetMapListOfType(fileType);
            if (mapGroup != null)
            {
                item = mapGroup.GetFileMapItem(fileName);
            }

            return item != null ? item.fileId : 0;
        }

        /// <summary>
        /// For NoneBundled the name is returned whatever the Exist flag says; for other types it is
        /// returned only when Exist was 1, and otherwise empty.
        /// </summary>
        public  string GetMapFileName(int fileId,FileType fileType)
        {
           
            FileMapItem item =GetFileMapItem(fileId,fileType);
            if (item != null)
            {
                if (fileType == FileType.NoneBundled)
                {
                    return item.GetFileNameWithNoExtension();
                }
                else  if( item.isFileExist)
                {
                    return item.GetFileNameWithNoExtension();
                }
            }
            return string.Empty;

        }

        /// <summary>
        /// defaultName is used only when the lookup fails; a found item is used even when its Exist
        /// flag is false.
        /// </summary>
        public  string GetSpriteName(int id,FileType fileType,string defaultName)
        {
            FileMapItem item = GetFileMapItem(id, fileType);
            string spriteName = (item!=null ? item.GetFileNameWithNoExtension() : defaultName);
            return spriteName;
        }

    }
