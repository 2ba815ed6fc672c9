// Test harness: the backend replacement runs once as a child process (its console gives the captcha
// codes); each test runs the app from the player's start in a fresh AppDomain and data folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Backend derives from MarshalByRefObject, so each test's AppDomain gets a proxy to this one
    /// object and not a copy. The child process and the captcha map therefore stay in the runner's
    /// default domain and outlive every test.
    /// </summary>
    public sealed class Backend : MarshalByRefObject
    {
        /// <summary>
        /// There is one instance for the whole run. Start launches it lazily and later tests reuse
        /// it; Stop ends it when a test asks to run without the backend.
        /// </summary>
        public static readonly Backend Instance = new Backend();
        /// <summary>
        /// Maps a captcha uuid to the code the backend printed for it. The stdout reader thread
        /// writes it and Captcha reads it, so both lock it; a later line for the same uuid
        /// overwrites the earlier code.
        /// </summary>
        readonly Dictionary<string, string> captchas = new Dictionary<string, string>();
        Process process;

        /// <summary>
        /// A null lifetime service gives the remoting proxy an unlimited lease, so the proxy held
        /// inside a test domain does not expire during a slow test.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        static string ServerDll()
        {
            // Walks up from the test binaries' folder until it reaches the folder holding App.sln.
            // It then searches that folder's stubs/ApiServer/bin recursively and takes the most
            // recently written ApiServer.dll, so the newest build wins whichever configuration
            // produced it.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "App.sln"))) dir = dir.Parent;
            var found = Directory.GetFiles(Path.Combine(dir.FullName, "stubs", "ApiServer", "bin"), "ApiServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault();
            return found ?? throw new FileNotFoundException("build stubs/ApiServer first");
        }

        public void Start()
        {
            // Start does nothing while a process is running, and the lock makes a concurrent
            // caller wait until the first caller has seen the ready line.
            lock (this)
            {
                if (process != null) return;
                // The stdout handler sets this when the server prints its ready line.
                var ready = new ManualResetEventSlim();
                // bash stops the server once our end of its stdin closes, also when the test run dies
                var start = new ProcessStartInfo("bash", "-c 'dotnet \"$0\" & read -r _; kill $!; wait' \"" + ServerDll() + "\"")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                // The DLL path reaches bash as $0. The script starts dotnet on it in the
                // background and then blocks in read until stdin closes.
                process = Process.Start(start);
                // Each stdout line is checked for the ready marker and for the three-word form
                // "captcha <uuid> <code>", which is stored in captchas; other lines are ignored.
                // Null Data marks the end of the stream.
                process.OutputDataReceived += (s, e) =>
                {
                    if (e.Data == null) return;
                    if (e.Data == "ApiServer ready") ready.Set();
                    var words = e.Data.Split(' ');
                    if (words.Length == 3 && words[0] == "captcha") lock (captchas) captchas[words[1]] = words[2];
                };
                // Stderr is redirected and read but discarded; reading it keeps the child from
                // blocking on a full pipe.
                process.ErrorDataReceived += (s, e) => { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // Stopping on runner exit closes the server's stdin, which makes the bash script
                // kill the server.
                AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
                // The runner waits up to 60 seconds for the ready line before failing with this
                // exception.
                if (!ready.Wait(60000)) throw new Exception("the backend replacement did not start");
            }
        }

        public void Stop()
        {
            lock (this)
            {
                if (process == null) return;
                // Closing stdin ends the script's read, so it kills the server and waits for it.
                // WaitForExit then blocks until bash itself exits, and clearing process lets a
                // later Start launch a fresh server.
                process.StandardInput.Close();
                process.WaitForExit();
                process = null;
            }
        }

        /// <summary>
        /// Returns null for a null or unknown uuid instead of throwing, so callers can poll until
        /// the code appears.
        /// </summary>
        public string Captcha(string uuid) { lock (captchas) return uuid != null && captchas.ContainsKey(uuid) ? captchas[uuid] : null; }
    }

    public static class App
    {
        /// <summary>
        /// Each call gives a new path under the temp folder's app-tests directory; the folder is
        /// not created here.
        /// </summary>
        public static string NewDataFolder() { return Path.Combine(Path.GetTempPath(), "app-tests", Guid.NewGuid().ToString("N")); }

        /// <summary>
        /// Runs the scenario (a lambda that captures nothing) inside a fresh app: the player's Boot, the first
        /// frames, then the scenario; an exception there, or one thrown by the app's scripts, fails the test.
        /// </summary>
        public static void Run(Action scenario, bool backend = true, string version = Player.Program.AppVersion, string data = null)
        {
            // A test with backend false gets the server stopped, and the next test with backend
            // true starts it again.
            if (backend) Backend.Instance.Start(); else Backend.Instance.Stop();
            // A fresh domain per test means the app's static state starts empty each time and is
            // thrown away with the unload.
            var domain = AppDomain.CreateDomain("app", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            // SetData values cross the domain boundary. The scenario delegate is serialized, which
            // is why it must capture nothing, while Backend crosses as a proxy.
            domain.SetData("scenario", scenario);
            domain.SetData("data", data ?? NewDataFolder());
            domain.SetData("version", version);
            domain.SetData("backend", Backend.Instance);
            // DoCallBack runs Inside in the new domain and returns when the scenario ends. Inside
            // catches everything, so a failure comes back only as the "error" string.
            domain.DoCallBack(Inside);
            var error = (string)domain.GetData("error");
            // A domain that refuses to unload is ignored, so that failure cannot hide the
            // scenario's own result.
            try { AppDomain.Unload(domain); } catch (CannotUnloadAppDomainException) { }
            if (error != null) throw new Xunit.Sdk.XunitException(error);
        }

        /// <summary>
        /// Runs inside the test domain and reads back the inputs that Run stored as domain data.
        /// </summary>
        static void Inside()
        {
            var d = AppDomain.CurrentDomain;
            try
            {
                // Sets the backend proxy before Boot, so UI.Captcha can reach it from the first
                // login screen.
                UI.backend = (Backend)d.GetData("backend");
                EngineHost.PrintLog = false;
                Player.Program.Boot((string)d.GetData("data"), (string)d.GetData("version"));
                // Settle after Boot lets the first frames run before the scenario looks at the
                // screen.
                EngineHost.Settle();
                ((Action)d.GetData("scenario"))();
                // Script errors that the engine host collected without throwing still fail the
                // test, even after the scenario's own asserts pass.
                if (EngineHost.Errors.Count > 0) throw new Exception("the app's scripts threw:\n" + string.Join("\n", EngineHost.Errors));
            }
            catch (Exception e)
            {
                // The failure is kept as text, which returns to the runner's domain as a plain
                // string, stack trace included.
                d.SetData("error", e.ToString());
            }
        }
    }

    /// <summary>What a test does to the running app (inside its AppDomain), as a user would.</summary>
    public static class UI
    {
        /// <summary>
        /// Proxy to the runner's Backend, set by App.Inside in each fresh domain.
        /// </summary>
        internal static Backend backend;

        public static string Screen { get { return EngineHost.Screen(); } }
        /// <summary>
        /// Each input is followed by Settle, so the next assert sees the app after it has reacted;
        /// Wait instead runs the engine for a fixed time.
        /// </summary>
        public static void Click(string path) { EngineHost.Click(path); EngineHost.Settle(); }
        public static void Type(string path, string text) { EngineHost.Type(path, text); EngineHost.Settle(); }
        public static void Drag(string path, float dx, float dy) { EngineHost.Drag(path, dx, dy); EngineHost.Settle(); }
        public static void Wait(float seconds) { EngineHost.Run(seconds); }

        public static bool Has(string path)
        {
            // This relies on EngineHost.Find throwing ArgumentException for a missing path; any
            // other exception still propagates.
            try { EngineHost.Find(path); return true; }
            catch (ArgumentException) { return false; }
        }

        /// <summary>The text of the Text or InputField at path.</summary>
        public static string Text(string path)
        {
            // An InputField wins over a Text on the same object.
            var go = EngineHost.Find(path);
            var input = go.GetComponent<UnityEngine.UI.InputField>();
            return input != null ? input.text : go.GetComponent<UnityEngine.UI.Text>().text;
        }

        public static void WaitFor(string text, float timeout = 15)
        {
            // Polls the screen dump for a substring for up to timeout seconds (15 by default) and
            // puts the whole dump into the failure message.
            if (!EngineHost.WaitUntil(() => Screen.Contains(text), timeout))
                throw new Exception("the screen never showed '" + text + "':\n" + Screen);
        }

        public static void WaitGone(string text, float timeout = 15)
        {
            if (!EngineHost.WaitUntil(() => !Screen.Contains(text), timeout))
                throw new Exception("the screen still shows '" + text + "':\n" + Screen);
        }

        /// <summary>The uuid of the captcha the login screen holds.</summary>
        public static string CaptchaUuid()
        {
            var login = EngineHost.Find("Login").GetComponent<LoginController>();
            // Reads the private instance field uuid by reflection, so renaming that field breaks
            // this at run time, not at compile time.
            return (string)typeof(LoginController).GetField("uuid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(login);
        }

        /// <summary>The code of that captcha, as the backend printed it.</summary>
        public static string Captcha()
        {
            string uuid = CaptchaUuid(), code = null;
            // Polls for up to 5 seconds because the code reaches captchas through the server's
            // output stream, on a separate reader thread.
            EngineHost.WaitUntil(() => (code = backend.Captcha(uuid)) != null, 5);
            return code ?? throw new Exception("no captcha printed for " + uuid);
        }

        /// <summary>Fills the login form, ticks the agreement and presses login.</summary>
        public static void SignIn(string user, string password)
        {
            Type("Login/UserInput", user);
            Type("Login/PassWordInput", password);
            Type("Login/CodeInput", Captcha());
            // The toggle is clicked only when it is off, since clicking a ticked toggle would
            // untick it.
            if (!EngineHost.Find("Login/AgreeToggle").GetComponent<UnityEngine.UI.Toggle>().isOn) Click("Login/AgreeToggle");
            Click("Login/btn");
        }

        /// <summary>Signs in and waits for the main screen.</summary>
        public static void Login(string user, string password)
        {
            SignIn(user, password);
            // Success means Main/UserId exists and shows non-empty text within 15 seconds. The
            // Settle afterwards lets the main screen finish its pending frames.
            if (!EngineHost.WaitUntil(() => Has("Main/UserId") && Text("Main/UserId") != "", 15))
                throw new Exception(user + " did not reach the main screen:\n" + Screen);
            EngineHost.Settle();
        }
    }
}
