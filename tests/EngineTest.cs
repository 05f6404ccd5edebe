using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene, with a folder of its own and the console (the engine's log)
/// captured; what the code keeps in statics is put back afterwards.
/// </summary>
public class EngineTest : IDisposable
{
    protected string tempDir = Path.Combine(Path.GetTempPath(), "client-tests", Guid.NewGuid().ToString("N")) + "/";
    StringWriter log = new StringWriter();
    TextWriter consoleOut = Console.Out;
    TextWriter consoleError = Console.Error;

    public EngineTest()
    {
        Directory.CreateDirectory(tempDir);
        Console.SetOut(log);
        Console.SetError(log);
        FileMapping.SCreate();
        BundleStaticDefines.resServerIP = "127.0.0.1";
    }

    protected string Log
    {
        get { return log.ToString(); }
    }

    /// <summary>
    /// Writes a file, with its folders, under the test's folder.
    /// </summary>
    protected void Put(string path, byte[] content)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(tempDir + path));
        File.WriteAllBytes(tempDir + path, content);
    }

    protected void Put(string path, string text)
    {
        Put(path, Encoding.UTF8.GetBytes(text));
    }

    /// <summary>
    /// A FileVersionPrint.xml of the given files, path then md5, each listed with half a megabyte.
    /// </summary>
    protected static string Print(string version, params string[] pathThenMd5)
    {
        StringBuilder print = new StringBuilder("<FileVersionPrint version=\"" + version + "\">");
        for (int i = 0; i < pathThenMd5.Length; i += 2)
        {
            print.AppendFormat("<File path=\"{0}\" md5=\"{1}\" size=\"524288\" />", pathThenMd5[i], pathThenMd5[i + 1]);
        }
        return print.Append("</FileVersionPrint>").ToString();
    }

    /// <summary>
    /// A zip of the given entries, name then text: a bundle for the engine stand-in.
    /// </summary>
    protected static byte[] Zip(params string[] nameThenText)
    {
        MemoryStream stream = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            for (int i = 0; i < nameThenText.Length; i += 2)
            {
                using (Stream entry = zip.CreateEntry(nameThenText[i]).Open())
                {
                    entry.Write(Encoding.UTF8.GetBytes(nameThenText[i + 1]));
                }
            }
        }
        return stream.ToArray();
    }

    public virtual void Dispose()
    {
        Console.SetOut(consoleOut);
        Console.SetError(consoleError);
        Engine.Clear();
        Application.platform = default(RuntimePlatform);
        Application.dataPath = Application.persistentDataPath = null;
        CommonUtil.persistentDataPath = CommonUtil.loadDataPath = string.Empty;
        CommonUtil.usePersistentDataPath = false;
        FileMapping.UseTinyFileMapping = false;
        LocalizationManager.curLanguage = LanguageType.E_LanguageType_CN;
        BundleStaticDefines.operatorChannelID = -1;
        BundleStaticDefines.operatorChannelFlag = string.Empty;
        BundleStaticDefines.operatorContentFlag = string.Empty;
        GuiTextDebug.SetMaxLine(200);
        UICamera.selectedObject = null;
        FileHelper.DeleteFolder(tempDir);
    }
}
