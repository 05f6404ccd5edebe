/*
 * Compares a local file-version XML, listing path, md5 and size per file, with the same file
 * fetched from a resource HTTP server. It deletes local files the server no longer lists,
 * downloads new or changed files one at a time, then notifies entryLoaderManager. Control runs
 * OnInit → LocalMd5File → DownloadServerVersionMd5File → BeginGameUpdate →
 * DifferentiateLocalWithRemote → ExecuteDelete and Downloading → BuildFileAndStartGame. The local
 * record is updated after each saved file and written back at the end or on an abnormal quit, so
 * after a restart only files not yet saved are fetched again. Progress getters read the shared
 * counters and the current request.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// 跟新资源
/// </summary>
public class UpdateGameVersion : MonoBehaviour
{
    /// <summary>
    /// Becomes true in BuildFileAndStartGame; while false, OnApplicationQuit saves the local record
    /// before the process ends.
    /// </summary>
    bool isNormalQuit = false;
    [NonSerialized]
    public string exeNameWithNoExt = "GALauncher";
    public string internalDataFile = "data.dat";
    public string internalDataFileDesKey = "CHANGEME";
    public Action onfinishdownloaddata;

    public EntryLoaderManager entryLoaderManager;

    /// <summary>
    /// The record read from persistent storage; it is edited as files are deleted and downloaded,
    /// then written back.
    /// </summary>
    VersionFileInfo localVersionFileInfo = new VersionFileInfo();
    /// <summary>
    /// Filled from the server's XML; Downloading reads each file's md5 and size from it.
    /// </summary>
    VersionFileInfo remoteVersionFileInfo = new VersionFileInfo();


    List<string> toUpdateFileList = new List<string>(50);
    List<string> toDeleteFileList = new List<string>(50);

    string contentOfServerFileVersionPrint = string.Empty;
    string resHttpServerUrl = string.Empty;

    string localInstallPrintContent = string.Empty;

    /// <summary>
    /// The request in flight, shared by the coroutines and the progress getters; Downloading sets
    /// it to null when it finishes.
    /// </summary>
    WWW www;
    string url;

    // 已经完成的下载个数
    int downloadCounter;
    // 总下载字节数
    int totalDownloadBytes;
    /// <summary>
    /// Sums the sizes reported by finished requests, while totalDownloadBytes sums the sizes listed
    /// in the server XML.
    /// </summary>
    int alreadyDownloadBytes;
    // 网络资源总个数
    int totalDownloadNum = -1;

    int curDownloadSize;

    bool isBeginUpdateDownload = false;

    /// <summary>
    /// Multiplying by this converts bytes to megabytes (1 / 1048576).
    /// </summary>
    float oneOfMega = 1.0f/1048576.0f;


    /// <summary>
    /// Every server URL starts with this base, so OnInit must run before any download.
    /// </summary>
    public void OnInit()
    {
        resHttpServerUrl = string.Format("http://{0}:{1:D}/", BundleStaticDefines.resServerIP, BundleStaticDefines.resServerPort);
        LocalMd5File();
    }

    void LocalMd5File()
    {
        // Cleared first because ReadVersionMd5FileToDict uses Add, which would throw on paths left
        // from an earlier run.
        localVersionFileInfo.fileMd5Dict.Clear();
        CommonUtil.usePersistentDataPath = true;
        CommonUtil.loadDataPath = CommonUtil.persistentDataPath;
        string localMd5FileFullPath = CommonUtil.ConstructLocalPersistentFileFullPath(BundleStaticDefines.fileVersionPrintXmlName);

        // On Android, a missing record makes the code extract the package's Resource folder into
        // persistent storage and then look for the record again.
        if (!File.Exists(localMd5FileFullPath))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                ZipFile.UnZipFile(Application.dataPath, CommonUtil.persistentDataPath + CommonUtil.resSubPath, "assets/bin/Data/Resource/");
            }
        }

        // If the record is still missing, the local dictionary stays empty, so every server file
        // counts as new.
        if (File.Exists(localMd5FileFullPath))
        {
            XmlDocument localVersionFile = new XmlDocument();

            StreamReader streamReader = new StreamReader(localMd5FileFullPath);
            try
            {
                localVersionFile.LoadXml(streamReader.ReadToEnd());
                ReadVersionMd5FileToDict(localVersionFile, localVersionFileInfo);
            }
            finally
            {
                streamReader.Close();
            }
            streamReader = null;
            localVersionFile = null;
        }

        // The server check starts whether or not a local record was found.
        StartCoroutine(DownloadServerVersionMd5File());
    }

    /// <summary>
    /// Fetches the given path, keeps its text in localInstallPrintContent, extracts the Resource
    /// folder from CommonUtil.dataPath, and then starts the server check. On an error it only logs,
    /// and the server check does not start.
    /// </summary>
    IEnumerator DownloadVersionMd5FileInApk(string path)
    {
        bool isDownloadException = false;
        url = path;
        try
        {
            GuiTextDebug.Log("DownloadVersionMd5FileInApk:" + url, true);
            www = new WWW(url);
        }
        catch (Exception e)
        {
            GuiTextDebug.LogError("==>[Download Exception] " + e.ToString() + "," + url, true);
            isDownloadException = true;
        }

        if (!isDownloadException)
            yield return www;

        if (www.error != null || isDownloadException == true)
        {
            GuiTextDebug.LogError("==>[Download Error] " + www.error + url, true);
        }
        else
        {
            GuiTextDebug.Log("==>[Download Success] DownloadVersionMd5FileInApk", true);
            //本地安装目录的打印
            localInstallPrintContent = www.text;

            ZipFile.UnZipFile(CommonUtil.dataPath, CommonUtil.persistentDataPath, "assets/bin/Data/Resource/");
            StartCoroutine(DownloadServerVersionMd5File());
        }
    }

    /// <summary>
    /// Expects a FileVersionPrint root with a version attribute and File children carrying path and
    /// md5; size is optional and becomes 0. A path that appears twice makes Add throw.
    /// </summary>
    void ReadVersionMd5FileToDict(XmlDocument xd, VersionFileInfo versionFileInfo)
    {
        XmlNode rootNode = xd.SelectSingleNode("FileVersionPrint");

        versionFileInfo.versionNum = rootNode.Attributes["version"].Value;

        XmlNodeList childNodeList = rootNode.SelectNodes("File");
        for (int i = 0; i < childNodeList.Count; i++)
        {
            versionFileInfo.fileMd5Dict.Add(childNodeList[i].Attributes["path"].Value,
                new DetailFileInfo(childNodeList[i].Attributes["md5"].Value,
                    childNodeList[i].Attributes["size"] == null ? string.Empty : childNodeList[i].Attributes["size"].Value));
        }
    }

    /// <summary>
    /// On an error it only logs, so no comparison runs and BuildFileAndStartGame is never reached.
    /// </summary>
    IEnumerator DownloadServerVersionMd5File()
    {
        bool isDownloadException = false;
        url = resHttpServerUrl + CommonUtil.resSubPath + "/" + BundleStaticDefines.fileVersionPrintXmlName;
        try
        {
            GuiTextDebug.Log("DownloadServerVersionMd5File:" + url, true);
            www = new WWW(url);
        }
        catch (Exception e)
        {
            GuiTextDebug.LogError("==>[Download Exception] " + e.ToString() + "," + url, true);
            isDownloadException = true;
        }

        if (!isDownloadException)
            yield return www;

        if (www.error != null || isDownloadException == true)
        {
            GuiTextDebug.LogError("==>[Download Error] " + www.error + url, true);
        }
        else
        {
            GuiTextDebug.Log("==>[Download Success] DownloadServerVersionMd5File", true);
            //下载完成的话.
            contentOfServerFileVersionPrint = www.text;

            CommonUtil.usePersistentDataPath = true;
            CommonUtil.loadDataPath = CommonUtil.persistentDataPath;

            BeginGameUpdate(contentOfServerFileVersionPrint);
        }
    }

    void BeginGameUpdate(string remoteVersionFileContent)
    {
        XmlDocument remoteVersionFile = new XmlDocument();
        // With no resolver, the parser does not fetch external resources referenced by the
        // server's XML.
        remoteVersionFile.XmlResolver = null;
        remoteVersionFile.LoadXml(remoteVersionFileContent);
        ReadVersionMd5FileToDict(remoteVersionFile, remoteVersionFileInfo);

        //开始对比版本
        DifferentiateLocalWithRemote(localVersionFileInfo.fileMd5Dict, remoteVersionFileInfo.fileMd5Dict);
    }

    /// <summary>
    /// Local paths absent on the server go to toDeleteFileList. Server paths that are new or whose
    /// md5 differs go to toUpdateFileList, and their listed sizes are added to totalDownloadBytes,
    /// a field that is not reset here.
    /// </summary>
    void DifferentiateLocalWithRemote(Dictionary<string, DetailFileInfo> localDict, Dictionary<string, DetailFileInfo> remoteDict)
    {
        toUpdateFileList.Clear();
        toDeleteFileList.Clear();

        //local有  而server没有
        Dictionary<string, DetailFileInfo>.Enumerator localFileEnumerator = localDict.GetEnumerator();

        while (localFileEnumerator.MoveNext())
        {
            if (!remoteDict.ContainsKey(localFileEnumerator.Current.Key))
                toDeleteFileList.Add(localFileEnumerator.Current.Key);
        }

        //server有 而client没有或者MD5发生了变化
        Dictionary<string, DetailFileInfo>.Enumerator remoteFileEnumerator = remoteDict.GetEnumerator();

        while (remoteFileEnumerator.MoveNext())
        {
            string key = remoteFileEnumerator.Current.Key;
            // Keys that are empty, rooted or contain a ".." segment are skipped, so no local path
            // is built from them.
            if (!IsContainedRelativePath(key))
            {
                GuiTextDebug.LogError("==>[Invalid Path] " + key, true);
                continue;
            }

            if (!localDict.ContainsKey(key))
            {
                // New files are filtered by folder, meaning the text before the last backslash:
                // "ui\\main.bundle" asks about "ui". Keys without a backslash give an empty folder
                // and are always kept. Files already present locally skip this check.
                int separatorIndex = key.LastIndexOf("\\");
                string dir = separatorIndex >= 0 ? key.Substring(0, separatorIndex) : string.Empty;
				if (entryLoaderManager != null && !string.IsNullOrEmpty(dir) && !entryLoaderManager.CanFileTypeUpdateAtLogin(dir))
				{
					continue;
				}
            }

            bool needUpdate = false;
            if (localDict.ContainsKey(key))
            {
                // Any difference in md5 text triggers a download; sizes are not compared.
                if (remoteFileEnumerator.Current.Value.md5String.CompareTo(localDict[key].md5String) != 0)
				{
                    needUpdate = true;
                }
            }
            else
            {
                needUpdate = true;
            }

            if (needUpdate)
            {
                toUpdateFileList.Add(key);
                totalDownloadBytes += remoteFileEnumerator.Current.Value.fileSize;
            }
        }

        GuiTextDebug.Log("更新文件数 " + toUpdateFileList.Count.ToString(), true);
        GuiTextDebug.Log("删除文件数 " + toDeleteFileList.Count.ToString(), true);

        // 初始化网络资源总个数
        totalDownloadNum = toUpdateFileList.Count;

        //需要删除local中的哪些文件
        if (toDeleteFileList.Count > 0)
            ExecuteDelete();

        //需要更新local中的哪些文件
        if (toUpdateFileList.Count > 0)
        {
            ExecuteUpdate();
        }
        else
        {
            // When nothing needs downloading, Downloading is skipped, so the local record file is
            // not rewritten and its version number stays as it was.
            BuildFileAndStartGame();
        }
    }

    /// <summary>
    /// Each entry is removed from the record before the path check, so a rejected path leaves the
    /// record but no file is touched. The first exception stops the remaining deletions and is only
    /// logged.
    /// </summary>
    void ExecuteDelete()
    {
        try
        {
            for (int i = 0; i < toDeleteFileList.Count; i++)
            {
                localVersionFileInfo.fileMd5Dict.Remove(toDeleteFileList[i]);
                if (!IsContainedRelativePath(toDeleteFileList[i]))
                {
                    continue;
                }
                string deleteFileFullPath = CommonUtil.ConstructLocalPersistentFileFullPath(toDeleteFileList[i].Replace('\\','/'));
                if (File.Exists(deleteFileFullPath))
                {
                    File.Delete(deleteFileFullPath);
                }
            }
        }
        catch (Exception e)
        {
            GuiTextDebug.LogError(e.ToString(), true);
        }
    }

    void ExecuteUpdate()
    {
        StartCoroutine(Downloading());
    }

    /// <summary>
    /// Rejects null or empty text, rooted paths such as "/a" or "C:\\a", and any segment exactly
    /// equal to "..", as in "a/../b"; a name like "a..b" passes.
    /// </summary>
    private static bool IsContainedRelativePath(string relativePath)
    {
        if (string.IsNullOrEmpty(relativePath) || Path.IsPathRooted(relativePath))
            return false;

        string[] parts = relativePath.Split('\\', '/');
        foreach (string part in parts)
        {
            if (part == "..")
                return false;
        }
        return true;
    }

    // 当前单文件的下载进度
    public float GetCurDownloadProgress()
    {
        if (totalDownloadNum == -1)
        {
            return 0.0f;
        }
        else if (totalDownloadNum == 0)
        {
            return 1.0f;
        }
        else
        {
            if (www != null)
            {
                return www.progress;
            }
        }
        return 0.0f;
    }

    // 总下载进度
    public float GetTotalDownloadProgress()
    {
        if (totalDownloadNum == -1)
        {
            return 0.0f;
        }
        else if (totalDownloadNum == 0 || www == null)
        {
            return 1.0f;
        }
        else
        {
            return (alreadyDownloadBytes + curDownloadSize * www.progress) / totalDownloadBytes;
        }
    }

    /// <summary>
    /// Empty until downloading begins or when the total is 0. During a download it shows, for
    /// example, "(1.2M/4.5M)". After www is cleared it shows total/total only if downloadCounter
    /// reached totalDownloadNum.
    /// </summary>
    public string GetTotalDownloadBytesInfo()
    {
        string info = string.Empty;

        if (isBeginUpdateDownload && totalDownloadBytes != 0)
        {
            if (null != www)
            {
                info = string.Format("({0:F1}M/{1:F1}M)", ((alreadyDownloadBytes + curDownloadSize*www.progress) * oneOfMega), (totalDownloadBytes * oneOfMega));
            }
            else
            {
                if (totalDownloadNum == downloadCounter)
                {
                    info = string.Format("({0:F1}M/{0:F1}M)", totalDownloadBytes * oneOfMega);
                }
            }
        }

        return info;
    }

    /// <summary>
    /// Takes files from the end of the list, one request at a time, and removes each after its
    /// request ends, whether it succeeded or failed. The first error stops the loop and skips
    /// BuildFileAndStartGame, but the record is still written.
    /// </summary>
    IEnumerator Downloading()
    {
        isBeginUpdateDownload = true;

        bool isDownloadException = false;
        while (isDownloadException == false && toUpdateFileList.Count > 0)
        {
            int index = 0;
            string fileName = string.Empty;
            try
            {
                index = toUpdateFileList.Count - 1;
                fileName = toUpdateFileList[index];
                curDownloadSize = remoteVersionFileInfo.fileMd5Dict[fileName].fileSize;
                url = resHttpServerUrl + CommonUtil.resSubPath + "/" + fileName;
                url = url.Replace('\\','/');
                // Backslashes become slashes and spaces become %20 so relative paths form a valid
                // URL.
                url = url.Replace(" ", "%20");
                isDownloadException = false;
                www = new WWW(url);
            }
            catch (Exception e)
            {
                GuiTextDebug.LogError("==>[Download Exception] " + e.ToString() + "," + url, true);
                isDownloadException = true;
                yield break;
            }

			yield return www;

            toUpdateFileList.RemoveAt(index);

            if (www.error != null || isDownloadException == true)
            {
                GuiTextDebug.LogError("==>[Download Error] " + www.error + url, true);
                isDownloadException = true;
                yield break;
            }
            else
            {
                // 增加下载成功的计数
                downloadCounter++;
                // 已经下载了的字节数加上这次下载的字节数
                alreadyDownloadBytes += www.size;

                string localFileFullPath = CommonUtil.ConstructLocalPersistentFileFullPath(fileName.Replace('\\','/'));
                // Parent folders are created on demand for paths such as "a/b/c.bundle".
                string closestDir = Path.GetDirectoryName(localFileFullPath);
                GuiTextDebug.Log("==>localFileFullPath:" + localFileFullPath, true);
                GuiTextDebug.Log("==>closestDir:" + closestDir, true);
                if (!Directory.Exists(closestDir))
                    Directory.CreateDirectory(closestDir);

                try
                {
                    // FileMode.Create overwrites any existing file at this path.
                    FileStream fs = new FileStream(localFileFullPath, FileMode.Create, FileAccess.Write);
                    BinaryWriter bw = new BinaryWriter(fs);
                    try
                    {
                        bw.Write(www.bytes);
                    }
                    finally
                    {
                        bw.Close();
                    }
                    bw = null;
                    fs = null;

                    //下载后立即更新localVersionFileInfo字典中的记录
                    if (localVersionFileInfo.fileMd5Dict.ContainsKey(fileName))
                    {
                        DetailFileInfo detailFileInfo = localVersionFileInfo.fileMd5Dict[fileName];
                        detailFileInfo.md5String = remoteVersionFileInfo.fileMd5Dict[fileName].md5String;
                        detailFileInfo.fileSize = remoteVersionFileInfo.fileMd5Dict[fileName].fileSize;
                        localVersionFileInfo.fileMd5Dict[fileName] = detailFileInfo;
                    }
                    else
                    {
                        localVersionFileInfo.fileMd5Dict.Add(fileName, new DetailFileInfo(remoteVersionFileInfo.fileMd5Dict[fileName].md5String, remoteVersionFileInfo.fileMd5Dict[fileName].fileSize));
                    }
                }
                catch (Exception e)
                {
                    GuiTextDebug.Log("写入文件失败，" + e.ToString(), true);
                    isDownloadException = true;
                    yield break;
                }
            }
        }

        // Clearing www makes the total progress getter return 1.
        www = null;
        //稍微延迟0.25秒
        yield return new WaitForSeconds(0.25f);

        GuiTextDebug.Log("全部下载完成，更新本地md5文件", true);

        if (!isDownloadException)
        {
            // The version number advances only when every file succeeded; after a failure the
            // record keeps the old version but lists the files that were saved.
            localVersionFileInfo.versionNum = remoteVersionFileInfo.versionNum;
        }
        //将最后的版本写入本地
        WriteLatestDownloadFilePrint();

        if (!isDownloadException)
        {
            BuildFileAndStartGame();
        }

        yield return 0;
    }

    /// <summary>
    /// Notifies entryLoaderManager if one is assigned, and sets isNormalQuit so quitting later
    /// skips the save.
    /// </summary>
    void BuildFileAndStartGame()
    {
        GuiTextDebug.Log("BuildFileAndStartGame, onfinishdownloaddata", true);

        if (entryLoaderManager != null)
        {
            entryLoaderManager.OnFinishDownloadData();
        }

        isNormalQuit = true;
    }

    void OnApplicationQuit()
    {
        if (!isNormalQuit)
        {
            GuiTextDebug.Log("异常退出，保存最新的下载进度", true);
            //将最后的版本写入本地.
            WriteLatestDownloadFilePrint();
        }

        // The process is killed right after the optional save.
        Process.GetCurrentProcess().Kill();
    }

    void WriteLatestDownloadFilePrint()
    {
        // An empty record writes nothing, so any existing file on disk is left unchanged.
        if (localVersionFileInfo.fileMd5Dict.Count == 0)
            return;

        //****************** 将最新记录写入本地，覆盖老记录 ******************
        //此操作的目的是防止资源更新中途退出，只有真实更新了的资源才记录在此文件中，
        //退出后重新登录的话不会再重复下载
        try
        {
            string localFilePath = CommonUtil.ConstructLocalPersistentFileFullPath(BundleStaticDefines.fileVersionPrintXmlName);

            // UTF-8 without a byte-order mark; the XmlTextWriter overwrites the file at
            // localFilePath.
            UTF8Encoding utf8Encoding = new UTF8Encoding(false);
            XmlTextWriter localVersionFileWriter = new XmlTextWriter(localFilePath, utf8Encoding);
            try
            {
                localVersionFileWriter.Formatting = Formatting.Indented;
                localVersionFileWriter.WriteStartDocument();
                localVersionFileWriter.WriteStartElement("FileVersionPrint");
                localVersionFileWriter.WriteAttributeString("version", localVersionFileInfo.versionNum);
                localVersionFileWriter.WriteComment("此文件是自动生成，擅自修改可能无法进入游戏！！！");
                Dictionary<string, DetailFileInfo>.Enumerator localFileEnumerator = localVersionFileInfo.fileMd5Dict.GetEnumerator();
                while (localFileEnumerator.MoveNext())
                {
                    localVersionFileWriter.WriteStartElement("File");
                    localVersionFileWriter.WriteAttributeString("path", localFileEnumerator.Current.Key);
                    localVersionFileWriter.WriteAttributeString("md5", localFileEnumerator.Current.Value.md5String);
                    localVersionFileWriter.WriteAttributeString("size", localFileEnumerator.Current.Value.fileSize.ToString());
                    localVersionFileWriter.WriteEndElement();
                }
                localVersionFileWriter.WriteEndElement();
                localVersionFileWriter.Flush();
            }
            finally
            {
                localVersionFileWriter.Close();
            }
            localVersionFileWriter = null;
        }
        catch (Exception e)
        {
            GuiTextDebug.LogError("回写本地Local文件失败," + e.ToString(), true);
        }

        //****************** 将最新记录写入本地，覆盖老记录 ******************
    }

    /// <summary>
    /// Creates an attribute on xmlDoc and appends it to node with the given value.
    /// </summary>
    void AddAttributeForXmlNode(XmlDocument xmlDoc, XmlNode node, string attributeName, string attributeValue)
    {
        XmlAttribute xmlAttribute = xmlDoc.CreateAttribute(attributeName);
        xmlAttribute.Value = attributeValue;
        node.Attributes.Append(xmlAttribute);
    }

    /// <summary>
    /// Two lowercase hex digits per byte, so {0xAF, 0x05} gives "af05".
    /// </summary>
    protected string ByteArrayToHexStringLowerCase(byte[] values)
    {
        StringBuilder sb = new StringBuilder();
        foreach (byte b in values)
        {
            sb.AppendFormat("{0:x2}", b);//我们要的是这种格式字符串，如：af051e
        }

        return sb.ToString();
    }
}
