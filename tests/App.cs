// Drives the app as the start does: a fresh data folder, the scene built, frames stepped, the console pressing buttons.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Settings, Console.Out, Player and PlayerPrefs are shared by the whole process, so only one App
/// may live at a time; the assembly attribute turns off parallel tests for that reason.
/// </summary>
public class App : IDisposable
{
    public readonly TouchConsole console = new TouchConsole();
    public readonly ReaderServer server;
    readonly int port;
    public readonly string dataPath = Path.Combine(Path.GetTempPath(), "reader-test-" + Guid.NewGuid().ToString("N"));
    public main_control mc;
    public readonly StringWriter output = new StringWriter();
    readonly TextWriter console0 = Console.Out;

    public readonly string data;

    // copyData: the server answers from a copy of its data folder, which the test may change.
    public App(bool copyData = false)
    {
        data = Path.Combine(AppContext.BaseDirectory, "data");
        if (copyData)
        {
            var copy = dataPath + "-server";
            foreach (var f in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                // The folder is made before each copy because File.Copy creates none. The
                // substring is the path below data and starts with the separator.
                Directory.CreateDirectory(Path.GetDirectoryName(copy + f.Substring(data.Length)));
                File.Copy(f, copy + f.Substring(data.Length));
            }
            data = copy;
        }
        Settings.DataPath = dataPath;
        Settings.DeviceId = "test-device";
        Console.SetOut(output);
        Settings.ScreenWidth = 720;
        Settings.ScreenHeight = 1280;
        // Port 0 lets the system pick a free port. The listener is stopped at once so the server
        // can bind that port.
        var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        free.Start();
        port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // This is set before Start so that the scene built there talks to this server.
        Settings.ServerUrl = "http://127.0.0.1:" + port;
        server = NewServer();
        server.Start();
        Start();
    }

    // Builds the scene anew over the same data folder, as a restart of the app does.
    public void Start(int frames = 2)
    {
        Player.Reset();
        mc = Scene.Build().GetComponent<main_control>();
        Player.Frames(frames);
    }

    public ReaderServer NewServer() => new ReaderServer(data, port);

    public void Do(string command) => console.Do(command);

    // Steps frames until the condition holds (at most ten seconds of the app's time).
    public void Until(Func<bool> condition)
    {
        // 500 frames make ten seconds, so each frame counts as 20 ms of the app's time.
        for (int i = 0; i < 500 && !condition(); i++) Player.Frame();
        // The condition is checked again after the loop so that a timeout fails the test instead
        // of passing quietly.
        Assert.True(condition());
    }

    public void LogIn(string login = "anna", string password = "tajne1")
    {
        if (Shown("zamknij_info")) Do("click zamknij_info");
        Do("type login " + login);
        Do("type haslo " + password);
        Do("click zaloguj");
        Player.Frames(5);
    }

    // Taps a title on the home list and waits for one of its issues.
    public void OpenTitle(string title, string issue)
    {
        Until(() => Cover(title) != null);
        Do("click " + title);
        Until(() => Cover(issue) != null);
    }

    public void OpenIssue(string title, string issue)
    {
        OpenTitle(title, issue);
        Do("click " + issue);
        Until(() => Shown("ksiazka"));
    }

    /// <summary>
    /// This gives an empty array while the folder doesn't exist yet, so pages can be counted before
    /// any download.
    /// </summary>
    public string[] Pages(string folder) => Directory.Exists(Path.Combine(dataPath, "bookdata", "1001", folder)) ? Directory.GetFiles(Path.Combine(dataPath, "bookdata", "1001", folder)) : new string[0];

    public string Sprite(string name) => Active(name)?.GetComponent<Image>().sprite.name;

    public GameObject Cover(string title) => Player.Objects.FirstOrDefault(g => g.name == "okladka_przycisk(Clone)" && g.activeInHierarchy && g.GetComponent<przycisk>().tekst.text == title);

    public GameObject Active(string name) => Player.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    public bool Shown(string name) => Active(name) != null;

    public bool Printed(string line) => output.ToString().Split(Environment.NewLine).Contains(line);

    public string Text(string name) => Active(name)?.GetComponentInChildren<Text>().text;

    public void Dispose()
    {
        Player.Reset();
        server.Stop();
        Console.SetOut(console0);
        // An IOException while deleting is ignored, so Dispose still finishes.
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
        // Only a copy made with copyData lies under dataPath; the shipped data folder is never
        // deleted.
        if (data.StartsWith(dataPath)) Directory.Delete(data, true);
    }
}
