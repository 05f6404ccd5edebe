/*
 * Exercises DownloadRequestManager through its callbacks: each test queues requests, waits for the
 * recorded callbacks, then checks the callback text, files on disk, the log or the bundles the
 * manager holds. The constructor sets up the local server, Android paths under the test folder and
 * a two-row file mapping. It also places Hall bundle 10001 in the persistent folder and makes the
 * manager last.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Bundle downloads on request, as Android after the update: bundles in the persistent folder are
/// read from there, the others fetched from a server on 127.0.0.1.
/// </summary>
public class DownloadTests : EngineTest
{
    ResourceServer server;
    DownloadRequestManager manager;
    /// <summary>
    /// Each callback as name:isSuccess:parameter, in arrival order; a null parameter leaves the
    /// last field empty.
    /// </summary>
    List<string> calls = new List<string>();
    AssetBundle lastBundle;

    public DownloadTests()
    {
        // Created first: its constructor points BundleStaticDefines.resServerPort at the server
        // before the manager exists.
        server = new ResourceServer(tempDir + "server");
        Application.platform = RuntimePlatform.Android;
        // Both paths share one folder, so bundles are read from where downloads are saved.
        CommonUtil.persistentDataPath = CommonUtil.loadDataPath = tempDir + "persistent/";
        CommonUtil.usePersistentDataPath = true;
        FileMapping.Instance.LoadXml(new TextAsset(@"<NodeList>
  <Node FileId=""10001"" FileType=""50"" FileName=""Hall.prefab"" BundleName=""10001.unity3d"" Exist=""1"" />
  <Node FileId=""20101"" FileType=""100"" FileName=""BullCatch.prefab"" BundleName=""20101.unity3d"" Exist=""1"" />
</NodeList>"));
        // Bundles sit under Resource/<FileType name>/<bundle name>, here the Hall bundle of row
        // 10001.
        Put("persistent/Resource/Hall/10001.unity3d", Zip("Hall.prefab", "hall"));
        manager = new GameObject("manager").AddComponent<DownloadRequestManager>();
    }

    DelegateDownloadCallBack Record(string name)
    {
        return (isSuccess, bundle, parameter) =>
        {
            calls.Add(name + ":" + isSuccess + ":" + parameter);
            lastBundle = bundle;
        };
    }

    DownloadInfo Request(string bundleName, int priority)
    {
        return new DownloadInfo(bundleName, FileType.Hall, priority, Record(bundleName), null);
    }

    /// <summary>
    /// True once exactly count callbacks have arrived, false if 3000 frames pass first.
    /// </summary>
    bool Called(int count)
    {
        return Engine.RunFrames(() => calls.Count == count, 3000);
    }

    [Fact]
    public void ABundleInThePersistentFolderIsLoadedFromTheFile()
    {
        // The static entry point takes an id and a type, answers true and hands back Hall as the
        // callback parameter.
        Assert.True(DownloadRequestManager.AcceptRequest(FileMappingStatic.Hall_SceneRoot_Hall_prefab, FileType.Hall, Record("hall")));

        Assert.True(Called(1));
        Assert.Equal("hall:True:Hall", calls[0]);
        // The zip entry Hall.prefab loads by its name without the extension, and the manager keeps
        // that very bundle for lookups by id.
        Assert.Equal("hall", ((TextAsset)lastBundle.Load("Hall")).text);
        Assert.Same(lastBundle, manager.GetAssetBundleByIdType(10001, FileType.Hall));
    }

    [Fact]
    public void ABundleFetchedFromTheServerIsSavedAndRecorded()
    {
        byte[] bundle = Zip("BullCatch.prefab", "bull");
        Put("server/Resource/BullCatch/20101.unity3d", bundle);

        manager.AcceptRequest(new DownloadInfo(20101, FileType.BullCatch, 1, Record("bull"), null));

        Assert.True(Called(1));
        Assert.Equal("bull:True:", calls[0]);
        // The fetched bytes are saved unchanged, and FileVersionPrint.xml gains an entry with a
        // backslash path, the MD5 of all the bytes and their length.
        Assert.Equal(bundle, File.ReadAllBytes(tempDir + "persistent/Resource/BullCatch/20101.unity3d"));
        Assert.Contains(@"path=""BullCatch\20101.unity3d"" md5=""" + CommonUtil.CreateMD5(bundle, 0, bundle.Length) + @""" size=""" + bundle.Length + @"""",
            File.ReadAllText(tempDir + "persistent/Resource/FileVersionPrint.xml"));
    }

    [Fact]
    public void ASecondRequestWaitsForTheFirstAndALoadedBundleAnswersAtOnce()
    {
        manager.AcceptRequest(Request("10001.unity3d", 1));
        manager.AcceptRequest(new DownloadInfo("10001.unity3d", FileType.Hall, 1, Record("again"), "p"));
        // A second request for a bundle already queued starts no download of its own, yet gets its
        // own callback after the first, with its parameter p.
        Assert.Equal(1, manager.totalDownloadCounter);

        Assert.True(Called(2));
        Assert.Equal(new string[] { "10001.unity3d:True:", "again:True:p" }, calls);
        manager.AcceptRequest(new DownloadInfo("10001.unity3d", FileType.Hall, 1, Record("loaded"), null));
        // Once the bundle is loaded, a request is answered inside AcceptRequest, before any frame
        // runs.
        Assert.Equal("loaded:True:", calls[2]);
    }

    [Fact]
    public void RequestsStartMostUrgentFirstTwoAtATime()
    {
        foreach (string name in new string[] { "low", "high", "urgent" })
        {
            Put("persistent/Resource/Hall/" + name + ".unity3d", Zip(name + ".prefab", name));
        }
        manager.AcceptRequest(Request("low.unity3d", (int)LoadingPriority.LoadingPriority_low));
        manager.AcceptRequest(Request("high.unity3d", (int)LoadingPriority.LoadingPriority_high));
        manager.AcceptRequest(Request("urgent.unity3d", (int)LoadingPriority.LoadingPriority_highestShare));

        // After one frame only the two most urgent requests have begun; low waits for a free slot,
        // and the callbacks come back in priority order.
        Engine.Frame();
        Assert.Contains("[Download Begin] urgent.unity3d", Log);
        Assert.Contains("[Download Begin] high.unity3d", Log);
        Assert.DoesNotContain("[Download Begin] low.unity3d", Log);
        Assert.True(Called(3));
        Assert.Equal(new string[] { "urgent.unity3d:True:", "high.unity3d:True:", "low.unity3d:True:" }, calls);
    }

    [Fact]
    public void ABundleTheServerLacksIsTriedThreeTimesThenFails()
    {
        manager.AcceptRequest(Request("missing.unity3d", 1));

        // The file is in neither folder and the server answers with an error, so each of three
        // attempts logs its begin line and adds to totalDownloadCounter before the one failing
        // callback.
        Assert.True(Called(1));
        Assert.Equal("missing.unity3d:False:", calls[0]);
        Assert.Null(lastBundle);
        Assert.Equal(3, manager.totalDownloadCounter);
        Assert.Equal(3, Log.Split("[Download Begin] missing.unity3d").Length - 1);
    }

    [Fact]
    public void ProgressFollowsTheDownloads()
    {
        Put("persistent/Resource/BullCatch/20101.unity3d", Zip("BullCatch.prefab", "bull"));
        manager.AcceptRequest(new DownloadInfo(20101, FileType.BullCatch, 1, Record("bull"), null));
        DownloadProgressInfo info = new DownloadProgressInfo();

        Assert.True(manager.IsDownloading());
        manager.GetDownloadProgress(ref info);
        // Before any frame the request is already counted, with no file finished and a total of
        // one.
        Assert.Equal("[0-0.00% / 1]", info.ToString());
        Engine.Frame();
        Assert.Equal(FileType.BullCatch, manager.GetDownloadFileType());
        // The local file is read within one frame, so the BullCatch file's current progress is
        // already 1.
        Assert.Equal(1f, manager.GetCurrentDownloadProgress());
        Assert.False(manager.NeedShowDownloadBox());

        Assert.True(Called(1));
        Assert.False(manager.IsDownloading());
        manager.GetDownloadProgress(ref info);
        Assert.True(info.IsFullDownload());
        // With nothing downloading, the file type reads Hall again, and ResetDownloadCounter
        // zeroes the finished count.
        Assert.Equal(FileType.Hall, manager.GetDownloadFileType());
        manager.ResetDownloadCounter();
        manager.GetDownloadProgress(ref info);
        Assert.Equal(0, info.finishedNum);
    }

    [Fact]
    public void ClearSceneFreesHallBundlesButTheIgnoredOnesWithTinyFileMapping()
    {
        FileMapping.UseTinyFileMapping = true;
        Put("persistent/Resource/Hall/extra.unity3d", Zip("extra.prefab", "extra"));
        manager.AcceptRequest(new DownloadInfo(10001, FileType.Hall, 1, Record("hall"), null));
        manager.AcceptRequest(Request("extra.unity3d", 1));
        Assert.True(Called(2));
        AssetBundle extra = manager.GetAssetBundleByName("extra.unity3d");

        manager.ClearScene();
        Assert.Null(manager.GetAssetBundleByName("extra.unity3d"));
        Assert.Null(extra.Load("extra"));
        // With the tiny file mapping on, ClearScene unloads the extra Hall bundle but keeps 10001;
        // the null Load shows extra was unloaded, not just forgotten.
        Assert.NotNull(manager.GetAssetBundleByIdType(10001, FileType.Hall));
    }

    [Fact]
    public void RemovingABundleOrExitingUnloadsIt()
    {
        Put("persistent/Resource/Hall/extra.unity3d", Zip("extra.prefab", "extra"));
        Put("persistent/Resource/BullCatch/20101.unity3d", Zip("BullCatch.prefab", "bull"));
        manager.AcceptRequest(new DownloadInfo(10001, FileType.Hall, 1, Record("hall"), null));
        manager.AcceptRequest(new DownloadInfo(20101, FileType.BullCatch, 1, Record("bull"), null));
        manager.AcceptRequest(Request("extra.unity3d", 1));
        Assert.True(Called(3));
        AssetBundle hall = manager.GetAssetBundleByIdType(10001, FileType.Hall);
        AssetBundle bull = manager.GetAssetBundleByName("20101.unity3d");
        AssetBundle extra = manager.GetAssetBundleByName("extra.unity3d");

        manager.RemoveAssetBundleByIdType(10001, FileType.Hall);
        manager.RemoveAssetBundleByName("20101.unity3d");
        // Removal by id and type and removal by name unload those two bundles; OnExit unloads what
        // is left, here extra.
        manager.OnExit();
        Assert.Null(manager.GetAssetBundleByIdType(10001, FileType.Hall));
        Assert.Null(manager.GetAssetBundleByName("20101.unity3d"));
        Assert.Null(hall.Load("Hall"));
        Assert.Null(bull.Load("BullCatch"));
        Assert.Null(extra.Load("extra"));
    }

    public override void Dispose()
    {
        // Stops the python process before the base deletes the folder it serves from.
        server.Dispose();
        base.Dispose();
    }
}
