/*
 * Starts the server in its constructor, waits until its port accepts connections and only then
 * publishes the port; Dispose kills the process and waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// The resource server for one test: python3's http.server on 127.0.0.1 and a free port, serving
/// a folder of the test's own. The client is pointed at it through BundleStaticDefines.
/// </summary>
public class ResourceServer : IDisposable
{
    Process process;
    public string root;

    public ResourceServer(string root)
    {
        this.root = root;
        Directory.CreateDirectory(root);
        // Port 0 lets the system pick a free port, which is read and then released for python to
        // bind.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        ProcessStartInfo info = new ProcessStartInfo("python3") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string arg in new string[] { "-m", "http.server", port.ToString(), "--bind", "127.0.0.1", "--directory", root })
        {
            info.ArgumentList.Add(arg);
        }
        process = Process.Start(info);
        // The redirected output and error are read asynchronously so python never blocks on a full
        // pipe.
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        // Polls every 25 ms and gives up after 200 tries, about five seconds.
        for (int i = 0; !Listening(port); i++)
        {
            if (i == 200)
            {
                throw new Exception("python3 -m http.server did not start");
            }
            Thread.Sleep(25);
        }
        BundleStaticDefines.resServerPort = port;
    }

    static bool Listening(int port)
    {
        try
        {
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                return true;
            }
        }
        catch (SocketException)
        {
            // A refused connection means nothing listens on the port yet.
            return false;
        }
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
