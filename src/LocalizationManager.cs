using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The localized texts of the current language, read from its localization bundle.
/// </summary>
public class LocalizationManager
{
    static LocalizationManager instance;
    static public LanguageType curLanguage = LanguageType.E_LanguageType_CN;

    public Dictionary<LocId, string> locTextDict = new Dictionary<LocId, string>();

    public static LocalizationManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Instance stays null until this has been called.
    /// </summary>
    public static void SCreate()
    {
        instance = new LocalizationManager();
    }

    /// <summary>
    /// Every TextAsset of the bundle holds Localization/Loc nodes with an id (a LocId) and a text.
    /// </summary>
    public void LoadAllLocalizationInfo(AssetBundle bundle)
    {
        foreach (TextAsset locFile in bundle.LoadAll(typeof(TextAsset)))
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(locFile.text);
            foreach (XmlNode locNode in doc.SelectNodes("Localization/Loc"))
            {
                LocId locId = (LocId)Enum.Parse(typeof(LocId), locNode.Attributes["id"].Value);
                locTextDict[locId] = locNode.Attributes["text"].Value;
            }
        }
    }
}
