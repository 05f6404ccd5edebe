/*
 * Checks the resource update at start: each test builds an APK zip holding a version-1 print and
 * three resource files, serves a folder with other files, writes the server's version-2 print and
 * runs the entry scene. The tests wait for the handover log line or a download error, then inspect
 * the persistent Resource folder, the local print and the progress values. The constructor sets up
 * the APK and the served files, and each test supplies only the server print through ServerPrint.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The resource update at start, as Android on a first start, against a server on 127.0.0.1. The
/// APK holds version 1: a mapping bundle the server has changed, a localization file it has kept
/// and a hall file it no longer lists.
/// </summary>
public class UpdateTests : EngineTest
{
    /// <summary>
    /// Log text that marks a finished download and the handover; tests wait for it or assert it
    /// never appears.
    /// </summary>
    const string Finished = "EntryLoaderManager.OnFinishDownloadData";
    ResourceServer server;
    string resource;

    public UpdateTests()
    {
        server = new ResourceServer(tempDir + "server");
        // Print takes a version, then path and md5 pairs; the zip entries follow the APK layout
        // under assets/bin/Data/Resource.
        Put("app.apk", Zip(
            "assets/bin/Data/Resource/FileVersionPrint.xml", Print("1", @"Xml\80000.unity3d", "old", @"Xml\80002.unity3d", "same", @"Hall\10002.unity3d", "gone"),
            "assets/bin/Data/Resource/Xml/80000.unity3d", "old mapping",
            "assets/bin/Data/Resource/Xml/80002.unity3d", "cn",
            "assets/bin/Data/Resource/Hall/10002.unity3d", "old hall"));
        Put("server/Resource/Xml/80000.unity3d", "new mapping");
        Put("server/Resource/Dll/50001.unity3d", "dll");
        Put("server/Resource/BullCatch/20101.unity3d", "bull");
        // Lies outside Resource and is reachable only through the ..\ path that one test lists.
        Put("server/evil.unity3d", "evil");
        Application.platform = RuntimePlatform.Android;
        Application.dataPath = tempDir + "app.apk";
        Application.persistentDataPath = tempDir + "persistent";
        // Where unzipped and downloaded resources land.
        resource = tempDir + "persistent/Resource/";
    }

    /// <summary>
    /// Arguments alternate path and md5, and the version is always "2".
    /// </summary>
    void ServerPrint(params string[] pathThenMd5)
    {
        Put("server/Resource/FileVersionPrint.xml", Print("2", pathThenMd5));
    }

    [Fact]
    public void FirstStartUnzipsTheApkThenFetchesNewAndChangedFilesAndDeletesDroppedOnes()
    {
        // 80000 changed, 80002 unchanged, 50001 new, a BullCatch file that must not be fetched or
        // recorded, and a path escaping Resource that must not be written.
        ServerPrint(@"Xml\80000.unity3d", "new", @"Xml\80002.unity3d", "same", @"Dll\50001.unity3d", "dll",
            @"BullCatch\20101.unity3d", "bull", @"..\evil.unity3d", "evil");
        EntryScene.Build();

        Assert.True(Engine.RunFrames(() => Log.Contains(Finished), 3000));
        Assert.Equal("new mapping", File.ReadAllText(resource + "Xml/80000.unity3d"));
        Assert.Equal("dll", File.ReadAllText(resource + "Dll/50001.unity3d"));
        Assert.Equal("cn", File.ReadAllText(resource + "Xml/80002.unity3d"));
        Assert.False(File.Exists(resource + "Hall/10002.unity3d"));
        Assert.False(File.Exists(resource + "BullCatch/20101.unity3d"));
        Assert.False(File.Exists(tempDir + "persistent/evil.unity3d"));

        string print = File.ReadAllText(resource + "FileVersionPrint.xml");
        Assert.Contains("version=\"2\"", print);
        Assert.Contains(@"path=""Xml\80000.unity3d"" md5=""new""", print);
        Assert.Contains(@"path=""Dll\50001.unity3d"" md5=""dll""", print);
        Assert.DoesNotContain("BullCatch", print);
        Assert.DoesNotContain("10002", print);
    }

    [Fact]
    public void AMissingFileStopsTheUpdateWithoutTheHandOver()
    {
        // The missing file comes first: 80000 is still fetched, yet the print stays at version 1
        // and the login root stays hidden.
        ServerPrint(@"Xml\missing.unity3d", "x", @"Xml\80000.unity3d", "new");
        EntryLoaderManager entry = EntryScene.Build();

        Assert.True(Engine.RunFrames(() => Log.Contains("[Download Error]"), 3000));
        // Fifty more frames, to show the handover does not arrive late.
        Engine.RunFrames(() => false, 50);
        Assert.Equal("new mapping", File.ReadAllText(resource + "Xml/80000.unity3d"));
        Assert.DoesNotContain(Finished, Log);
        Assert.False(entry.objLoginRoot.activeSelf);
        Assert.Contains("version=\"1\"", File.ReadAllText(resource + "FileVersionPrint.xml"));
    }

    [Fact]
    public void ProgressIsNoneBeforeTheServerPrintAndFullAfterTheDownloads()
    {
        ServerPrint(@"Xml\80000.unity3d", "new", @"Dll\50001.unity3d", "dll");
        UIUpdateProgress progress = EntryScene.Build().uiUpdateProgress;
        UpdateGameVersion update = progress.updateVersion;

        // A single frame, before the server print arrives: progress is zero and the byte info is
        // empty.
        Engine.Frame();
        Assert.Equal(0f, update.GetCurDownloadProgress());
        Assert.Equal(0f, update.GetTotalDownloadProgress());
        Assert.Equal(string.Empty, update.GetTotalDownloadBytesInfo());

        Assert.True(Engine.RunFrames(() => Log.Contains(Finished), 3000));
        // One more frame so the UI labels show the final values.
        Engine.Frame();
        Assert.Equal("0%", progress.labelCurFileProgress.text);
        Assert.Equal("100%", progress.labelTotalProgress.text);
        Assert.Equal(1f, progress.sliderTotalFileProgress.value);
        Assert.Equal("(1.0M/1.0M)", progress.labelTotalDownloadBytes.text);
    }

    [Fact]
    public void ProgressIsFullAtOnceWhenNothingNeedsDownloading()
    {
        // Same md5s as the APK print, so nothing is downloaded: progress reads 1 at once and 80000
        // keeps its APK content.
        ServerPrint(@"Xml\80000.unity3d", "old", @"Xml\80002.unity3d", "same", @"Hall\10002.unity3d", "gone");
        UpdateGameVersion update = EntryScene.Build().uiUpdateProgress.updateVersion;

        Assert.True(Engine.RunFrames(() => Log.Contains(Finished), 3000));
        Assert.Equal(1f, update.GetCurDownloadProgress());
        Assert.Equal(1f, update.GetTotalDownloadProgress());
        Assert.Equal(string.Empty, update.GetTotalDownloadBytesInfo());
        Assert.Equal("old mapping", File.ReadAllText(resource + "Xml/80000.unity3d"));
    }

    public override void Dispose()
    {
        // Stops this test's server before the base disposal runs.
        server.Dispose();
        base.Dispose();
    }
}
