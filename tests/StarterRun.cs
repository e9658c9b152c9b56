using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Siemens.SQLStarter.Tests
{
    /// <summary>
    /// One start of SQLStarter.exe through stubs/run-sqlstarter.sh, with its own Windows tree and registry
    /// and its control and OP files under an all-upper-case folder (the program upper-cases its arguments).
    /// </summary>
    public class StarterRun
    {
        public StarterRun(string controlFile)
        {
            Folder = NewUpperCaseFolder();
            WindowsTree = Path.Combine(Folder, "TREE");
            ControlFilePath = Path.Combine(Folder, "CONTROL.INI");
            OpFilePath = Path.Combine(Folder, "OP.INI");
            File.WriteAllText(ControlFilePath, controlFile);
            File.WriteAllText(OpFilePath, "[SETUPREQUESTS]\r\n");
        }

        public string Folder { get; private set; }

        public string WindowsTree { get; private set; }

        public string ControlFilePath { get; private set; }

        public string OpFilePath { get; private set; }

        public string OpFile
        {
            get { return File.ReadAllText(OpFilePath); }
        }

        /// <summary>The log that LogFile=[WindowsFolder]Starter.log names.</summary>
        public string Log
        {
            get { return File.ReadAllText(Path.Combine(WindowsTree, "Windows", "STARTER.LOG")); }
        }

        public static string NewUpperCaseFolder()
        {
            var folder = Path.Combine(Path.GetTempPath().ToUpperInvariant(), "SQLSTARTER" + Guid.NewGuid().ToString("N").ToUpperInvariant());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Runs the program with CONTROLFILE, /q, /OF and the given arguments; returns its exit code.</summary>
        public int Start(params string[] arguments)
        {
            var startInfo = new ProcessStartInfo(Path.Combine(FindRepositoryRoot(), "stubs", "run-sqlstarter.sh"))
            {
                Arguments = string.Join(" ", new[] { "CONTROLFILE=" + ControlFilePath, "/q", "/OF:" + OpFilePath }.Concat(arguments).Select(a => "\"" + a + "\"")),
                UseShellExecute = false
            };
            startInfo.EnvironmentVariables["SQLSTARTER_WINDOWS"] = WindowsTree;
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>A value of HKEY_LOCAL_MACHINE in this run's registry, or null.</summary>
        public string Registry(string key, string valueName)
        {
            var values = Path.Combine(WindowsTree, "registry", "LocalMachine", key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
            if (!File.Exists(values))
                return null;
            var value = XDocument.Load(values).Root.Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == valueName);
            return value == null ? null : value.Value;
        }

        private static string FindRepositoryRoot()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "stubs", "run-sqlstarter.sh")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }
    }
}
