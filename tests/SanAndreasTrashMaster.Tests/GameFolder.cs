using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SanAndreasTrashMaster.Tests
{
    /// <summary>
    /// A fresh game folder of the test's own, laid out as RAGE Plugin Hook loads the plugin, where
    /// the host stand-in runs the plugin and takes typed commands.
    /// </summary>
    internal sealed class GameFolder : IDisposable
    {
        public const string DefaultBaseEntrance = "tp -429 -1728.11 19.78";
        public static readonly string[] OnDuty = { "console TrashMasterGoOnDuty", "wait 25000" };
        /// <summary>
        /// On duty, the route intro, then the Select Route menu chooses the job: Driver, or Picker
        /// one step to the right.
        /// </summary>
        public static string[] RouteStarted(bool picker) => OnDuty.Concat(new[]
        {
            "console TrashMasterStartRoute", "wait 25000", "control FrontendDown",
            picker ? "control FrontendRight" : "wait 20", "control FrontendDown", "control FrontendAccept", "wait 5000", "control Enter", "wait 5000"
        }).ToArray();

        private static readonly string Built = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "trashmaster-" + Guid.NewGuid().ToString("N"));

        public GameFolder(bool shippedRoute = true)
        {
            Directory.CreateDirectory(PluginPath("Routes"));
            File.Copy(Path.Combine(Built, "RagePluginHookSDK.exe"), Path.Combine(_root, "RagePluginHookSDK.exe"));
            File.Copy(Path.Combine(Built, "RAGENativeUI.dll"), Path.Combine(_root, "RAGENativeUI.dll"));
            File.Copy(Path.Combine(Built, "SanAndreasTrashMaster.dll"), Path.Combine(_root, "Plugins", "SanAndreasTrashMaster.dll"));
            if (shippedRoute)
                File.Copy(Path.Combine(Built, "Plugins", "SanAndreasTrashMaster", "Routes", "Default.xml"), PluginPath("Routes/Default.xml"));
        }

        /// <summary>
        /// A path in the plugin's data folder, Plugins/SanAndreasTrashMaster.
        /// </summary>
        public string PluginPath(string path) => Path.Combine(_root, "Plugins", "SanAndreasTrashMaster", path);

        public string Read(string path) => File.ReadAllText(PluginPath(path));

        public void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PluginPath(path)));
            File.WriteAllText(PluginPath(path), text);
        }

        public void Edit(string path, string from, string to)
        {
            string text = Read(path);
            Assert.Contains(from, text);
            Write(path, text.Replace(from, to));
        }

        /// <summary>
        /// Starts the host on the plugin, types the commands and returns all that the host printed.
        /// </summary>
        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("mono", "RagePluginHookSDK.exe Plugins/SanAndreasTrashMaster.dll")
            {
                WorkingDirectory = _root,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process host = Process.Start(start))
            {
                host.StandardInput.Write(string.Join("\n", commands) + "\n");
                host.StandardInput.Close();
                var output = host.StandardOutput.ReadToEndAsync();
                if (!host.WaitForExit(180000))
                {
                    host.Kill();
                    throw new TimeoutException("the host did not finish: " + output.Result);
                }
                Assert.DoesNotContain("[host] unhandled exception", output.Result);
                return output.Result.Replace("\r\n", "\n");
            }
        }

        /// <summary>
        /// A base file as Globals.LoadBases reads it from Bases/.
        /// </summary>
        public void WriteBase(string name, float price, string truck, string entrance)
        {
            Write("Bases/" + name + ".xml", "<Base><TruckSpawnPosition>" + truck + "</TruckSpawnPosition><TruckSpawnHeading>90</TruckSpawnHeading>" +
                "<SelectMenuPlayerPosition><X>110</X><Y>200</Y><Z>30</Z></SelectMenuPlayerPosition><SelectMenuPlayerHeading>0</SelectMenuPlayerHeading>" +
                "<EntranceMarkerPosition>" + entrance + "</EntranceMarkerPosition><Name>" + name + "</Name><Price>" + price + "</Price></Base>");
        }

        public static string Xyz(float x, float y, float z) => "<X>" + x + "</X><Y>" + y + "</Y><Z>" + z + "</Z>";

        /// <summary>
        /// The number in the first match of the pattern's group.
        /// </summary>
        public static float Number(string text, string pattern)
        {
            Match match = Regex.Match(text, pattern);
            Assert.True(match.Success, "no match for " + pattern + " in:\n" + text);
            return float.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }
    }
}
