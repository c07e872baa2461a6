/*
 * Runs each model's communication test against devices started by StartStandIn. Each test checks
 * the model and the two numbers the result tuple carries, and for some models the settings the
 * test writes into the device object. A further kind of device comes from StartDevice, a small
 * in-process TCP server on a random loopback address at Modbus port 502 that answers each 12-byte
 * read request with a scripted reply. With it, the tests show that a response split across
 * segments is read whole, and that a late answer after a timeout on a kept connection is not taken
 * for the next read. The last tests capture K7DD machine condition data and follow a K7TM
 * reference resistance registration until it succeeds.
 */
using System.Net;
using System.Net.Sockets;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;
using Xunit;
using StandIn = DeviceStandIn.DeviceStandIn;

namespace DDTool.Tests.Communication;

/// <summary>
/// Job 18: the communication test of each model against the device stand-in, through the model's communication
/// service, ModbusCommunicationService and ModbusTcpClient as the program builds them.
/// </summary>
public sealed class DeviceCommunicationTestTests : StandInTests
{
    [Fact]
    public async Task K7dd()
    {
        IK7ddCommunicationService service = new K7ddCommunicationService(modbus);
        var results = await service.CommunicationTest(StartStandIn("K7DD"), 1, Guid.NewGuid());
        Assert.True(results.IsSucceeded);
        // The option tuple holds the detected model followed by the two values the device reports,
        // here 1 and 2.
        Assert.Equal(((K7ddModels?)K7ddModels.PQ, (uint?)1, (uint?)2), results.Option);
    }

    [Fact]
    public async Task K7ge()
    {
        IK7geCommunicationService service = new K7geCommunicationService(modbus);
        var results = await service.CommunicationTest(StartStandIn("K7GE"), 1, Guid.NewGuid());
        Assert.Equal((K7geModels?)K7geModels.MG, results.Option.Item1);
        Assert.Equal((1u, 2u), (results.Option.Item2, results.Option.Item3));
    }

    [Fact]
    public async Task K7tm()
    {
        IK7tmCommunicationService service = new K7tmCommunicationService(modbus);
        var results = await service.CommunicationTest(StartStandIn("K7TM"), 1, Guid.NewGuid());
        Assert.Equal(((K7tmModels?)K7tmModels.TM, (uint?)1, (uint?)2), results.Option);
    }

    [Fact]
    public async Task Km()
    {
        IKmCommunicationService service = new KmCommunicationService(modbus);
        var km = new Km();
        var address = StartStandIn("KM");
        var results = await service.CommunicationTest(address, km, Guid.NewGuid());
        // Besides the result tuple, the test writes the device's version and the queried address
        // into the Km object.
        Assert.Equal((false, false), results.Option);
        Assert.Equal("1.2", km.Version);
        Assert.Equal(address, km.IpAddress);
    }

    [Fact]
    public async Task K6cm()
    {
        IK6cmCommunicationService service = new K6cmCommunicationService(modbus);
        var k6cm = new K6cm(K6cmModels.CI2);
        var results = await service.CommunicationTest(StartStandIn("K6CM"), k6cm, k6cm, Guid.NewGuid());
        Assert.Equal(((K6cmModels?)K6cmModels.CI2, (uint?)1, (uint?)2), results.Option);
        // The K6CM test also fills the object's device IP settings from what the device reports.
        Assert.Equal(IPAddress.Parse("192.168.250.30"), k6cm.DevIpAddress.Address);
    }

    [Fact]
    public async Task K6pm()
    {
        IK6pmCommunicationService service = new K6pmCommunicationService(modbus);
        var k6pm = new K6pm();
        var results = await service.CommunicationTest(StartStandIn("K6PM"), k6pm, Guid.NewGuid());
        Assert.Equal(((K6pmModels?)K6pmModels.TH, (uint?)1, (uint?)2), results.Option);
        Assert.Equal(new byte[] { 255, 255, 255, 0 }, k6pm.DevIpAddress.SubnetMask);
    }

    [Fact]
    public async Task OtherDeviceAtTheAddressIsNotTakenForTheProjectsModel()
    {
        IK6cmCommunicationService service = new K6cmCommunicationService(modbus);
        // A K6PM answers at the address, so the call succeeds, but the model stays null because
        // the device is not a K6CM; the K7DD service treats a K7TM the same way.
        var results = await service.CommunicationTest(StartStandIn("K6PM"), new K6cm(), new K6cm(), Guid.NewGuid());
        Assert.True(results.IsSucceeded);
        Assert.Null(results.Option.model);

        IK7ddCommunicationService k7dd = new K7ddCommunicationService(modbus);
        Assert.Null((await k7dd.CommunicationTest(StartStandIn("K7TM"), 1, Guid.NewGuid())).Option.Item1);
    }

    /// <summary>A device on a free loopback address that answers each request on a connection as <paramref name="answer"/> does.</summary>
    private static (TcpListener listener, IPAddress address) StartDevice(Func<NetworkStream, byte[], Task> answer)
    {
        TcpListener listener;
        IPAddress address;
        do
        {
            address = IPAddress.Parse($"127.0.{Random.Shared.Next(1, 250)}.{Random.Shared.Next(2, 250)}");
            listener = new TcpListener(address, 502);
            // If Start throws SocketException, for example because the address and port are taken,
            // the listener is set to null and another address is tried.
            try { listener.Start(); } catch (SocketException) { listener = null!; }
        }
        while (listener is null);
        // The accept loop runs in the background, and each client is served on its own task, so a
        // kept connection does not block new ones.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(async () =>
                {
                    var stream = client.GetStream();
                    var request = new byte[12];
                    // A Modbus TCP read request is 12 bytes: a 7-byte header, the function code, a
                    // 2-byte start address and a 2-byte count. The loop stops once a read returns
                    // fewer bytes, such as 0 when the client closes.
                    while (await stream.ReadAsync(request) == request.Length)
                    {
                        await answer(stream, request);
                    }
                });
            }
        });
        return (listener, address);
    }

    /// <summary>
    /// A response that comes in two TCP segments is read whole, on a connection per request and on a kept
    /// connection alike.
    /// </summary>
    [Fact]
    public async Task ResponseInTwoSegmentsIsReadWhole()
    {
        var (listener, address) = StartDevice(async (stream, request) =>
        {
            // The reply echoes the transaction id (request[0..1]) and the unit id (request[6]). It
            // has length 7 (unit id, function, byte count and 4 data bytes), function 0x03, byte
            // count 4, and two big-endian registers, 0x1234 and 0x5678.
            byte[] response = [request[0], request[1], 0, 0, 0, 7, request[6], 0x03, 4, 0x12, 0x34, 0x56, 0x78];
            // The header, function and byte count go out first as 9 bytes, and the 4 data bytes
            // follow 200 ms later, so the client has to keep reading until the reply is complete.
            await stream.WriteAsync(response.AsMemory(0, 9));
            await Task.Delay(200);
            await stream.WriteAsync(response.AsMemory(9));
        });

        try
        {
            // The first read opens a connection for its one request; the second path connects with
            // a cancelId and then reads and disconnects with that same id.
            Assert.Equal(new ushort[] { 0x1234, 0x5678 }, (await modbus.ReadValuesAsync(address, 1, 0, 2, Guid.NewGuid())).Option);
            var cancelId = Guid.NewGuid();
            Assert.True(await modbus.ConnectAsync(address, cancelId));
            Assert.Equal(new ushort[] { 0x1234, 0x5678 }, (await modbus.ReadValuesAsyncKeepingConnection(address, 1, 0, 2, cancelId)).Option);
            modbus.Disconnect(address, cancelId);
        }
        finally
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// After a read on a kept connection times out, the device's late answer is not taken for the next request's:
    /// the next read gets the register it asks for.
    /// </summary>
    [Fact]
    public async Task ReadAfterATimeoutOnAKeptConnectionGetsItsOwnAnswer()
    {
        var answered = 0;
        var (listener, address) = StartDevice(async (stream, request) =>
        {
            // Only the first request is delayed; every later one is answered at once.
            if (Interlocked.Increment(ref answered) == 1)
            {
                await Task.Delay(TimeSpan.FromSeconds(11));  // past the communication timeout of 10 seconds
            }
            // The register value echoes the requested start address (request[8..9]), so a read of
            // address 20 returns 20. The length of 5 covers the unit id, the function, the byte
            // count and two data bytes.
            await stream.WriteAsync(new byte[] { request[0], request[1], 0, 0, 0, 5, request[6], 0x03, 2, request[8], request[9] });
        });

        try
        {
            var cancelId = Guid.NewGuid();
            Assert.True(await modbus.ConnectAsync(address, cancelId));
            // The first read times out, and its late answer for address 10 then arrives on the
            // same connection; the second read has to return 20, not 10.
            Assert.True((await modbus.ReadValuesAsyncKeepingConnection(address, 1, 10, 1, cancelId)).IsTimeout);
            Assert.Equal(new ushort[] { 20 }, (await modbus.ReadValuesAsyncKeepingConnection(address, 1, 20, 1, cancelId)).Option);
            modbus.Disconnect(address, cancelId);
        }
        finally
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// Jobs 23 and 31: capturing machine condition data from a K7DD waits for its log buffer, then reads every
    /// record of every feature and channel.
    /// </summary>
    [Fact]
    public async Task K7ddMachineConditionDataCapture()
    {
        var model = await CaptureAsync(new K7ddCommunicationService(modbus), StartStandIn("K7DD"), LogTypes.Features,
            K7ddFeaturesIndex.GetTriggerFeaturesChannelIndexes(DDTool.Domain.Measurement.WiringMethods.SinglePaseCurrent));

        // Each key returns 128 samples in order: 64 values starting at 100, then 64 starting at
        // 200.
        Assert.Equal(6, model.TotalCount);
        Assert.Equal([-9, 61, 1411], model.Data.Keys.Order());
        Assert.All(model.Data.Values, samples => Assert.Equal(Enumerable.Range(100, 64).Concat(Enumerable.Range(200, 64)).Select(v => (short)v), samples));
    }

    /// <summary>Job 26: a K7TM channel shows evaluating after the registration start, then registration success.</summary>
    [Fact]
    public async Task K7tmReferenceResistanceRegistration()
    {
        IK7tmCommunicationService service = new K7tmCommunicationService(modbus);
        var address = StartStandIn("K7TM");
        var k7tm = new K7tm();
        var channel = k7tm.ChannelParameters[0];

        // Right after the start command, the first status read shows channel 1 evaluating and not
        // yet successful.
        Assert.True((await service.StartRegistrationReferenceResistance(address, 1, Guid.NewGuid(), 1)).IsSucceeded);
        Assert.True((await service.ReadChannelStatuses(address, 1, k7tm, Guid.NewGuid(), 0)).IsSucceeded);
        Assert.True(channel.IsInEvaluating);
        Assert.False(channel.HasRegistrationSuccess);

        // The status is polled up to 10 times, 500 ms apart (about 5 s), stopping as soon as the
        // channel leaves evaluation.
        for (var i = 0; i < 10 && channel.IsInEvaluating; i++)
        {
            await Task.Delay(500);
            await service.ReadChannelStatuses(address, 1, k7tm, Guid.NewGuid(), 0);
        }

        Assert.True(channel.HasRegistrationSuccess);
    }
}
