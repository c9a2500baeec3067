// Runs the game as the example host does, against the server stand-in started in this process.
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static Game()
    {
        var server = GameServer.Server.Start(0);
        HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
        GameServer.Server.PollTime = TimeSpan.FromMilliseconds(300);
        Clock(6, 18, 12);
    }

    /// <summary>Sets the server's clock to that hour of 2014 (UTC); the tests start on 18 June at 12:00, when games 0-16 are finished.</summary>
    public static void Clock(int month, int day, int hour)
    {
        GameServer.Server.Clock = () => new DateTime(2014, month, day, hour, 0, 0, DateTimeKind.Utc);
    }

    /// <summary>Starts the game on a new scene for the device, and runs it until the loading bar closes.</summary>
    public static UIController Start(string device)
    {
        Environment.SetEnvironmentVariable("DEVICE_ID", device + Guid.NewGuid().ToString("N"));
        return Restart();
    }

    /// <summary>Starts the game again on a new scene for the same device, and runs it until the loading bar closes.</summary>
    public static UIController Restart()
    {
        Player.Reset();
        TeamManager.Team = default(TTeam);
        TextureManager.ItemAltas.Clear();
        UIController controller = Scene.Build();
        Until(() => UICountry.Visible || UIMain.Visible);
        return controller;
    }

    /// <summary>Starts the game for a new device that creates its team (the Netherlands), on the hub.</summary>
    public static UIController NewTeam(string device)
    {
        UIController controller = Start(device);
        Press("UICountry/Window/Countrys/5");
        Press("UICountry/Window/Detail/Finish");
        Until(() => UIMain.Visible && TeamManager.Team.Lv > 0 && !UIWaitingHttp.Visible);
        return controller;
    }

    /// <summary>The server stand-in's account of the device that is playing.</summary>
    public static GameServer.Account Account
    {
        get { return GameServer.Server.Accounts[SystemInfo.deviceUniqueIdentifier]; }
    }

    /// <summary>Whether the object at path exists and is active.</summary>
    public static bool Shown(string path)
    {
        GameObject obj = Scene.Lookup(path);
        return obj != null && obj.activeInHierarchy;
    }

    /// <summary>Runs frames until the condition holds, with real time passing for the server's answers.</summary>
    public static void Until(Func<bool> condition, double seconds = 20)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "the game did not get there in time");
            Player.Frame();
            Thread.Sleep(1);
        }
    }

    /// <summary>Runs frames for that many seconds of game time.</summary>
    public static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += Player.Step)
            Player.Frame();
    }

    public static void Press(string path)
    {
        Assert.True(Scene.Press(path), "nothing to press at " + path);
    }

    public static string Label(string path)
    {
        UILabel label = null;
        GameObject obj = Scene.Lookup(path);
        Assert.True(obj != null && obj.TryGetComponent(out label), "no label at " + path);
        return label.text;
    }
}
