/*
 * Starts the built app as a separate process on a throwaway data folder, feeds it commands on
 * standard input and checks the first page it prints. RunApp isolates each run through its own
 * documents folder and fixed time zone, and fails unless the app exits within two minutes and its
 * database file appears there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace MiniPOS.Tests.Start
{
    public class StartTests
    {
        /// <summary>Runs the app as `dotnet run` does, on a fresh data folder, with the screen reading the given commands.</summary>
        static string RunApp(string commands)
        {
            var data = Directory.CreateTempSubdirectory("minipos-start-").FullName;
            // Uses the host that runs the tests when set, otherwise dotnet from the path.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                ArgumentList = { "exec", Path.Combine(AppContext.BaseDirectory, "MiniPOS.Droid.dll") },
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = data,
            };
            start.Environment["XDG_DOCUMENTS_DIR"] = data;
            start.Environment["TZ"] = "Europe/Belgrade";
            using (var app = Process.Start(start))
            {
                app.StandardInput.Write(commands);
                // Closing input gives the app end of input after the commands.
                app.StandardInput.Close();
                // Reading starts before waiting for exit so a full output pipe cannot stall the
                // app.
                var screen = app.StandardOutput.ReadToEndAsync();
                Assert.True(app.WaitForExit(120000), "the app did not end");
                Assert.True(File.Exists(Path.Combine(data, "dldpos.db")), "the bundled database was not copied");
                return screen.Result;
            }
        }

        [Fact]
        public void FirstPageIsTheLoginPage()
        {
            var screen = RunApp("quit\n");

            var first = screen.Split('\n').First(l => l.StartsWith("== "));
            Assert.StartsWith("== LoginView:", first);
            // TrimEnd strips a trailing carriage return left by splitting on newline only.
            Assert.EndsWith("(modal) ==", first.TrimEnd());
        }
    }
}
