// Finds boards with DiscoverAsync, prints each one's fields, then reads its config over TCP.
using System;
using RfidReader;

static void Print(RfidDeviceInfo d) =>
    Console.WriteLine($"  name={d.DeviceName} mac={d.MacAddress} ip={d.IpAddress} mode={d.Mode} sn={d.Subnet} " +
                      $"gw={d.Gateway} dns={d.Dns} dns2={d.Dns2} id={d.Id} ver={d.Version} model={d.Model} hb={d.HeartbeatSec}");

// Discovery waits for the given duration and returns every board that answered, so the count may
// be zero.
var devices = await RfidNetworkConfigurator.DiscoverAsync(3000);
Console.WriteLine($"{devices.Count} board(s) found");
foreach (var device in devices)
{
    Console.WriteLine("Board:");
    Print(device);
    // Reads the config over TCP from the address discovery reported; ParseDeviceInfo gives null
    // for a reply it does not recognise.
    var config = RfidNetworkConfigurator.ParseDeviceInfo(await RfidNetworkConfigurator.ReadConfigAsync(device.IpAddress));
    Console.WriteLine("Config over TCP:");
    if (config == null) Console.WriteLine("  (no CFG reply)");
    else Print(config);
}
