// Device stand-in: a plain Modbus TCP server that answers from a register memory seeded from a text file.
// It stands in for the condition-monitoring devices (K6CM, K6PM, K7DD, K7GE, K7TM, KM) so that the program's
// own communication code can run against a loopback address. It knows nothing of the program's jobs: it reads
// holding registers (03), writes one (06) or several (16) registers, and answers anything else with a Modbus
// exception. The seed's "when" rules change registers after a write, which is all the device logs need.
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace DeviceStandIn;

public sealed class DeviceStandIn : IDisposable
{
    private readonly TcpListener listener;
    private readonly CancellationTokenSource stopping = new();
    private readonly Dictionary<byte, ushort[]> memory = new();
    private readonly List<Rule> rules = new();
    private readonly List<Window> windows = new();
    private readonly object sync = new();

    private DeviceStandIn(IPAddress address, int port, string seedText)
    {
        Seed(seedText);
        listener = new TcpListener(address, port);
        listener.Start();
        _ = AcceptAsync();
    }

    /// <summary>Starts a stand-in listening on the address (a loopback address only) and port.</summary>
    public static DeviceStandIn Start(IPAddress address, string seedText, int port = 502)
    {
        if (!IPAddress.IsLoopback(address))
        {
            throw new ArgumentException("The device stand-in listens on loopback addresses only.", nameof(address));
        }

        return new DeviceStandIn(address, port, seedText);
    }

    public ushort this[byte unitId, ushort address]
    {
        get { lock (sync) { return Registers(unitId)[address]; } }
    }

    public void Dispose()
    {
        stopping.Cancel();
        listener.Stop();
    }

    private ushort[] Registers(byte unitId)
    {
        if (!memory.TryGetValue(unitId, out var registers))
        {
            registers = new ushort[65536];
            memory.Add(unitId, registers);
        }

        return registers;
    }

    // Seed lines (numbers in hex, '#' starts a comment):
    //   UU:AAAA = V1 V2 ...                      registers of unit UU from address AAAA on
    //   when UU:AAAA = V set UU:BBBB = W [after S]   a write of V to AAAA sets BBBB to W, S seconds later if given
    //   window UU:FROM-TO COUNT SSSS             a read of 2 + COUNT words at an address from FROM to TO answers
    //                                            [records, record index, COUNT samples]: records is register SSSS, the
    //                                            records' samples follow it, record after record; the record index of
    //                                            each address counts up per read and wraps at records
    //   index UU:AAAA                            a write to AAAA sets the record index of the next read of the unit's windows
    private void Seed(string seedText)
    {
        foreach (var rawLine in seedText.Split('\n'))
        {
            var line = rawLine.Split('#')[0].Trim();
            if (line.Length == 0)
            {
                continue;
            }

            var words = line.Split([' ', '\t', '='], StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "when":
                    var (unit, address) = Location(words[1]);
                    var (targetUnit, targetAddress) = Location(words[4]);
                    rules.Add(new Rule(unit, address, Hex(words[2]), targetUnit, targetAddress, Hex(words[5]),
                        words.Length > 7 ? double.Parse(words[7], CultureInfo.InvariantCulture) : 0));
                    break;
                case "window":
                    var (windowUnit, windowFrom) = Location(words[1].Split('-')[0]);
                    windows.Add(new Window(windowUnit, windowFrom, Hex(words[1].Split('-')[1]), Hex(words[2]), Hex(words[3])));
                    break;
                case "index":
                    var (indexUnit, indexAddress) = Location(words[1]);
                    rules.Add(new Rule(indexUnit, indexAddress, null, indexUnit, indexAddress, 0, 0, SetsIndex: true));
                    break;
                default:
                    var (seedUnit, seedAddress) = Location(words[0]);
                    var registers = Registers(seedUnit);
                    for (var i = 1; i < words.Length; i++)
                    {
                        registers[(ushort)(seedAddress + i - 1)] = Hex(words[i]);
                    }

                    break;
            }
        }
    }

    private static (byte Unit, ushort Address) Location(string text)
    {
        var parts = text.Split(':');
        return ((byte)Hex(parts[0]), Hex(parts[1]));
    }

    private static ushort Hex(string text) => ushort.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture);

    private async Task AcceptAsync()
    {
        while (!stopping.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync(stopping.Token);
            }
            catch (Exception)
            {
                return;
            }

            _ = ServeAsync(client);
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                var header = new byte[7];
                while (!stopping.IsCancellationRequested)
                {
                    await stream.ReadExactlyAsync(header, stopping.Token);
                    var pdu = new byte[((header[4] << 8) | header[5]) - 1];
                    await stream.ReadExactlyAsync(pdu, stopping.Token);

                    var reply = Answer(header[6], pdu);
                    var frame = new byte[7 + reply.Length];
                    Array.Copy(header, frame, 4);
                    frame[4] = (byte)((reply.Length + 1) >> 8);
                    frame[5] = (byte)(reply.Length + 1);
                    frame[6] = header[6];
                    reply.CopyTo(frame, 7);
                    await stream.WriteAsync(frame, stopping.Token);
                }
            }
            catch (Exception)
            {
                // A closed or broken connection ends this conversation only.
            }
        }
    }

    private byte[] Answer(byte unitId, byte[] pdu)
    {
        var functionCode = pdu[0];
        var address = (ushort)((pdu[1] << 8) | pdu[2]);
        var value = (ushort)((pdu[3] << 8) | pdu[4]);
        lock (sync)
        {
            switch (functionCode)
            {
                case 0x03:
                    var reply = new List<byte> { functionCode, (byte)(value * 2) };
                    foreach (var word in Read(unitId, address, value))
                    {
                        reply.Add((byte)(word >> 8));
                        reply.Add((byte)word);
                    }

                    return [.. reply];
                case 0x06:
                    Write(unitId, address, value);
                    return pdu[..5];
                case 0x10:
                    for (var i = 0; i < value; i++)
                    {
                        Write(unitId, (ushort)(address + i), (ushort)((pdu[6 + i * 2] << 8) | pdu[7 + i * 2]));
                    }

                    return pdu[..5];
                default:
                    return [(byte)(functionCode | 0x80), 0x01];
            }
        }
    }

    private ushort[] Read(byte unitId, ushort address, ushort count)
    {
        var registers = Registers(unitId);
        var window = windows.FirstOrDefault(w => w.Unit == unitId && w.From <= address && address <= w.To && w.SampleCount + 2 == count);
        if (window is null)
        {
            return Enumerable.Range(address, count).Select(a => registers[(ushort)a]).ToArray();
        }

        var records = registers[window.Source];
        var recordIndex = window.NextRecordIndex ?? window.RecordIndexes.GetValueOrDefault(address);
        window.NextRecordIndex = null;
        window.RecordIndexes[address] = (ushort)(records == 0 ? 0 : (recordIndex + 1) % records);
        var first = window.Source + 1 + recordIndex * window.SampleCount;
        return [records, recordIndex, .. Enumerable.Range(first, window.SampleCount).Select(a => registers[(ushort)a])];
    }

    private void Write(byte unitId, ushort address, ushort value)
    {
        Registers(unitId)[address] = value;
        foreach (var rule in rules.Where(r => r.Unit == unitId && r.Address == address && (r.Value is null || r.Value == value)))
        {
            if (rule.SetsIndex)
            {
                foreach (var window in windows.Where(w => w.Unit == unitId))
                {
                    window.NextRecordIndex = value;
                }
            }
            else if (rule.AfterSeconds <= 0)
            {
                Registers(rule.TargetUnit)[rule.TargetAddress] = rule.TargetValue;
            }
            else
            {
                _ = SetLaterAsync(rule);
            }
        }
    }

    private async Task SetLaterAsync(Rule rule)
    {
        try
        {
            await Task.Delay(TimeSpan.FromSeconds(rule.AfterSeconds), stopping.Token);
            lock (sync)
            {
                Registers(rule.TargetUnit)[rule.TargetAddress] = rule.TargetValue;
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    private sealed record Rule(byte Unit, ushort Address, ushort? Value, byte TargetUnit, ushort TargetAddress, ushort TargetValue, double AfterSeconds, bool SetsIndex = false);

    private sealed record Window(byte Unit, ushort From, ushort To, int SampleCount, ushort Source)
    {
        public Dictionary<ushort, ushort> RecordIndexes { get; } = new();

        public ushort? NextRecordIndex { get; set; }
    }
}
