// Starts device stand-ins: dotnet run --project stubs/DeviceStandIn -- 127.0.0.2=seeds/K7DD.txt [127.0.0.3=seeds/K6CM.txt ...]
using System.Net;

var standIns = new List<DeviceStandIn.DeviceStandIn>();
foreach (var argument in args)
{
    var (address, seedFile) = (argument.Split('=')[0], argument.Split('=')[1]);
    standIns.Add(DeviceStandIn.DeviceStandIn.Start(IPAddress.Parse(address), File.ReadAllText(seedFile)));
    Console.WriteLine($"{address}:502 answers as {Path.GetFileNameWithoutExtension(seedFile)}");
}

using var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
Console.WriteLine("Ctrl+C stops.");
stop.Wait();
standIns.ForEach(standIn => standIn.Dispose());
