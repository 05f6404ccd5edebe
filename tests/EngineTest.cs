using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene, with a folder of its own and the console captured; what the
/// code keeps in statics is put back afterwards.
/// </summary>
public class EngineTest : IDisposable
{
    protected string tempDir = Path.Combine(Path.GetTempPath(), "client-tests", Guid.NewGuid().ToString("N")) + "/";
    StringWriter log = new StringWriter();
    TextWriter consoleOut = Console.Out;

    public EngineTest()
    {
        Directory.CreateDirectory(tempDir);
        Console.SetOut(log);
        FileMapping.SCreate();
    }

    protected string Log
    {
        get { return log.ToString(); }
    }

    protected static TextAsset Config(string fileName)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "BundleConfigs", fileName)));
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
        Engine.Clear();
        Application.platform = default(RuntimePlatform);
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
