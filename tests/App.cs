// Drives the app as the start does: a fresh data folder, the scene built, frames stepped, the console pressing buttons.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class App : IDisposable
{
    public readonly TouchConsole console = new TouchConsole();
    public readonly string dataPath = Path.Combine(Path.GetTempPath(), "reader-test-" + Guid.NewGuid().ToString("N"));
    public main_control mc;

    public App()
    {
        Settings.DataPath = dataPath;
        Settings.DeviceId = "test-device";
        Settings.ScreenWidth = 720;
        Settings.ScreenHeight = 1280;
        Start();
    }

    // Builds the scene anew over the same data folder, as a restart of the app does.
    public void Start()
    {
        Player.Reset();
        mc = Scene.Build().GetComponent<main_control>();
        Player.Frames(2);
    }

    public string Do(string command) => console.Do(command);

    public GameObject Active(string name) => Player.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    public bool Shown(string name) => Active(name) != null;

    public string Text(string name) => Active(name)?.GetComponentInChildren<Text>().text;

    public void Dispose()
    {
        Player.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
