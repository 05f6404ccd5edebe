// The start example: does the engine's part of starting the client and no more. It lays out the
// entry scene, sets the platform (Android), the stand-in APK as the data path, a persistent folder
// and the resource server on this machine, then runs frames until the hall's component has
// started (exit 0) or the frame budget runs out (exit 1). On Ctrl+C it sends OnApplicationQuit to
// the live components, as the engine does at quit.
//
// usage: Example APK [PERSISTENT_FOLDER [SERVER_PORT]]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    const int FrameBudget = 20000;

    public static int Main(string[] args)
    {
        Application.platform = RuntimePlatform.Android;
        Application.dataPath = Path.GetFullPath(args[0]);
        Application.persistentDataPath = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N")));
        Directory.CreateDirectory(Application.persistentDataPath);
        BundleStaticDefines.resServerIP = "127.0.0.1";
        if (args.Length > 2)
        {
            BundleStaticDefines.resServerPort = int.Parse(args[2]);
        }
        Console.WriteLine("Persistent folder: " + Application.persistentDataPath);

        bool quit = false;
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            quit = true;
        };
        EntryScene.Build();
        bool started = Engine.RunFrames(() => quit || HallStarted(), FrameBudget);
        if (quit)
        {
            Engine.Quit();
            return 130;
        }
        Console.WriteLine(started ? "The hall's component has started." : "The hall's component did not start in " + FrameBudget + " frames.");
        return started ? 0 : 1;
    }

    public static bool HallStarted()
    {
        MonoBehaviour hall = (MonoBehaviour)GameObject.Find("GameObject_Global").GetComponent("UICtrlAfterUpgradeLoader");
        return hall != null && Engine.IsStarted(hall);
    }
}
