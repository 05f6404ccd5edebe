using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The entry scene laid out as the inspector would: GameObject_Global with DownloadRequestManager,
/// which the hall's code uses after the loader object is destroyed, the login root, and the
/// loader with its components and the two config TextAssets, activated once all is set.
/// </summary>
public static class EntryScene
{
    public static TextAsset Config(string fileName)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "BundleConfigs", fileName)));
    }

    public static EntryLoaderManager Build()
    {
        new GameObject("GameObject_Global").AddComponent<DownloadRequestManager>();
        GameObject loginRoot = new GameObject("LoginRoot");
        GameObject loader = new GameObject("EntryLoader");
        loader.SetActive(false);
        TextAsset operatorChannelConfig = Config("OperatorChannelConfig.xml");

        EntryLoaderManager entry = loader.AddComponent<EntryLoaderManager>();
        entry.objLoginRoot = loginRoot;
        entry.loginUpdateConfig = Config("LoginUpdateConfig.xml");
        entry.operatorChannelConfig = operatorChannelConfig;
        UIUpdateProgress progress = loader.AddComponent<UIUpdateProgress>();
        progress.updateVersion = loader.AddComponent<UpdateGameVersion>();
        progress.labelCurFileProgress = loader.AddComponent<UILabel>();
        progress.labelTotalProgress = loader.AddComponent<UILabel>();
        progress.labelTotalDownloadBytes = loader.AddComponent<UILabel>();
        progress.sliderCurFileProgress = loader.AddComponent<UISlider>();
        progress.sliderTotalFileProgress = loader.AddComponent<UISlider>();
        entry.uiUpdateProgress = progress;
        loader.AddComponent<GuiTextDebug>();
        SecondSplash splash = loader.AddComponent<SecondSplash>();
        splash.operatorChannelConfig = operatorChannelConfig;
        splash.objSecondSplash = new GameObject("SecondSplash");

        loader.SetActive(true);
        return entry;
    }
}
