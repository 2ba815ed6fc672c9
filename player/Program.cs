// The start of the app here: does the Unity player's part on the engine stand-in. It registers the
// scenes, sets the data folder and app version, runs frames and takes typed commands on stdin.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Runs the app without a window: Main reads the flags, Boot sets EngineHost up, and one loop
    /// then runs frames while idle and passes each stdin line to Run.
    /// </summary>
    public static class Program
    {
        /// <summary>The version this build of the app says it is (Application.version).</summary>
        public const string AppVersion = "1.0.0";

        /// <summary>
        /// Printed to stderr at start, and added to the error for an unknown command.
        /// </summary>
        const string Help = "commands: screen | click PATH | type PATH TEXT | toggle PATH | drag PATH DX DY | press PATH | release PATH | pick FILE | wait SECONDS | quit";

        /// <summary>Sets up the player: settings and the app's two scenes ("start" first, then "main").</summary>
        public static void Boot(string dataPath, string version)
        {
            EngineHost.DataPath = dataPath;
            EngineHost.Version = version;
            // Resources are looked up beside the assembly that holds OpeningInitial, not under the
            // data folder.
            EngineHost.ResourcesPath = Path.Combine(Path.GetDirectoryName(typeof(OpeningInitial).Assembly.Location), "Resources");
            // Each scene is a builder that runs when the scene loads: it makes the 750x1334 canvas
            // first, then adds the scene's root component.
            EngineHost.RegisterScene("start", () =>
            {
                Canvas("Canvas");
                new GameObject("OpeningInitial").AddComponent<OpeningInitial>();
            });
            EngineHost.RegisterScene("main", () =>
            {
                Canvas("Canvas");
                new GameObject("MainInit").AddComponent<MainInit>();
            });
            EngineHost.LoadScene("start");
        }

        static void Canvas(string name)
        {
            var canvas = new GameObject(name).AddComponent<Canvas>();
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(750, 1334);
        }

        public static int Main(string[] args)
        {
            // UTF8Encoding(false) writes no byte-order mark, so stdout carries only screen text.
            Console.OutputEncoding = new UTF8Encoding(false);
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "app-player");
            string version = AppVersion;
            // Flags are read in pairs. A trailing flag with no value is ignored, so '--data' alone
            // keeps the default folder, while any unknown flag prints usage and exits with code 2.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
                else if (args[i] == "--version") version = args[i + 1];
                else { Console.Error.WriteLine("usage: Player.exe [--data DIR] [--version X.Y.Z]"); return 2; }
            }
            Boot(data, version);
            EngineHost.Settle();

            var lines = new BlockingCollection<string>();
            var stdin = new StreamReader(Console.OpenStandardInput(), Encoding.UTF8);
            // Reading stdin on its own thread lets the main loop keep running frames. At end of
            // input CompleteAdding ends that loop, and IsBackground lets the process exit while
            // ReadLine still blocks.
            new Thread(() => { string l; while ((l = stdin.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            // The '> ' prompt appears only on a terminal, so piped input gets plain output.
            bool prompt = !Console.IsInputRedirected;
            Console.Error.WriteLine(Help);
            if (prompt) Console.Write("> ");
            while (!lines.IsCompleted)
            {
                string line;
                // If no line arrives within 15 ms, one frame runs, so idle time moves the game
                // forward in steps of about 15 ms.
                if (!lines.TryTake(out line, 15)) { EngineHost.Frame(); continue; }
                line = line.Trim();
                if (line == "quit") break;
                if (line != "")
                {
                    // A failing command only prints 'error: ' and its message to stdout, and the
                    // loop carries on.
                    try { Run(line); }
                    catch (Exception e) { Console.WriteLine("error: " + e.Message); }
                }
                if (prompt) Console.Write("> ");
            }
            return 0;
        }

        static void Run(string line)
        {
            // Only the first space splits the command from its argument text; words splits that
            // text on runs of spaces and is used by drag.
            var parts = line.Split(new[] { ' ' }, 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                // screen, pick and wait return at once; every other command falls through to
                // Settle.
                case "screen": Console.Write(EngineHost.Screen()); return;
                case "click": EngineHost.Click(rest); break;
                case "toggle": EngineHost.Toggle(rest); break;
                case "press": EngineHost.Press(rest); break;
                case "release": EngineHost.Release(rest); break;
                case "type":
                    int space = rest.IndexOf(' ');
                    // The path ends at the first space and the rest is typed as it stands: 'type
                    // Canvas/Name Ann Lee' gives the path 'Canvas/Name' and the text 'Ann Lee'.
                    // With no space, the text is empty.
                    EngineHost.Type(space < 0 ? rest : rest.Substring(0, space), space < 0 ? "" : rest.Substring(space + 1));
                    break;
                case "drag":
                    if (words.Length != 3) throw new ArgumentException("drag PATH DX DY");
                    // Invariant culture parses '2.5' the same under any locale; a bad number
                    // throws and is reported by Main.
                    EngineHost.Drag(words[0], float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "pick":
                    if (!File.Exists(rest)) throw new ArgumentException("no file '" + rest + "'");
                    EngineHost.PickedFile = Path.GetFullPath(rest);
                    return;
                case "wait": EngineHost.Run(float.Parse(rest, CultureInfo.InvariantCulture)); return;
                default: throw new ArgumentException("unknown command '" + parts[0] + "'; " + Help);
            }
            EngineHost.Settle();
        }
    }
}
