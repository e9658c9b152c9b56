// Stand-in for SQL Server's setup.exe (a host program that can't be had here), and, started under the names
// sqlcmd.exe and sc.exe, for SQL Server's sqlcmd and Windows' sc. It records in the registry what SQL Server's setup
// records and SQLStarter reads back. The media it stands for is described by media.ini beside it:
//   [Media] Version=12.0.2000.8  Edition=Express|Standard  SP=0  [ExitCode=1603  ExitMessage=...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace SetupStandIn
{
    public static class Program
    {
        private const string Services = @"SYSTEM\CurrentControlSet\Services\";

        // major version -> folder number, year, internal-name prefix, bootstrap sub-folder
        private static readonly Dictionary<int, string[]> Versions = new Dictionary<int, string[]>
        {
            { 9, new[] { "90", "2005", "MSSQL.", "" } },
            { 12, new[] { "120", "2014", "MSSQL12.", @"SQLServer2014\" } },
            { 13, new[] { "130", "2016", "MSSQL13.", @"SQLServer2016\" } },
            { 14, new[] { "140", "2017", "MSSQL14.", @"SQL2017\" } },
        };

        private static string Self
        {
            get { return Assembly.GetEntryAssembly().Location; }
        }

        public static int Main(string[] args)
        {
            var name = Path.GetFileNameWithoutExtension(Self).ToLowerInvariant();
            if (name == "sqlcmd")
                return SqlCmd(args);
            if (name == "sc")
                return ServiceControl(args);
            return Setup(args);
        }

        #region sqlcmd and sc

        /// <summary>sqlcmd -S machine\INSTANCE ... -i FILE: 0 when the input file exists, 2 when not.</summary>
        private static int SqlCmd(string[] args)
        {
            // Unlike sqlcmd, which connects to the server named by -S and executes the script,
            // this stub ignores every argument but -i, connects to nothing and runs nothing; it
            // only checks that the input file exists.
            var input = Array.FindIndex(args, a => a == "-i");
            if (input < 0 || input + 1 >= args.Length || !File.Exists(args[input + 1]))
            {
                Console.Error.WriteLine("Sqlcmd: invalid input file.");
                return 2;
            }
            Console.WriteLine("Sqlcmd: ran " + args[input + 1]);
            return 0;
        }

        /// <summary>sc start NAME: 0 when the service is registered, 1060 when not. An unquoted machine\ prefix arrives without its '\'.</summary>
        private static int ServiceControl(string[] args)
        {
            // Unlike sc, which asks the Service Control Manager to start the service, this stub
            // starts nothing and reports RUNNING whenever a key with that name exists under the
            // Services registry key.
            if (args.Length < 2 || !args[0].Equals("start", StringComparison.OrdinalIgnoreCase))
                return 1639;
            var service = args[1].Substring(args[1].LastIndexOf('\\') + 1);
            if (!ServiceExists(service) && service.StartsWith(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                service = service.Substring(Environment.MachineName.Length);
            if (!ServiceExists(service))
            {
                Console.Error.WriteLine("[SC] OpenService FAILED 1060: The specified service does not exist as an installed service.");
                return 1060;
            }
            Console.WriteLine("SERVICE_NAME: " + service + " STATE: RUNNING");
            return 0;
        }

        private static bool ServiceExists(string service)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(Services + service))
                return key != null;
        }

        #endregion

        #region setup

        private static int Setup(string[] args)
        {
            var options = args.Select(a => a.TrimStart('/').Split(new[] { '=', ':' }, 2))
                .GroupBy(p => p[0].ToUpperInvariant()).ToDictionary(g => g.Key, g => g.First().Length > 1 ? g.First()[1].Trim('"') : "");
            var media = ReadIni(Path.Combine(Path.GetDirectoryName(Self), "media.ini"), "MEDIA");
            var version = Value(media, "VERSION");
            var edition = Value(media, "EDITION");
            var major = int.Parse(version.Split('.')[0]);
            var exitCode = int.Parse(Value(media, "EXITCODE") ?? "0");
            string action = Value(options, "ACTION");

            // Where a SQL Server package given /X extracts its media into the folder, this stub
            // only copies itself there as setup.exe, together with media.ini.
            if (options.ContainsKey("X"))
                return Extract(Value(options, "X"));

            var instance = Value(options, "INSTANCENAME");
            var features = Value(options, "FEATURES") ?? "";
            var x86 = Value(options, "X86") ?? "";
            if (options.ContainsKey("CONFIGURATIONFILE"))
            {
                var path = Value(options, "CONFIGURATIONFILE");
                if (!File.Exists(path))
                    path = Environment.GetEnvironmentVariable("windir") + @"\Setup\SQLServerData\ConfigurationFile.ini";
                var configuration = ReadIni(path, "OPTIONS");
                instance = Value(configuration, "INSTANCENAME");
                features = Value(configuration, "FEATURES") ?? "";
                x86 = Value(configuration, "X86") ?? "";
                action = Value(configuration, "ACTION") ?? "Install";
            }
            else if (options.ContainsKey("REMOVE"))
            {
                action = "Uninstall";
            }

            var wow = x86.Equals("true", StringComparison.OrdinalIgnoreCase);
            // The Summary.txt of the previous run is deleted, and a new one is written only on
            // failure, so a successful run here leaves none; SQL Server's setup writes one on
            // success too, with a passed result.
            File.Delete(SummaryFile(major, wow));
            if (exitCode != 0 && exitCode != 194)
                return Fail(major, wow, exitCode, Value(media, "EXITMESSAGE"));
            var installed = FindInstance(instance, ref wow);
            switch ((action ?? "Patch").ToUpperInvariant())
            {
                case "INSTALL":
                    Record(instance, major, version, edition, Value(media, "SP"), wow, features, installed);
                    break;
                case "UPGRADE":
                    if (installed == null)
                        return Fail(major, wow, 1, "The instance " + instance + " is not installed.");
                    Record(instance, major, version, edition, Value(media, "SP"), wow, "", installed);
                    break;
                case "EDITIONUPGRADE":
                case "REPAIR":
                case "PATCH":
                    if (installed == null || !Value(installed, "InternalName").StartsWith(Versions[major][2]))
                        return Fail(major, wow, 1, "The instance " + instance + " of SQL Server " + Versions[major][1] + " is not installed.");
                    var keepEdition = action == null || action.Equals("Repair", StringComparison.OrdinalIgnoreCase);
                    var patch = action == null;
                    Record(instance, major, patch ? version : Value(installed, "PatchLevel"), keepEdition ? Value(installed, "Edition").Split(' ')[0] : edition,
                        patch ? Value(media, "SP") : Value(installed, "SP"), wow, "", installed);
                    break;
                case "UNINSTALL":
                    if (installed == null)
                        return Fail(major, wow, 1, "The instance " + instance + " is not installed.");
                    Remove(instance, wow, installed);
                    break;
                default:
                    return Fail(major, wow, 1639, "Invalid command line argument: /ACTION=" + action);
            }
            return exitCode;
        }

        private static int Extract(string folder)
        {
            CopySelf(folder, "setup.exe");
            return 0;
        }

        /// <summary>The Summary.txt of this version's setup, which each run replaces.</summary>
        private static string SummaryFile(int major, bool wow)
        {
            return Path.Combine(ProgramFiles(wow), "Microsoft SQL Server", Versions[major][0], "Setup Bootstrap", "Log", "Summary.txt");
        }

        /// <summary>Writes Summary.txt as SQL Server's setup does when a message is known (a setup that ends without one leaves none), and returns the exit code.</summary>
        private static int Fail(int major, bool wow, int exitCode, string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SummaryFile(major, wow)));
                File.WriteAllLines(SummaryFile(major, wow), new[]
                {
                    "Overall summary:",
                    "  Final result:                  Failed: see details below",
                    "  Exit code (Decimal):           " + exitCode,
                    "  Exit message:                  " + message
                });
            }
            Console.Error.WriteLine(message);
            return exitCode;
        }

        private static string SqlRoot(bool wow)
        {
            return (wow ? @"SOFTWARE\Wow6432Node" : "SOFTWARE") + @"\Microsoft\Microsoft SQL Server\";
        }

        private static string ProgramFiles(bool wow)
        {
            return Environment.GetEnvironmentVariable(wow ? "PROGRAMFILES(X86)" : "ProgramW6432") ?? Environment.GetEnvironmentVariable("ProgramFiles");
        }

        /// <summary>The Setup values of an installed instance (with InternalName), looked up in the given view, then the other.</summary>
        private static Dictionary<string, string> FindInstance(string instance, ref bool wow)
        {
            foreach (var view in new[] { wow, !wow })
            {
                using (var names = Registry.LocalMachine.OpenSubKey(SqlRoot(view) + @"Instance Names\SQL"))
                {
                    var internalName = names == null || instance == null ? null : names.GetValue(instance) as string;
                    if (internalName == null)
                        continue;
                    using (var setup = Registry.LocalMachine.OpenSubKey(SqlRoot(view) + internalName + @"\Setup"))
                    {
                        var values = setup.GetValueNames().ToDictionary(n => n, n => setup.GetValue(n).ToString(), StringComparer.OrdinalIgnoreCase);
                        values["InternalName"] = internalName;
                        wow = view;
                        return values;
                    }
                }
            }
            return null;
        }

        /// <summary>Records the instance as SQL Server's setup does; an instance of another version moves to this one.</summary>
        private static void Record(string instance, int major, string version, string edition, string servicePack, bool wow, string features, Dictionary<string, string> installed)
        {
            var names = Versions[major];
            var root = SqlRoot(wow);
            var programFiles = Path.Combine(ProgramFiles(wow), "Microsoft SQL Server");
            var internalName = names[2] + instance;
            if (installed != null && installed["InternalName"] != internalName)
                Remove(instance, wow, installed);

            // Unlike SQL Server's setup, the stub installs no program files and configures no
            // server; it writes only these registry values, creates empty Binn and DATA folders
            // and places copies of itself as Setup.exe and sqlcmd.exe.
            Set(root + @"Instance Names\SQL", instance, internalName);
            var binRoot = Path.Combine(programFiles, internalName, "MSSQL", "Binn");
            Directory.CreateDirectory(binRoot);
            Directory.CreateDirectory(Path.Combine(programFiles, internalName, "MSSQL", "DATA"));
            var setup = root + internalName + @"\Setup";
            Set(setup, "Edition", edition + " Edition");
            Set(setup, "EditionType", edition + " Edition");
            Set(setup, "Version", version);
            Set(setup, "PatchLevel", version);
            Set(setup, "SP", servicePack ?? "0");
            Set(setup, "SQLBinRoot", binRoot);
            Set(setup, "SQLProgramDir", programFiles + Path.DirectorySeparatorChar);
            Set(root + internalName + @"\MSSQLServer\CurrentVersion", "CurrentVersion", version);
            // No Windows service is created or registered; the Services key gets only a
            // DisplayName value, which is enough for the sc stub to find it.
            Set(Services + ServiceName(instance), "DisplayName", "SQL Server (" + instance + ")");

            var bootstrap = Path.Combine(programFiles, names[0], "Setup Bootstrap") + Path.DirectorySeparatorChar;
            Set(root + names[0] + @"\Bootstrap", "BootstrapDir", bootstrap);
            CopySelf(Path.Combine(bootstrap, names[3].TrimEnd('\\')), "Setup.exe");
            var tools = Path.Combine(programFiles, "Client SDK", "ODBC", names[0], "Tools", "Binn") + Path.DirectorySeparatorChar;
            Set(root + names[0] + @"\Tools\ClientSetup", "ODBCToolsPath", tools);
            CopySelf(tools, "sqlcmd.exe");

            if (features.Split(',').Any(f => f.Trim().Equals("RS", StringComparison.OrdinalIgnoreCase)))
            {
                var rsName = "MSRS" + names[2].Substring(5) + instance;
                Set(root + @"Instance Names\RS", instance, rsName);
                Set(root + rsName + @"\Setup", "SQLPath", Path.Combine(programFiles, rsName, "Reporting Services") + Path.DirectorySeparatorChar);
            }
        }

        private static void Remove(string instance, bool wow, Dictionary<string, string> installed)
        {
            var root = SqlRoot(wow);
            foreach (var type in new[] { "SQL", "RS" })
            {
                using (var names = Registry.LocalMachine.OpenSubKey(root + @"Instance Names\" + type, true))
                {
                    var internalName = names == null ? null : names.GetValue(instance) as string;
                    if (internalName == null)
                        continue;
                    names.DeleteValue(instance);
                    Registry.LocalMachine.DeleteSubKeyTree(root + internalName, false);
                }
            }
            Registry.LocalMachine.DeleteSubKeyTree(Services + ServiceName(instance), false);
        }

        /// <summary>The service of an instance: MSSQLSERVER for the default instance, MSSQL$name for a named one.</summary>
        private static string ServiceName(string instance)
        {
            return instance.Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase) ? instance : "MSSQL$" + instance;
        }

        private static void Set(string key, string name, string value)
        {
            using (var registryKey = Registry.LocalMachine.CreateSubKey(key))
                registryKey.SetValue(name, value);
        }

        private static void CopySelf(string folder, string fileName)
        {
            Directory.CreateDirectory(folder);
            File.Copy(Self, Path.Combine(folder, fileName), true);
            var mediaIni = Path.Combine(Path.GetDirectoryName(Self), "media.ini");
            if (!File.Exists(Path.Combine(folder, "media.ini")))
                File.Copy(mediaIni, Path.Combine(folder, "media.ini"));
        }

        #endregion

        /// <summary>The keys (upper-cased) and values of one section of an INI file (any encoding with a BOM); quotes are taken off.</summary>
        private static Dictionary<string, string> ReadIni(string path, string section)
        {
            var values = new Dictionary<string, string>();
            string current = null;
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2).ToUpperInvariant();
                else if (current == section && line.Contains("="))
                    values[line.Split('=')[0].Trim().ToUpperInvariant()] = line.Substring(line.IndexOf('=') + 1).Trim().Trim('"');
            }
            return values;
        }

        private static string Value(Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) && value.Length > 0 ? value : null;
        }
    }
}
