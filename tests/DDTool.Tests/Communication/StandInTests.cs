using System.Net;
using System.Net.Sockets;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;
using Xunit;
using StandIn = DeviceStandIn.DeviceStandIn;

namespace DDTool.Tests.Communication;

/// <summary>Test base: device stand-ins on free loopback addresses and the Modbus service the program builds.</summary>
public abstract class StandInTests : IDisposable
{
    private static int nextAddress = new Random().Next(2, 200);
    protected readonly List<StandIn> standIns = new();
    protected readonly IModbusCommunicationService modbus =
        new ModbusCommunicationService(new ModbusTcpClient(TestUserConfig.Create(new XmlSerializer())));

    public virtual void Dispose() => standIns.ForEach(standIn => standIn.Dispose());

    /// <summary>Starts a stand-in with the model's seed on a free loopback address (port 502, as the client uses).</summary>
    protected IPAddress StartStandIn(string seedName)
    {
        var seed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seeds", $"{seedName}.txt"));
        for (var attempt = 0; ; attempt++)
        {
            var address = IPAddress.Parse($"127.0.0.{Interlocked.Increment(ref nextAddress) % 250 + 2}");
            try
            {
                standIns.Add(StandIn.Start(address, seed));
                return address;
            }
            catch (SocketException) when (attempt < 20)
            {
            }
        }
    }

    /// <summary>The device log capture as the capture screen runs it: prepare, start, wait for the buffer, read every record, stop.</summary>
    protected static async Task<SequentialReadModel> CaptureAsync(ICommunicationService service, IPAddress address, LogTypes logType, IReadOnlyDictionary<int, int> channelIndexes)
    {
        var cancelId = Guid.NewGuid();
        Assert.True((await service.PrepareForLogCapture(address, 1, logType, cancelId)).IsSucceeded);
        Assert.True((await service.StartDeviceLog(address, 1, logType, cancelId)).IsSucceeded);
        Assert.True((await service.WaitLogBufferFull(address, 1, cancelId)).Option.Item1);
        var model = new SequentialReadModel(channelIndexes);
        CommunicationResults results;
        do
        {
            results = await service.ReadMachineConditionData(model, address, 1, logType, cancelId);
        }
        while (service.CanRepeatReadingDeviceLog(results, model) && model.DoneCount < model.TotalCount);
        await service.StopDeviceLog(address, 1, cancelId);
        return model;
    }
}
