/*
 * Parses the game, the mode and an optional seat count from the arguments, loads the game through
 * SceneLoader, then reads commands one line at a time from a file or standard input. Each line's
 * first word picks an action on EngineHost, GameServerRelay or the root's control component, and
 * after each known command one frame runs and any scene change is printed. Blank lines and lines
 * starting with # are skipped; quit or the end of input ends the run with exit code 0.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: `dotnet run --project examples/Play -- Game mode [players] [commands-file]`. Loads the game as the host would and
/// reads commands from the file or standard input: recv, click, press, drag, act, wait, show, quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Exit code 2 marks bad usage, 1 a failed load.
        if (args.Length < 2)
        {
            Console.WriteLine("usage: Play <Game> <mode> [players] [commands-file]   modes: " + string.Join(", ", SceneLoader.Modes));
            return 2;
        }
        // The room's size, as the hall's room choice gives it: a number after the mode (three seats if none).
        int players = 3, file = 2;
        // A numeric third argument is the seat count and moves the commands file to the fourth:
        // "Uno single 4 cmds.txt" gives four seats, while "Uno single cmds.txt" keeps three seats
        // and reads the file from the third.
        if (args.Length > 2 && int.TryParse(args[2], out int seats))
        {
            players = seats;
            file = 3;
        }
        GameObject root = SceneLoader.Load(args[0], args[1], out string error, players);
        if (root == null)
        {
            Console.WriteLine(error);
            return 1;
        }
        Console.WriteLine("loaded " + args[0] + " " + args[1]);
        TextReader input = args.Length > file ? new StreamReader(args[file]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            if (line == "quit")
                break;
            Run(root, line);
        }
        return 0;
    }

    static void Run(GameObject root, string line)
    {
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        // Taken before the command so a scene change it causes shows up after the frame.
        string scene = EngineHost.LoadedScene;
        switch (command)
        {
            case "recv":
                GameServerRelay.Deliver(rest);
                break;
            case "click":
                if (!EngineHost.Click(rest))
                    Console.WriteLine("nothing to click at " + rest);
                break;
            case "press":
                // The last space splits target from number: "Panel Ok 1.5" gives the target "Panel
                // Ok" and 1.5.
                int at = rest.LastIndexOf(' ');
                if (at < 0 || !EngineHost.Press(rest.Substring(0, at), float.Parse(rest.Substring(at + 1))))
                    Console.WriteLine("nothing to press at " + rest);
                break;
            case "drag":
                string[] drag = rest.Split(' ');
                // The last two words are the numbers and the rest is rejoined as the target: "A B
                // 10 20" gives "A B", 10 and 20.
                if (drag.Length < 3 || !EngineHost.Drag(string.Join(" ", drag, 0, drag.Length - 2), float.Parse(drag[drag.Length - 2]), float.Parse(drag[drag.Length - 1])))
                    Console.WriteLine("nothing to drag at " + rest);
                break;
            case "act":
                // The player's action as the game's client hands it to its control's SendMsg (Alvara games).
                foreach (MonoBehaviour control in root.GetComponents<MonoBehaviour>())
                {
                    // Only the first component with a one-string SendMsg, public or not, gets the
                    // action; with none, nothing is sent.
                    MethodInfo send = control.GetType().GetMethod("SendMsg", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
                    if (send != null)
                    {
                        send.Invoke(control, new object[] { rest });
                        break;
                    }
                }
                break;
            case "wait":
                EngineHost.Step(float.Parse(rest));
                break;
            case "show":
                Console.Write(EngineHost.Show(rest.Length == 0 ? null : rest));
                break;
            default:
                Console.WriteLine("unknown command: " + command + " (recv, click, press, drag, act, wait, show, quit)");
                // Returning here skips the frame step.
                return;
        }
        EngineHost.Frame();
        if (EngineHost.LoadedScene != scene)
            Console.WriteLine("scene " + EngineHost.LoadedScene);
    }
}
