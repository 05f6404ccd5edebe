using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The configs read at start: which type folders a new file may come from at login, and the
/// operator channel.
/// </summary>
public class GameConfig
{
    List<string> loginUpdateFileTypeList = new List<string>();

    public void LoadLoginUpdateConfig(TextAsset loginUpdateConfig)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(loginUpdateConfig.text);
        foreach (XmlNode fileTypeNode in doc.SelectNodes("config/FileType"))
        {
            loginUpdateFileTypeList.Add(fileTypeNode.Attributes["name"].Value);
        }
    }

    public bool CanFileTypeUpdateAtLogin(string strFileType)
    {
        return loginUpdateFileTypeList.Contains(strFileType);
    }

    /// <summary>
    /// Reads config/Operator, the node SecondSplash reads, into BundleStaticDefines.
    /// </summary>
    public void LoadOperatorChannelConfig(TextAsset operatorChannelConfig)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(operatorChannelConfig.text);
        XmlNode operatorNode = doc.SelectSingleNode("config/Operator");
        BundleStaticDefines.operatorChannelID = int.Parse(operatorNode.Attributes["channelid"].Value);
        BundleStaticDefines.operatorChannelFlag = operatorNode.Attributes["channelflag"].Value;
        BundleStaticDefines.operatorContentFlag = operatorNode.Attributes["contentflag"].Value;
    }
}
