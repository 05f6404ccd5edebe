/*
 * Loads one eight-row mapping table in the constructor and checks what FileMapping and
 * DownloadInfo make of it. Each row after the first tests one rule: a non-numeric id, a negative
 * type, a missing Exist, a repeated id, Exist 0 on a NoneBundled row and on an Xml row, and a name
 * with leading spaces. The lookups then show which rows were kept and what each lookup returns for
 * the others.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class FileMappingTests : EngineTest
{
    const string Table = @"<NodeList>
  <Node FileId=""10001"" FileType=""50"" FileName=""Hall.prefab"" BundleName=""10001.unity3d"" Exist=""1"" />
  <Node FileId=""x"" FileType=""50"" FileName=""NotANumber.prefab"" BundleName=""x.unity3d"" Exist=""1"" />
  <Node FileId=""10003"" FileType=""-1"" FileName=""Skipped.prefab"" BundleName=""10003.unity3d"" Exist=""1"" />
  <Node FileId=""10004"" FileType=""50"" FileName=""NoExist.prefab"" BundleName=""10004.unity3d"" />
  <Node FileId=""20101"" FileType=""100"" FileName=""BullA.prefab"" BundleName=""20101.unity3d"" Exist=""1"" />
  <Node FileId=""20101"" FileType=""100"" FileName=""BullB.prefab"" BundleName=""20102.unity3d"" Exist=""1"" />
  <Node FileId=""30001"" FileType=""10000"" FileName=""MallBuyGold_01"" BundleName="""" Exist=""0"" />
  <Node FileId=""80002"" FileType=""510"" FileName=""  localization_cn.xml"" BundleName=""80002.unity3d"" Exist=""0"" />
</NodeList>";

    public FileMappingTests()
    {
        FileMapping.Instance.LoadXml(new TextAsset(Table));
    }

    [Fact]
    public void LoadedTableAnswersLookUpsByIdAndName()
    {
        FileMapItem hall = FileMapping.Instance.GetFileMapItem(FileMappingStatic.Hall_SceneRoot_Hall_prefab, FileType.Hall);

        Assert.Equal("10001.unity3d", hall.bundleName);
        Assert.True(hall.isFileExist);
        // The full path and the extension come from the mapping item; the extension has no dot,
        // and the name lookups work without it.
        Assert.Equal("Assets/ArtHall/Scene/Prefab/Hall.prefab", hall.GetFileFullPath());
        Assert.Equal("prefab", hall.GetFileNameExtension());
        Assert.Equal("Hall", FileMapping.Instance.GetMapFileName(10001, FileType.Hall));
        Assert.Equal(10001, FileMapping.Instance.GetMapFileId("Hall", FileType.Hall));
        Assert.Equal("Hall", FileMapping.Instance.GetSpriteName(10001, FileType.Hall, "default"));
    }

    [Fact]
    public void RowsWithoutNumbersOrExistAreSkippedAndAmbiguousIdsFindNothing()
    {
        // Of the three type-50 rows only 10001 is kept: the non-numeric id and the row without
        // Exist are dropped, and the type -1 row makes no group at all.
        Assert.Single(FileMapping.Instance.GetMapListOfType(FileType.Hall).mapList);
        Assert.False(FileMapping.Instance.mapGroupDict.ContainsKey(-1));
        Assert.Null(FileMapping.Instance.GetFileMapItem(10004, FileType.Hall));

        // Two BullCatch rows share id 20101, so a lookup by that id finds nothing and
        // GetSpriteName falls back to the given default.
        Assert.Null(FileMapping.Instance.GetFileMapItem(20101, FileType.BullCatch));
        Assert.Equal("default", FileMapping.Instance.GetSpriteName(20101, FileType.BullCatch, "default"));
        // A type with no rows gives null, not an empty list.
        Assert.Null(FileMapping.Instance.GetMapListOfType(FileType.Pvz));
    }

    [Fact]
    public void NoneBundledNamesNeedNoExistButOtherTypesDo()
    {
        Assert.Equal("MallBuyGold_01", FileMapping.Instance.GetMapFileName(30001, FileType.NoneBundled));
        // Exist 0 still gives a name for NoneBundled, but an empty string for the Xml row.
        Assert.Equal(string.Empty, FileMapping.Instance.GetMapFileName(80002, FileType.Xml));
    }

    [Fact]
    public void NameWithLeadingSpacesIsFoundTrimmed()
    {
        // The name is matched trimmed and without its extension, even though the row has Exist 0.
        Assert.Equal(80002, FileMapping.Instance.GetMapFileId("localization_cn", FileType.Xml));
    }

    [Fact]
    public void DownloadInfoFromAnIdFindsItsBundleFileAndLocalCopy()
    {
        DownloadInfo info = new DownloadInfo(10001, FileType.Hall, 1, null, null);
        Assert.Equal("10001.unity3d", info.bundleName);
        Assert.Equal("Hall.prefab", info.GetFileName());

        Application.platform = RuntimePlatform.Android;
        CommonUtil.loadDataPath = tempDir;
        // On Android the local copy is looked for at loadDataPath plus Resource/<type>/<bundle>.
        Assert.False(info.IsLocalFileExist());
        Directory.CreateDirectory(tempDir + "Resource/Hall");
        File.WriteAllText(tempDir + "Resource/Hall/10001.unity3d", "bundle");
        Assert.True(info.IsLocalFileExist());

        info.OnFail();
        info.OnFail();
        // Three failures use up the tries: after two CanTry is still true, after the third it is
        // false, matching the three download attempts in DownloadTests.
        Assert.True(info.CanTry());
        info.OnFail();
        Assert.False(info.CanTry());
    }

    [Fact]
    public void StandalonePlayerLooksBesideItsDataFolder()
    {
        DownloadInfo info = new DownloadInfo(10001, FileType.Hall, 1, null, null);
        Application.platform = RuntimePlatform.WindowsPlayer;
        Application.dataPath = tempDir + "Game_Data";
        Directory.CreateDirectory(tempDir + "Game_Data");
        Directory.CreateDirectory(tempDir + "Hall");
        File.WriteAllText(tempDir + "Hall/10001.unity3d", "bundle");

        // A Windows player looks in the folder that holds its data folder, under <type>/<bundle>
        // with no Resource level.
        Assert.True(info.IsLocalFileExist());
    }

    [Fact]
    public void DownloadInfoForAnUnmappedIdHasNoBundle()
    {
        DownloadInfo info = new DownloadInfo(99999, FileType.Hall, 1, null, null);

        // An unmapped id gives empty strings, not null.
        Assert.Equal(string.Empty, info.bundleName);
        Assert.Equal(string.Empty, info.GetFileName());
    }
}
