// Stand-in for the device manager service, which drives the hardware: it serves the app's pipe, prints each
// line it gets (and the saved profile's feature for a FeatureSettingsChange), and sends each typed line.
using FenleRix.Models.Device;
using FenleRix.Models.Device.Features;
using GarlanixUIUtilities.Helpers;
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;

StreamWriter app = null;
new Thread(() =>
{
    string typed;
    while ((typed = Console.ReadLine()) != null)
    {
        app?.WriteLine(typed);
    }
}).Start();

while (true)
{
    using NamedPipeServerStream pipe = new NamedPipeServerStream("FenleRixManager");
    pipe.WaitForConnection();
    app = new StreamWriter(pipe) { AutoFlush = true };
    StreamReader reader = new StreamReader(pipe);
    string line;
    while ((line = reader.ReadLine()) != null)
    {
        Console.WriteLine(line);
        string[] words = line.Split(' ');
        if (words[0] == "FeatureSettingsChange")
        {
            // FeatureSettingsChange dev feature control [guid]
            Device device = DeviceFactory.LoadDevice(NumberHelper.ConvertHexStringToUint(words[1]), words.Length > 4 ? words[4] : null);
            Feature feature = device?.Features.FirstOrDefault((f) => f.FeatureId == NumberHelper.ConvertHexStringToUint(words[2]));
            foreach (ControlId controlId in feature?.ControlIds ?? Enumerable.Empty<ControlId>())
            {
                Console.WriteLine($"  {controlId.IdAsString}: {controlId.Task.Name}");
            }

            if (feature?.Configuration != null)
            {
                Console.WriteLine("  thumbwheel: " + feature.Configuration.Standard.ActionGroup.Task.Name);
            }
        }
    }

    app = null;
}
