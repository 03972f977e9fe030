/*
 * Runs the stub story server and the host app as separate dotnet child processes for end-to-end
 * tests. The constructor starts the server on this instance's loopback Url and polls it until it
 * answers. Run then starts the host against the same Url with the command script on standard
 * input, and splits what it prints into screens. Both programs are found by walking up from the
 * test output to the solution folder and taking the newest built dll. Dispose stops the server and
 * deletes the data folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using SelroTia.Host;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SelroTia.Tests
{
    // Runs the story server on a free local port and the app as its users do: SelroTia.Host as a child process
    // with a command script on its input, its own data folder and LANG.
    sealed class Phone : IDisposable
    {
        static readonly string s_root = FindRoot(AppContext.BaseDirectory);
        static readonly HttpClient s_client = new HttpClient();
        readonly Process m_server;

        /// <summary>
        /// The port is picked once per instance, so the server and every Run of one Phone share the
        /// same address.
        /// </summary>
        public string Url { get; set; } = "http://127.0.0.1:" + FreePort();
        public string Data { get; set; } = Directory.CreateTempSubdirectory("selrotia").FullName;
        public string Lang { get; set; } = "ja_JP.UTF-8";
        public string Errors { get; private set; }

        public Phone(string admins = null, bool serve = true)
        {
            if (!serve)
                return;
            // The admins value is passed through as extra server arguments only when it is given.
            m_server = Start(Dll("stubs/StoryServer"), "--urls " + Url + (admins == null ? "" : " --admins " + admins));
            // Polls at most 100 times, 200 ms apart (about 20 seconds), until get_data returns
            // JSON that starts with an id field. Post returns an empty string while nothing is
            // listening, so those tries count as not ready. If the server never answers, the
            // constructor still returns without an error.
            for (var i = 0; i < 100 && !Post("/other/get_data", "{\"type\":1}").StartsWith("{\"id\""); i++)
                Thread.Sleep(200);
        }

        // The screens the app printed: [0] after the start, [i] after the i-th command.
        public string[] Run(params string[] commands)
        {
            using var process = Start(Dll("host/SelroTia.Host"), Url, process =>
            {
                process.Environment["XDG_DATA_HOME"] = Data;
                process.Environment["LANG"] = Lang;
                process.Environment.Remove("LC_ALL");
            });
            // Standard error is drained asynchronously before input is written and output is read,
            // so neither redirected pipe can fill up and stall the child.
            var errors = process.StandardError.ReadToEndAsync();
            // The trailing quit makes the host exit, and closing input sends end-of-file, so the
            // ReadToEnd on output can finish.
            process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Errors = errors.Result;
            // Multiline makes ^ match after each newline, so the output is cut at every line that
            // begins with the "> " prompt.
            return Regex.Split(output, "^> ", RegexOptions.Multiline);
        }

        public string Post(string path, string json)
        {
            try
            {
                // Blocking on .Result wraps failures such as a refused connection in
                // AggregateException, which is turned into an empty string below.
                var response = s_client.PostAsync(Url + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
                return response.Content.ReadAsStringAsync().Result;
            }
            catch (AggregateException)
            {
                return string.Empty;
            }
        }

        public static string InheritingCode(string screen)
        {
            // Takes the first non-space token on a "Label:" line that comes two lines after a line
            // containing "InheritingCodeLabel)". Returns an empty string when nothing matches.
            return Regex.Match(screen, @"InheritingCodeLabel\).*\n.*\n\s*Label: (\S+)").Groups[1].Value;
        }

        public static int FreePort()
        {
            // Port 0 lets the operating system choose an unused port; stopping the listener
            // releases it so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Sets up this process as the host does, for the tests that run the app in the test process.
        public static string InProcess()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("selrotia").FullName);
            DependencyService.Register<IPlatformInfo, PlatformInfo>();
            return new PlatformInfo().FilePath;
        }

        public void Dispose()
        {
            if (m_server != null)
            {
                // Kill(true) ends the whole process tree started through dotnet, and the wait
                // makes sure it has exited before the folder is deleted.
                m_server.Kill(true);
                m_server.WaitForExit();
            }
            Directory.Delete(Data, true);
        }

        static string FindRoot(string folder)
        {
            // Recurses to the parent folder until SelroTia.sln is found. Past the root,
            // GetDirectoryName yields null and Path.Combine throws.
            return File.Exists(Path.Combine(folder, "SelroTia.sln")) ? folder : FindRoot(Path.GetDirectoryName(folder));
        }

        static string Dll(string project)
        {
            var name = Path.GetFileName(project) + ".dll";
            // Searches every configuration and framework folder under bin and takes the most
            // recently written dll. First throws if the project was never built.
            return Directory.GetFiles(Path.Combine(s_root, project, "bin"), name, SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).First();
        }

        static Process Start(string dll, string arguments, Action<ProcessStartInfo> setup = null)
        {
            // The dll path is quoted so that folders with spaces still pass as one argument.
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + arguments)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            setup?.Invoke(info);
            return Process.Start(info);
        }
    }
}
