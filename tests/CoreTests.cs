/*
 * xUnit tests for the core: manifest scanning and task mapping, device profile files, hex parsing
 * and the pipe protocol. Manifests and profiles go into a temporary folder, while
 * Data/Defaults.xml and the shipped device file are read from the test output folder.
 */
using FenleRix.Models;
using FenleRix.Models.Assignments;
using FenleRix.Models.Device;
using FenleRix.Util;
using GarlanixUIUtilities.Helpers;
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using Xunit;

namespace FenleRix.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh, empty folder.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public void ScannerFindsThePluginDeviceOfAnApplicationAndMapsItsTasks()
        {
            // The app manifest has an empty Defaults element and one plugin task; the other
            // manifest lists only device 4082, so it never matches 0x6b023.
            File.WriteAllText(Path.Combine(_folder, "a.xml"), "<PluginManifest Guid='app' Name='Editor'><Device Id='6b023'><Defaults />" +
                "<Tools><PluginTask Name='Step back' TaskId='undo' /></Tools></Device></PluginManifest>");
            File.WriteAllText(Path.Combine(_folder, "b.xml"), "<PluginManifest Guid='other'><Device Id='4082' /></PluginManifest>");
            PluginManifestScanner scanner = new PluginManifestScanner(_folder);
            var coreTasks = new CoreModel(Path.Combine(AppContext.BaseDirectory, "Data", "Defaults.xml")).Defaults.Tasks;
            PluginDevice device = scanner.GetPluginDeviceByGuid(0x6b023, "app");
            // Maps the plugin task to core task "undo", then keeps that task's id and class
            // together with the plugin's name.
            Task task = Task.ConvertFromPluginTask(scanner.GetTaskFromCoreDefaults(coreTasks, device.Tools.PluginTasks[0]), device.Tools.PluginTasks[0]);

            Assert.True(scanner.IsPluginSupportedApplicationForDevice(0x6b023, "app"));
            Assert.False(scanner.IsPluginSupportedApplicationForDevice(0x6b023, "other"));
            Assert.Equal("Editor", scanner.GetPluginApplicationsForDevice(0x6b023).Single().Name);
            Assert.Null(device.Defaults.ControlIds);
            // The expected id and class come from Data/Defaults.xml, and the name comes from the
            // manifest.
            Assert.Equal("undo Keystroke Step back", task.TaskId + " " + task.TaskClass + " " + task.Name);
            Assert.Null(scanner.GetTaskFromCoreDefaults(coreTasks, null));
            Assert.Null(scanner.GetTaskFromCoreDefaults(coreTasks, new PluginTask { TaskId = "unknown" }));
        }

        [Fact]
        public void DeviceFactoryGivesTheDefaultsAndKeepsTheGlobalAndAppProfilesApart()
        {
            // SettingsFolder is static, so this sends every later profile read and write to the
            // temporary folder.
            DeviceFactory.SettingsFolder = _folder;
            // Nothing is saved yet, so this is the shipped default, and the LoadDevice call below
            // shows that CreateDevice wrote no file.
            Device global = DeviceFactory.CreateDevice(0x6b023, "");
            Assert.Null(DeviceFactory.LoadDevice(0x6b023, ""));
            Assert.Equal("middle_button", global.Features[0].ControlIds[0].Task.TaskId);

            global.Features[0].ControlIds[0].Task.Name = "Global";
            DeviceFactory.SerializeDevice(global, false);
            // The app profile also starts from the shipped defaults rather than the saved global
            // profile, because CreateDevice falls back only to the shipped files.
            Device app = DeviceFactory.CreateDevice(0x6b023, "app");
            app.Features[0].ControlIds[0].Task.Name = "App";
            DeviceFactory.SerializeDevice(app, "app");
            // The two files stay apart: 6b023.xml keeps "Global" and 6b023_app.xml keeps "App".
            Assert.Equal("Global", DeviceFactory.CreateDevice(0x6b023, "").Features[0].ControlIds[0].Task.Name);
            Assert.Equal("App", DeviceFactory.LoadDevice(0x6b023, "app").Features[0].ControlIds[0].Task.Name);
        }

        [Fact]
        public void ReadsAControlIdInBothHexForms()
        {
            Assert.Equal(0x52u, NumberHelper.ConvertHexStringToUint("0x0052"));
            Assert.Equal(0x52u, NumberHelper.ConvertHexStringToUint("0052"));
        }

        [Fact]
        public async System.Threading.Tasks.Task PostToMgrSendsItsLinesAndRaisesAnEventForTheManagers()
        {
            using NamedPipeServerStream server = new NamedPipeServerStream("FenleRixTest");
            // Waiting starts before Connect so that the client's one-second connect finds a server
            // that is listening.
            var connected = server.WaitForConnectionAsync();
            PostToMgr.Connect("FenleRixTest");
            await connected;
            var received = new System.Threading.Tasks.TaskCompletionSource<string>();
            // Subscribed before the server writes anything, and TrySetResult keeps only the first
            // line.
            PostToMgr.LineReceived += (line) => received.TrySetResult(line);

            PostToMgr.SendGetFlowHostInfo(0x6b023);
            PostToMgr.SendFeatureSettingsChange(0x6b023, 0x1b04, 0x0000);
            PostToMgr.SendFeatureSettingsChange(0x6b023, 0x2150, 0x0000, "app");
            StreamReader reader = new StreamReader(server);
            // The second expected line shows that a null guid leaves no trailing space.
            foreach (string sent in new[] { "GetFlowHostInfo 6b023", "FeatureSettingsChange 6b023 1b04 0000", "FeatureSettingsChange 6b023 2150 0000 app" })
            {
                Assert.Equal(sent, await reader.ReadLineAsync());
            }

            await new StreamWriter(server) { AutoFlush = true }.WriteLineAsync("FlowHostInfo 6b023 2");
            // The line comes back through the reader thread, and the wait fails the test after ten
            // seconds.
            Assert.Equal("FlowHostInfo 6b023 2", await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        }
    }
}
