using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

// Each start runs its own xvfb-run -a, which races for a display number when two start at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Siemens.SQLStarter.Tests
{
    /// <summary>
    /// Starts of SQLStarter.exe through stubs/run-sqlstarter.sh on one Windows tree and registry of their own, with the
    /// control and OP files under an all-upper-case folder (the program upper-cases its arguments).
    /// </summary>
    public class StarterRun
    {
        public StarterRun()
        {
            // Every run gets its own folder, so the Windows tree, registry, control file and OP
            // file are never shared between runs.
            Folder = NewUpperCaseFolder();
            WindowsTree = Path.Combine(Folder, "TREE");
            OpFileRequests = "";
        }

        public string Folder { get; private set; }

        public string WindowsTree { get; private set; }

        /// <summary>The boot drive whose free space the program checks (default: the tree).</summary>
        public string SystemDrive { get; set; }

        /// <summary>Lines of the OP file's [SETUPREQUESTS] section for the next start.</summary>
        public string OpFileRequests { get; set; }

        /// <summary>The OP file of the last start.</summary>
        public string OpFile
        {
            get { return File.ReadAllText(Path.Combine(Folder, "OP.INI")); }
        }

        /// <summary>The log of the last start (LogFile=[WindowsFolder]Starter.log).</summary>
        public string Log
        {
            get { return File.ReadAllText(Path.Combine(WindowsTree, "Windows", "STARTER.LOG")); }
        }

        public static string NewUpperCaseFolder()
        {
            // The whole path is upper case, with "N" giving a Guid without hyphens. An argument
            // the program upper-cases still names the same file.
            var folder = Path.Combine(Path.GetTempPath().ToUpperInvariant(), "SQLSTARTER" + Guid.NewGuid().ToString("N").ToUpperInvariant());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string RepositoryRoot()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries to the folder that holds stubs/run-sqlstarter.sh.
            // Above the root, GetDirectoryName gives null and Path.Combine throws.
            while (!File.Exists(Path.Combine(folder, "stubs", "run-sqlstarter.sh")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }

        /// <summary>A control file asking for instance SIMATIC of the given type (32-bit when x86 is True), with more [SetupRequests] lines.</summary>
        public static string ControlFile(string type, string setupFile, string requests = "", string features = "SQLENGINE", string x86 = "False")
        {
            // The extra requests come before [OPTIONS], so they land in [SetupRequests]. Each one
            // must end with "\r\n". X86 is written with quotes.
            return "[SetupRequests]\r\nType=" + type + "\r\nSetupFile=" + setupFile + "\r\nLogFile=[WindowsFolder]Starter.log\r\n" + requests +
                "[OPTIONS]\r\nAction=Install\r\nInstanceName=SIMATIC\r\nInstanceId=SIMATIC\r\nFeatures=" + features + "\r\nX86=\"" + x86 + "\"\r\nIAcceptSqlServerLicenseTerms=True\r\n";
        }

        /// <summary>A copy of the setup stand-in in a folder of its own, with its media.ini; returns the setup.exe path.</summary>
        public string Media(string name, string version, string edition, string servicePack = "0", string more = "")
        {
            var folder = Path.Combine(Folder, "MEDIA", name);
            Directory.CreateDirectory(folder);
            // The copy overwrites any earlier one, so a media name can be reused within a run. The
            // extra media.ini lines in "more" must end with "\r\n".
            File.Copy(Path.Combine(RepositoryRoot(), "stubs", "SetupStandIn", "bin", "Debug", "net48", "setup.exe"), Path.Combine(folder, "setup.exe"), true);
            File.WriteAllText(Path.Combine(folder, "media.ini"), "[Media]\r\nVersion=" + version + "\r\nEdition=" + edition + "\r\nSP=" + servicePack + "\r\n" + more);
            return Path.Combine(folder, "setup.exe");
        }

        /// <summary>Runs the program on the control file with CONTROLFILE, /q, /OF and the given arguments; returns its exit code.</summary>
        public int Start(string controlFile, params string[] arguments)
        {
            File.WriteAllText(Path.Combine(Folder, "CONTROL.INI"), controlFile);
            // Resetting the OP file and deleting the log makes OpFile and Log show only this
            // start.
            File.WriteAllText(Path.Combine(Folder, "OP.INI"), "[SETUPREQUESTS]\r\n" + OpFileRequests);
            File.Delete(Path.Combine(WindowsTree, "Windows", "STARTER.LOG"));
            var startInfo = new ProcessStartInfo(Path.Combine(RepositoryRoot(), "stubs", "run-sqlstarter.sh"))
            {
                // Each argument is quoted. SETUPMODE=INSTALL is added only when no arguments are
                // given, so passing any arguments replaces it.
                Arguments = string.Join(" ", new[] { "CONTROLFILE=" + Path.Combine(Folder, "CONTROL.INI"), "/q", "/OF:" + Path.Combine(Folder, "OP.INI") }
                    .Concat(arguments.Length == 0 ? new[] { "SETUPMODE=INSTALL" } : arguments).Select(a => "\"" + a + "\"")),
                UseShellExecute = false
            };
            startInfo.EnvironmentVariables["SQLSTARTER_WINDOWS"] = WindowsTree;
            // Unless set, the disk check looks at the Windows tree itself.
            startInfo.EnvironmentVariables["SystemDrive"] = SystemDrive ?? WindowsTree;
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>Path of the values of an HKEY_LOCAL_MACHINE key in this tree's registry.</summary>
        public string RegistryValues(string key)
        {
            // Key paths are lower-cased, so keys match regardless of case, as in the Windows
            // registry. Value names are not lower-cased.
            return Path.Combine(WindowsTree, "registry", "LocalMachine", key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
        }

        /// <summary>Creates a key of HKEY_LOCAL_MACHINE in this tree's registry with one string value.</summary>
        public void SetRegistry(string key, string valueName, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(RegistryValues(key)));
            // Writes a new values.xml that holds only this value, replacing any other values of
            // the key.
            new XDocument(new XElement("values", new XElement("value", new XAttribute("name", valueName), new XAttribute("type", "string"), value))).Save(RegistryValues(key));
        }

        /// <summary>A value of HKEY_LOCAL_MACHINE in this tree's registry, or null.</summary>
        public string Registry(string key, string valueName)
        {
            if (!File.Exists(RegistryValues(key)))
                return null;
            // The first value with exactly this name, compared case-sensitively.
            var value = XDocument.Load(RegistryValues(key)).Root.Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == valueName);
            return value == null ? null : value.Value;
        }
    }
}
