using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CALLAZA.Tests
{
    /// <summary>
    /// Starts the add-on as the README does (mono, first argument = host connection string) on a company file of its
    /// own, feeds the host console with command lines and returns everything the program printed.
    /// </summary>
    public sealed class AddOnProcess : IDisposable
    {
        public string Folder { get; private set; }
        public string CompanyFile { get { return Path.Combine(Folder, "company.db"); } }
        public string FiscalFolder { get { return Path.Combine(Folder, "FM"); } }
        /// <summary>Locale of the add-on's process (LANG), e.g. "sk_SK.UTF-8"; null: as the tests run.</summary>
        public string Locale { get; set; }

        public AddOnProcess()
        {
            Folder = Path.Combine(Path.GetTempPath(), "regpokladna-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        public static string ExePath
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "REGPOKLADNA.sln"))) dir = Path.GetDirectoryName(dir);
                return Path.Combine(dir, "src", "bin", "Debug", "CALLAZA.REGPOKLADNA.exe");
            }
        }

        /// <summary>Runs the add-on as user <paramref name="user"/> with the given console lines; returns its output.</summary>
        public string Run(string user, params string[] lines)
        {
            return Run(user, lines, null, null);
        }

        /// <summary>As Run; once the output shows <paramref name="marker"/>, calls <paramref name="then"/> (e.g. to change the
        /// device's settings while the program runs) and goes on with the lines <paramref name="rest"/>.</summary>
        public string Run(string user, string[] lines, string marker, Action then, params string[] rest)
        {
            var psi = new ProcessStartInfo("mono", "\"" + ExePath + "\" \"db=" + CompanyFile + ";user=" + user + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Folder
            };
            psi.EnvironmentVariables["CALLAZA_FM_DIR"] = FiscalFolder;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (Locale != null) psi.EnvironmentVariables["LANG"] = psi.EnvironmentVariables["LC_ALL"] = Locale;
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                var output = new StringBuilder();
                var read = Task.Run(() => { int c; while ((c = p.StandardOutput.Read()) >= 0) lock (output) output.Append((char)c); });
                Func<string> shown = () => { lock (output) return output.ToString(); };
                foreach (string line in lines) p.StandardInput.WriteLine(line);
                p.StandardInput.Flush();
                for (int i = 0; marker != null && i < 600 && !shown().Contains(marker); i++) Thread.Sleep(100);
                if (then != null) then();
                foreach (string line in rest) p.StandardInput.WriteLine(line);
                p.StandardInput.Close();
                if (!p.WaitForExit(60000)) { p.Kill(); throw new TimeoutException("add-on did not end:\n" + shown()); }
                read.Wait();
                return shown() + err.Result;
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
