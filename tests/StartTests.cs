/*
 * Runs the entry scene as Android on a first start against content that a Python script builds
 * once for the class, and checks start-up, the hall load after the update, the hall's own download
 * requests, English localization and a Ctrl-C during the update in a separate process. The static
 * content is shared by every test, while each test gets its own copy of the server folder, a
 * ResourceServer over that copy and fresh Application paths. Dispose stops that server before the
 * base disposal.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start and the load after the update, through the entry scene as the start example lays it
/// out, as Android on a first start, against the content that stubs/make_content.py lays out.
/// </summary>
public class StartTests : EngineTest
{
    /// <summary>
    /// Static initializer, so the script runs once when the class is first used and all tests read
    /// the same generated content.
    /// </summary>
    static string content = MakeContent();
    ResourceServer server;

    static string MakeContent()
    {
        string repository = AppContext.BaseDirectory;
        // Walks up one parent per step from the build output until a folder holding
        // stubs/make_content.py is found.
        while (!File.Exists(Path.Combine(repository, "stubs", "make_content.py")))
        {
            // BaseDirectory ends in '/', and GetDirectoryName("a/b/") gives "a/b", so without the
            // trim the first step would not move up.
            repository = Path.GetDirectoryName(repository.TrimEnd('/'));
        }
        string content = AppContext.BaseDirectory + "content/";
        // The script gets the output folder and the built HallDll.dll; WaitForExit makes the
        // content exist before any test runs, and its exit code is not checked.
        Process.Start("python3", new string[] { Path.Combine(repository, "stubs", "make_content.py"), content, AppContext.BaseDirectory + "HallDll.dll" }).WaitForExit();
        return content;
    }

    public StartTests()
    {
        // A per-test copy, so a test that edits the server print leaves the shared content
        // untouched.
        FileHelper.CopyDirectory(content + "server", tempDir + "server");
        server = new ResourceServer(tempDir + "server");
        Application.platform = RuntimePlatform.Android;
        // The APK is used in place from the shared content, not copied.
        Application.dataPath = content + "client.apk";
        Application.persistentDataPath = tempDir + "persistent";
    }

    [Fact]
    public void StartReadsTheConfigsHidesTheLoginRootAndChecksTheApkVersion()
    {
        // Taken before the build so the last assert can show that start replaces the FileMapping
        // instance.
        FileMapping fileMapping = FileMapping.Instance;
        EntryLoaderManager entry = EntryScene.Build();

        Engine.Frame();
        Assert.False(entry.objLoginRoot.activeSelf);
        Assert.Equal(tempDir + "persistent/", CommonUtil.persistentDataPath);
        Assert.True(entry.CanFileTypeUpdateAtLogin("Dll"));
        Assert.False(entry.CanFileTypeUpdateAtLogin("BullCatch"));
        Assert.Equal(1, BundleStaticDefines.operatorChannelID);
        Assert.Contains("AndroidJavaObject com.unity3d.player.UnityPlayer.currentActivity.", Log);
        Assert.Contains("(1, default, default)", Log);
        Assert.NotSame(fileMapping, FileMapping.Instance);
        Assert.Contains("DownloadServerVersionMd5File:http://127.0.0.1:", Log);
    }

    [Fact]
    public void AfterTheUpdateTheHallDllIsLoadedAndTheLoaderGoes()
    {
        EntryLoaderManager entry = EntryScene.Build();

        // Up to 5000 frames for the whole update and hall load.
        Assert.True(Engine.RunFrames(Program.HallStarted, 5000));
        Assert.True(entry.objLoginRoot.activeSelf);
        Assert.Contains("UICtrlAfterUpgradeLoader started", Log);
        Assert.Equal("localization_interface_cn", FileMapping.Instance.GetMapFileName(80002, FileType.Xml));
        Assert.Equal("确定", LocalizationManager.Instance.locTextDict[LocId.PublicSureButton]);
        // Forty frames with a condition that never holds: the loader must still exist after them
        // and be gone within fifteen more.
        Engine.RunFrames(() => false, 40);
        Assert.NotNull(GameObject.Find("EntryLoader"));
        Assert.True(Engine.RunFrames(() => GameObject.Find("EntryLoader") == null, 15));
    }

    [Fact]
    public void AfterTheLoaderGoesTheHallsRequestsAreAnswered()
    {
        EntryScene.Build();
        Assert.True(Engine.RunFrames(Program.HallStarted, 5000));
        Assert.True(Engine.RunFrames(() => GameObject.Find("EntryLoader") == null, 100));

        AssetBundle bullCatch = null;
        // The callback keeps the bundle only on success, so a failed download leaves bullCatch
        // null and the wait below times out.
        Assert.True(DownloadRequestManager.AcceptRequest(FileMappingStatic.BullCatch_SceneRoot_BullCatch_prefab, FileType.BullCatch, (isSuccess, bundle, parameter) => bullCatch = isSuccess ? bundle : null));

        Assert.True(Engine.RunFrames(() => bullCatch != null, 3000));
        Assert.NotNull(bullCatch.Load("BullCatch"));
    }

    [Fact]
    public void InEnglishTheEnglishLocalizationIsLoaded()
    {
        // Set before Build, so the start picks the English localization file.
        LocalizationManager.curLanguage = LanguageType.E_LanguageType_EN;
        EntryScene.Build();

        Assert.True(Engine.RunFrames(Program.HallStarted, 5000));
        Assert.Contains("[Download Begin] 80003.unity3d", Log);
        Assert.Equal("OK", LocalizationManager.Instance.locTextDict[LocId.PublicSureButton]);
    }

    [Fact]
    public void CtrlCDuringTheUpdateWritesWhatWasDownloadedIntoTheLocalPrint()
    {
        // A file the server lacks, listed first so that it comes last: the update stops there.
        string print = File.ReadAllText(tempDir + "server/Resource/FileVersionPrint.xml");
        // The missing entry is inserted before the first existing <File element.
        print = print.Insert(print.IndexOf("<File "), "<File path=\"Xml\\missing.unity3d\" md5=\"x\" size=\"1\" />");
        File.WriteAllText(tempDir + "server/Resource/FileVersionPrint.xml", print);

        // Through python so that SIGINT is at its default: a script's background job has it ignored.
        ProcessStartInfo info = new ProcessStartInfo("python3") { RedirectStandardOutput = true, RedirectStandardError = true };
        // sys.argv[1:] forwards the remaining arguments to dotnet, and execvp replaces the Python
        // process, so example.Id is the pid of the dotnet process that kill targets.
        foreach (string arg in new string[] { "-c", "import os, signal, sys; signal.signal(signal.SIGINT, signal.SIG_DFL); os.execvp('dotnet', ['dotnet'] + sys.argv[1:])",
            AppContext.BaseDirectory + "Example.dll", content + "client.apk", tempDir + "persistent", BundleStaticDefines.resServerPort.ToString() })
        {
            info.ArgumentList.Add(arg);
        }
        Process example = Process.Start(info);
        // Stdout is drained asynchronously so the child never stalls on a full pipe while stderr
        // is read line by line here.
        example.BeginOutputReadLine();
        string line;
        // Reads stderr until the download error appears or the stream ends; the empty body is
        // intended.
        while ((line = example.StandardError.ReadLine()) != null && !line.Contains("[Download Error]"))
        {
        }
        Process.Start("kill", "-INT " + example.Id).WaitForExit();

        // Up to 30 seconds; after the interrupt the local print must hold the downloaded Dll entry
        // but not the missing one.
        Assert.True(example.WaitForExit(30000));
        string localPrint = File.ReadAllText(tempDir + "persistent/Resource/FileVersionPrint.xml");
        Assert.Contains("version=\"1.0.0\"", localPrint);
        Assert.Contains(@"path=""Dll\50001.unity3d""", localPrint);
        Assert.DoesNotContain("missing", localPrint);
    }

    public override void Dispose()
    {
        // Stops this test's server before the base disposal runs.
        server.Dispose();
        base.Dispose();
    }
}
