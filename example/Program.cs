// The host's part: creates the device from its config and activates it, applies one command the
// way the panels do, prints one snapshot and deactivates.
//   AuroraChiller.Example <port> <HRL|HECR|HRS|DongShin> [set-temp [CH1|CH2] <degrees> | run | stop]
using System;
using System.Globalization;
using System.Linq;
using Aurora.Api.Devices;
using AuroraChiller;

public static class Program
{
    public static int Main(string[] args)
    {
        // At least the port and the model name are needed; the exit code is 2 for bad usage, 1
        // when activation fails and 0 otherwise.
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: <port> <HRL|HECR|HRS|DongShin> [set-temp [CH1|CH2] <degrees> | run | stop]");
            return 2;
        }
        string port = args[0];
        string command = args.Length > 2 ? args[2] : null;
        // The degrees are always the last argument, so "set-temp 21.5" and "set-temp CH2 21.5"
        // both work; the invariant culture reads "21.5" with a dot in any locale.
        double degrees = command == "set-temp" ? double.Parse(args[args.Length - 1], CultureInfo.InvariantCulture) : 0;

        // DongShin has its own config class and base class with bool-returning setters, so it
        // takes its own path; every other name goes to SmcChiller.
        if (args[1] == "DongShin")
        {
            var config = DongShinChillerBase.Config.CreateDefault();
            ((SerialConnConfig)config.ConnConfig).PortName = port;
            var dongShin = new DongShinChiller("DongShin");
            int ec = dongShin.Activate(config);
            if (ec != 0)
            {
                Console.Error.WriteLine("activate failed: " + ec);
                return 1;
            }
            if (command == "set-temp") dongShin.SetTargetTemp(degrees);
            if (command == "run") dongShin.SetCooling(true);
            if (command == "stop") dongShin.SetCooling(false);

            // Reflection calls, on the device, each public method that DongShinChillerBase itself
            // declares and whose name starts with "Get", with no arguments, so the snapshot
            // follows that class's getters.
            foreach (var get in typeof(DongShinChillerBase).GetMethods().Where(m => m.Name.StartsWith("Get") && m.DeclaringType == typeof(DongShinChillerBase)))
            {
                Console.WriteLine("{0} = {1}", get.Name, get.Invoke(dongShin, null));
            }
            dongShin.Deactivate();
            return 0;
        }

        // Enum.Parse maps the model name to its eChillerType, such as "HECR" to eChillerType.HECR,
        // and throws for a name it doesn't hold.
        var smcConfig = new SmcChillerConfig { Type = Enum.Parse<eChillerType>(args[1]) };
        ((SerialConnConfig)smcConfig.ConnConfig).PortName = port;
        var chiller = new SmcChiller(args[1]);
        int result = chiller.Activate(smcConfig);
        if (result != 0)
        {
            Console.Error.WriteLine("activate failed: " + result);
            return 1;
        }
        // HRL has two channels; with five arguments ("port HRL set-temp CH2 21") args[3] names the
        // channel, otherwise CH1 is used.
        if (command == "set-temp" && smcConfig.Type == eChillerType.HRL) chiller._SmcChiller.SetTargetTemp(args.Length > 4 ? args[3] : "CH1", degrees);
        else if (command == "set-temp") chiller._SmcChiller.SetTargetTemp(degrees);
        if (command == "run") chiller._SmcChiller.SetRunStart(true);
        if (command == "stop") chiller._SmcChiller.SetRunStart(false);

        // The items are refreshed from the chiller first, so the printout shows a reading taken
        // now.
        chiller._SmcChiller.UpdateMonitoringItems();
        var items = chiller._SmcChiller.GetMonitoringItems();
        // The runtime type's properties are printed, so each model prints its own fields.
        foreach (var property in items.GetType().GetProperties())
        {
            Console.WriteLine("{0} = {1}", property.Name, property.GetValue(items));
        }
        chiller.Deactivate();
        return 0;
    }
}
