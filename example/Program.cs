// Runs the game as Unity's player would: frames at about 30 a second, with commands typed on the console
// between frames. The server stand-in must be reachable through http_proxy (see the README's start command).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    private const string Help = "commands: screen | press PATH | type PATH TEXT | wait SECONDS | quit";

    public static void Main()
    {
        // The reader thread blocks on ReadLine so the frame loop never waits for input. At end of
        // input ReadLine returns null, and the thread queues "quit" so the loop ends. IsBackground
        // lets the process exit while the thread is still blocked.
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        Console.WriteLine(Help);
        Scene.Build();
        Stopwatch clock = Stopwatch.StartNew();
        double waitUntil = 0;
        while (true)
        {
            Player.Frame();
            // Pacing comes only from this sleep after each frame; the time the frame itself takes
            // is not subtracted.
            Thread.Sleep((int)(Player.Step * 1000));
            string command;
            // At most one command is taken per frame. While a wait is pending, commands stay
            // queued rather than being dropped.
            if (clock.Elapsed.TotalSeconds < waitUntil || !commands.TryTake(out command))
                continue;
            // The limit of 3 keeps spaces in the text: "type A/B hello world" gives ["type",
            // "A/B", "hello world"].
            string[] words = command.Trim().Split(new[] { ' ' }, 3);
            switch (words[0])
            {
                case "":
                    break;
                case "quit":
                    return;
                case "screen":
                    foreach (string line in Scene.Screen())
                        Console.WriteLine(line);
                    break;
                case "press":
                    if (words.Length < 2 || !Scene.Press(words[1]))
                        Console.WriteLine("nothing to press there");
                    break;
                case "type":
                    if (words.Length < 2 || !Scene.Type(words[1], words.Length > 2 ? words[2] : string.Empty))
                        Console.WriteLine("no input there");
                    break;
                case "wait":
                    double seconds;
                    // A missing or unparsable number is ignored silently. Zero or a negative value
                    // sets no delay.
                    if (words.Length > 1 && double.TryParse(words[1], out seconds))
                        waitUntil = clock.Elapsed.TotalSeconds + seconds;
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }
    }
}
