using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The stand-in keeps its chip in the working folder, and the window tests move it: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh working folder in which ftavrw.exe runs as a user runs it.
    /// </summary>
    internal sealed class WriterRun : IDisposable
    {
        public const string Flash16 = ":100000000C9434000C9446000C9446000C9446006A";
        public const string Eep4 = ":0400000001020304F2";
        public const string End = ":00000001FF";

        public static readonly string ExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ftavrw.exe");

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "ftavrw-test-" + Guid.NewGuid().ToString("N"));

        public string Output { get; private set; }
        public int ExitCode { get; private set; }

        public WriterRun()
        {
            Directory.CreateDirectory(Dir);
        }

        public string Write(string name, params string[] lines)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Runs ftavrw.exe with args and -w2, or with no argument at all when args is empty.
        /// </summary>
        public string Run(string args)
        {
            if (args != "") { args += " -w2"; }
            bool mono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo psi = new ProcessStartInfo(mono ? "mono" : ExePath, mono ? "\"" + ExePath + "\" " + args : args);
            psi.WorkingDirectory = Dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardInput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                // A closed input answers "Press any key." at once.
                p.StandardInput.Close();
                Output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000), "ftavrw.exe did not end");
                ExitCode = p.ExitCode;
            }
            return Output;
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
