/*
 * Shared scaffolding for the Quarivel tests. It provides an isolated temp tree whose HOME, TMPDIR
 * and XDG_DATA_HOME are handed to programs run under mono. Helpers compile tiny argument-logging
 * exes with CodeDom and pack them into nupkgs with NuGet. Feed is a loopback HTTP server that
 * serves a folder and can write a RELEASES manifest for it. A test creates a Sandbox, builds
 * packages and exes inside it, may start a Feed over one of its folders, runs a program through
 * Run and then inspects what was written; disposing deletes the whole tree.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.CSharp;
using NuGet;

namespace Quarivel.Tests
{
    /// <summary>
    /// A temp folder with its own HOME (Mono's registry, Local AppData) and TMPDIR, where the programs run under
    /// mono as a user would start them.
    /// </summary>
    public sealed class Sandbox : IDisposable
    {
        /// <summary>
        /// The test assembly's output folder; the tests copy the built Quarivel programs and
        /// libraries from here.
        /// </summary>
        public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;

        public Sandbox()
        {
            // A fresh GUID folder per sandbox keeps separate tests from sharing files.
            Root = Path.Combine(Path.GetTempPath(), "qt-" + Guid.NewGuid().ToString("N"));
            // Home, Temp and DataHome are computed from Root, so Root must be assigned before this
            // loop.
            foreach (var dir in new[] { Home, Temp, DataHome }) Directory.CreateDirectory(dir);
        }

        public string Root { get; }
        public string Home => Path.Combine(Root, "home");
        public string Temp => Path.Combine(Root, "tmp");
        public string DataHome => Path.Combine(Root, "data");

        /// <summary>
        /// Joins Root with the parts and creates the folder with any missing parents. For example,
        /// Dir("install", "app-1.9.0") makes both folders, and Path.GetDirectoryName of the result
        /// gives the install folder.
        /// </summary>
        public string Dir(params string[] parts)
        {
            var dir = Path.Combine(new[] { Root }.Concat(parts).ToArray());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Mono's registry stores each key as a folder with lowercase names holding values.xml;
        /// this reads the named key under the current user's Uninstall key.
        /// </summary>
        public string UninstallValuesXml(string keyName) =>
            File.ReadAllText(Path.Combine(Home, ".mono/registry/CurrentUser/software/microsoft/windows/currentversion/uninstall", keyName.ToLowerInvariant(), "values.xml"));

        /// <summary>Runs exe under mono; returns exit code, stdout and stderr.</summary>
        public (int Code, string Out) Run(string exe, string args, string workingDir = null)
        {
            // The exe path is quoted so paths with spaces survive; args is appended as given, so
            // callers quote their own values.
            var info = new ProcessStartInfo("mono", $"\"{exe}\" {args}")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
                WorkingDirectory = workingDir ?? Root,
            };
            // Pointing these three variables into the sandbox keeps Mono's registry, temp files
            // and per-user app data out of the real user profile.
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["TMPDIR"] = Temp;
            info.EnvironmentVariables["XDG_DATA_HOME"] = DataHome;
            using (var process = Process.Start(info))
            {
                // stderr is read asynchronously while stdout is read to the end; reading both
                // synchronously could block once the unread pipe's buffer fills.
                var stderr = process.StandardError.ReadToEndAsync();
                var stdout = process.StandardOutput.ReadToEnd();
                // Waits at most 60 seconds and throws InvalidOperationException on timeout; the
                // returned output is stdout followed by stderr.
                Assert(process.WaitForExit(60000), "timed out: " + exe);
                return (process.ExitCode, stdout + stderr.Result);
            }
        }

        public static bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            // Checks every 100 ms, so the default of 30 seconds allows up to 300 checks; the final
            // check after the loop gives the result, so a condition that becomes true during the
            // last sleep still counts.
            for (var i = 0; i < seconds * 10 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        /// <summary>
        /// A small exe that appends its arguments (joined by |) to args.txt beside it. The aware one answers Quarivel's verbs
        /// through EventManager and then appends "ran".
        /// </summary>
        public static void CompileExe(string path, string version, bool aware)
        {
            // Interpolated verbatim string: doubled braces are literal braces and doubled quotes
            // are literal quotes. The version becomes the AssemblyVersion, which tests read back
            // with AssemblyName. Each run appends one line of arguments joined by "|", so an
            // install followed by a first run leaves "install" and "firstrun" on separate lines.
            var source = $@"[assembly: System.Reflection.AssemblyVersion(""{version}"")]
static class P {{ static void Main(string[] a) {{
  var log = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, ""args.txt"");
  System.IO.File.AppendAllText(log, string.Join(""|"", a) + ""\n"");
  {(aware ? @"Quarivel.EventManager.HandleEvents(new Quarivel.Events.InstallEvent(), new Quarivel.Events.FirstRunEvent(), new Quarivel.Events.UpdateEvent(), new Quarivel.Events.UninstallEvent());
  System.IO.File.AppendAllText(log, ""ran\n"");" : "")}
}} }}";
            var parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = path };
            // Only the aware exe references Quarivel.dll; at run time it needs that dll beside it,
            // which BuildAppNupkg packs next to App.exe.
            if (aware) parameters.ReferencedAssemblies.Add(Path.Combine(BinDir, "Quarivel.dll"));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            // A failed compile throws with every compiler error listed, one per line.
            Assert(!result.Errors.HasErrors, string.Join("\n", result.Errors.Cast<CompilerError>()));
        }

        /// <summary>A nupkg holding the given files (package path → source file).</summary>
        public static void BuildNupkg(string path, string id, string version, IDictionary<string, string> files)
        {
            // The package is given an id, a version, a description and one author, the fields a
            // NuGet manifest requires.
            var builder = new PackageBuilder { Id = id, Version = new SemanticVersion(version), Description = id };
            builder.Authors.Add("tests");
            // Each key is the path inside the package and each value is the file on disk.
            foreach (var file in files) builder.Files.Add(new PhysicalPackageFile { SourcePath = file.Value, TargetPath = file.Key });
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path)) builder.Save(stream);
        }

        /// <summary>An app package: the aware App.exe with the Quarivel libraries, icon.ico, and quarivel/ helpers.</summary>
        public string BuildAppNupkg(string dir, string version, IDictionary<string, string> quarivelFiles = null)
        {
            // Sources go in a per-version folder, so building several versions doesn't overwrite
            // one App.exe with another.
            var src = Dir("src-" + version);
            CompileExe(Path.Combine(src, "App.exe"), version, true);
            // icon.ico holds placeholder text; the tests only look for its path.
            File.WriteAllText(Path.Combine(src, "icon.ico"), "icon");
            var files = new Dictionary<string, string>
            {
                ["App.exe"] = Path.Combine(src, "App.exe"), ["icon.ico"] = Path.Combine(src, "icon.ico"),
                ["Quarivel.dll"] = Path.Combine(BinDir, "Quarivel.dll"), ["Quarivel.Shared.dll"] = Path.Combine(BinDir, "Quarivel.Shared.dll"),
            };
            // Extra files go under quarivel/ in the package; the updater tests use this to ship
            // newer helper exes.
            foreach (var file in quarivelFiles ?? new Dictionary<string, string>()) files["quarivel/" + file.Key] = file.Value;
            // The App.<version>.nupkg name is the one the packages and pruning tests expect.
            var nupkg = Path.Combine(dir, $"App.{version}.nupkg");
            BuildNupkg(nupkg, "App", version, files);
            return nupkg;
        }

        /// <summary>Copies a program and every dll it may load from the test's bin folder.</summary>
        public static void CopyProgram(string exeName, string destDir, string destExeName)
        {
            Directory.CreateDirectory(destDir);
            // Every dll is copied, overwriting existing ones. The exe is then copied under its new
            // name, and its .config follows under the matching new name, because the runtime pairs
            // a config with its exe by file name.
            foreach (var dll in Directory.GetFiles(BinDir, "*.dll")) File.Copy(dll, Path.Combine(destDir, Path.GetFileName(dll)), true);
            File.Copy(Path.Combine(BinDir, exeName), Path.Combine(destDir, destExeName), true);
            if (File.Exists(Path.Combine(BinDir, exeName + ".config")))
                File.Copy(Path.Combine(BinDir, exeName + ".config"), Path.Combine(destDir, destExeName + ".config"), true);
        }

        /// <summary>
        /// Throws InvalidOperationException with the message when the condition is false.
        /// </summary>
        static void Assert(bool condition, string message)
        {
            if (!condition) throw new InvalidOperationException(message);
        }

        public void Dispose()
        {
            // Deleting can fail while a started process still holds files; these two exception
            // types are swallowed so cleanup doesn't fail the test.
            try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    /// <summary>Serves the files of a folder on http://127.0.0.1:&lt;free port&gt;/ (GET and HEAD).</summary>
    public sealed class Feed : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _dir;

        public Feed(string dir)
        {
            _dir = dir;
            // Starting a TcpListener on port 0 asks the OS for a free port; the port is released
            // and then claimed by the HttpListener prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Requests are handled on a background thread, which doesn't keep the test process
            // alive.
            new Thread(_Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }

        void _Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and that ends the serving
                // thread.
                try { context = _listener.GetContext(); } catch (Exception) { return; }
                // The URL path maps directly onto the folder, so /RELEASES and /App.2.0.0.nupkg
                // serve those files; a missing file gets a 404 with no body.
                var path = Path.Combine(_dir, context.Request.Url.AbsolutePath.TrimStart('/'));
                if (!File.Exists(path)) context.Response.StatusCode = 404;
                else
                {
                    var bytes = File.ReadAllBytes(path);
                    // The length is set for HEAD too, so a HEAD answer reports the size without
                    // sending the body.
                    context.Response.ContentLength64 = bytes.Length;
                    if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            }
        }

        /// <summary>Writes RELEASES listing each nupkg of the folder (its SHA1 unless one is given).</summary>
        public void WriteManifest(string sha1 = null, int requiredDotNetFramework = 0) =>
            File.WriteAllText(Path.Combine(_dir, "RELEASES"), "[" + string.Join(",", Directory.GetFiles(_dir, "*.nupkg").Select(nupkg =>
                $"{{\"Version\":\"{new ZipPackage(nupkg).Version}\",\"SHA1\":\"{sha1 ?? Shared.Encryption.CalculateSHA1(nupkg)}\"," +
                $"\"NupkgFileSourceLocation\":\"{Url}{Path.GetFileName(nupkg)}\",\"RequiredDotNetFramework\":{requiredDotNetFramework}}}")) + "]");

        /// <summary>
        /// Closing the listener makes the serving thread's GetContext throw, so the thread exits.
        /// </summary>
        public void Dispose() => _listener.Close();
    }
}
