/*
 * Checks the small helpers, one per test: the debug text window, extracting one folder of a zip,
 * the file helpers, the progress ratio, the shipped configs, CommonUtil's MD5 and path helpers,
 * and the localization loader.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

public class HelperTests : EngineTest
{
    [Fact]
    public void DebugLogClearsItsWindowOncePastMaxLine()
    {
        // The window text is private, so it is read by reflection; each logged line is appended
        // after a newline.
        StringBuilder windowText = (StringBuilder)typeof(GuiTextDebug).GetField("windowText", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        string nl = Environment.NewLine;

        GuiTextDebug.SetMaxLine(-1);
        GuiTextDebug.Log("a", false);
        Assert.Equal(nl + "a", windowText.ToString());

        GuiTextDebug.SetMaxLine(2);
        GuiTextDebug.Log("b", false);
        GuiTextDebug.LogError("c", false);
        // Three lines against a maximum of two are kept; the window is cleared only when the next
        // line comes, so d starts it afresh.
        Assert.Equal(nl + "a" + nl + "b" + nl + "c", windowText.ToString());
        GuiTextDebug.Log("d");
        Assert.Equal(nl + "d", windowText.ToString());
        // Only d reached the captured console: a false second argument keeps a line in the window
        // alone.
        Assert.Equal("d" + nl, Log);
    }

    [Fact]
    public void UnZipFileExtractsOnlyTheNamedFolder()
    {
        File.WriteAllBytes(tempDir + "app.apk", Zip("assets/bin/Data/Resource/FileVersionPrint.xml", "print",
            "assets/bin/Data/Resource/Xml/80000.unity3d", "bundle", "assets/bin/Data/other.txt", "other",
            "assets/bin/Data/Resource/", "", "lib/assets/bin/Data/Resource/x.txt", "outside the folder"));

        // Only entries under the prefix are written, with the prefix cut off. The folder entry
        // itself, other.txt and the lib/ entry, which merely contains the prefix, produce no file,
        // hence two files.
        ZipFile.UnZipFile(tempDir + "app.apk", tempDir + "out", "assets/bin/Data/Resource/");

        Assert.Equal("print", File.ReadAllText(tempDir + "out/FileVersionPrint.xml"));
        Assert.Equal("bundle", File.ReadAllText(tempDir + "out/Xml/80000.unity3d"));
        Assert.Equal(2, Directory.GetFiles(tempDir + "out", "*", SearchOption.AllDirectories).Length);
    }

    [Fact]
    public void FileHelperCopiesAndDeletesATreeWithAReadOnlyFile()
    {
        Directory.CreateDirectory(tempDir + "from/sub");
        File.WriteAllText(tempDir + "from/sub/locked.txt", "locked");
        File.SetAttributes(tempDir + "from/sub/locked.txt", FileAttributes.ReadOnly);

        FileHelper.CopyDirectory(tempDir + "from", tempDir + "to");
        // The copy of a read-only file can be read, and DeleteFolder removes a tree that holds
        // one.
        Assert.Equal("locked", Encoding.UTF8.GetString(FileHelper.ReadFileByte(tempDir + "to/sub/locked.txt")));
        FileHelper.DeleteFolder(tempDir + "from");
        Assert.False(Directory.Exists(tempDir + "from"));

        Assert.Equal("b.txt", FileHelper.GetFileName(@"a\b.txt"));
        // GetFileName splits on backslashes only; a path with forward slashes gives the text error
        // path.
        Assert.Equal("error path", FileHelper.GetFileName("a/b.txt"));
    }

    [Fact]
    public void TotalRatioCountsTheFileInFlightAndNoFilesAsDone()
    {
        DownloadProgressInfo info = new DownloadProgressInfo();
        Assert.Equal(1f, info.GetTotalRatio());

        info.totalNum = 10;
        info.finishedNum = 3;
        info.currentDownloadingProgress = 0.5f;
        // (3 finished + 0.5 of the current file) / 10 files = 0.35; with no files at all the ratio
        // is 1.
        Assert.Equal(0.35f, info.GetTotalRatio(), 5);
        Assert.False(info.IsFullDownload());
    }

    [Fact]
    public void GameConfigReadsTheShippedConfigs()
    {
        GameConfig config = new GameConfig();
        config.LoadLoginUpdateConfig(EntryScene.Config("LoginUpdateConfig.xml"));
        config.LoadOperatorChannelConfig(EntryScene.Config("OperatorChannelConfig.xml"));

        Assert.True(config.CanFileTypeUpdateAtLogin("Hall"));
        Assert.False(config.CanFileTypeUpdateAtLogin("BullCatch"));
        // These statics are set from the channel config and put back by the base Dispose.
        Assert.Equal(1, BundleStaticDefines.operatorChannelID);
        Assert.Equal("default", BundleStaticDefines.operatorChannelFlag);
        Assert.Equal("default", BundleStaticDefines.operatorContentFlag);
    }

    [Fact]
    public void CommonUtilHashesAPartAndBuildsPersistentPaths()
    {
        // Bytes 1 to 3 of xabcx are abc, and this is the well-known MD5 of abc in lower-case hex.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CommonUtil.CreateMD5(Encoding.ASCII.GetBytes("xabcx"), 1, 3));

        CommonUtil.persistentDataPath = "/data/";
        // The persistent path is persistentDataPath, then Resource/, then the relative path.
        Assert.Equal("/data/Resource/Xml/80000.unity3d", CommonUtil.ConstructLocalPersistentFileFullPath("Xml/80000.unity3d"));
    }

    [Fact]
    public void LocalizationManagerIsFilledFromEveryFileOfABundle()
    {
        AssetBundle bundle = AssetBundle.CreateFromMemory(Zip(
            "a.xml", "<Localization><Loc id=\"100110040\" text=\"OK\" /></Localization>",
            "b.xml", "<Localization><Loc id=\"PublicCancleButton\" text=\"Cancel\" /></Localization>")).assetBundle;

        LocalizationManager.SCreate();
        LocalizationManager.Instance.LoadAllLocalizationInfo(bundle);

        // Every xml in the bundle is read; the id 100110040 lands on LocId.PublicSureButton, and
        // an id given as a name lands on the member of that name.
        Assert.Equal("OK", LocalizationManager.Instance.locTextDict[LocId.PublicSureButton]);
        Assert.Equal("Cancel", LocalizationManager.Instance.locTextDict[LocId.PublicCancleButton]);
    }
}
