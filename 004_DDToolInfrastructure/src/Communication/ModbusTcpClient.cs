/*
 * Sends Modbus TCP requests to devices on port 502 and returns each reply without its 6-byte
 * header, with every network step limited by the timeout in the user configuration. There are two
 * modes, and they share the same helpers. The one-shot methods open a new TcpClient per request
 * through SendReceive. ConnectAsync stores a client per IP address, which the KeepingConnection
 * methods reuse through SendReceiveWithoutConnection until Disconnect closes it. The
 * Create*Command helpers build the request body, CreateModbusTcpCommand adds the header, and
 * ReadResponse collects the reply. A caller-chosen Guid ties each request to a stored
 * CancellationTokenSource, and the kept-connection methods need ConnectAsync to have stored that
 * source first.
 */
using DDTool.Application.Config;
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.Common.Interface;
using DDTool.Domain.Communication;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace DDTool.Infrastructure.Communication
{
    public class ModbusTcpClient : IModbusTcpClient, IDisposable
    {
        private readonly IUserConfigService userConfigService;
        private bool disposed = false;
        /// <summary>
        /// Bytes of the header before the unit id: transaction id, protocol id and length, two
        /// bytes each. ReadResponse strips them and takes the length from offsets 4 and 5.
        /// </summary>
        private static readonly int modbusTcpHeaderLength = 6;

        /// <summary>
        /// Keyed by the caller's cancel id. One-shot requests hold their source only for the call.
        /// ConnectAsync adds one that stays until Disconnect, Cancel or disposal, and the
        /// kept-connection requests look that one up.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> cancellationTokenSources = new ConcurrentDictionary<Guid, CancellationTokenSource>();
        /// <summary>
        /// One kept client per device address. ConnectAsync sets it, and
        /// SendReceiveWithoutConnection replaces it after a read timeout.
        /// </summary>
        private readonly ConcurrentDictionary<IPAddress, TcpClient> tcpClientsForKeepingConnection = new ConcurrentDictionary<IPAddress, TcpClient>();
        /// <summary>
        /// Stream taken from a kept client on its first use and cached per address.
        /// </summary>
        private readonly ConcurrentDictionary<IPAddress, NetworkStream> streamsForKeepingConnection = new ConcurrentDictionary<IPAddress, NetworkStream>();
        private readonly int modbusPortNumber = 502; // store base portnumber(default:502)

        public ModbusTcpClient(IUserConfigService userConfigService)
        {
            this.userConfigService = userConfigService;
        }
        ~ModbusTcpClient()
        {
            // The finalizer path only marks the instance disposed and does not touch the stored
            // sources, clients or streams.
            Dispose(false);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Only an explicit Dispose releases every stored source, client and stream.
                if (disposing)
                {
                    foreach (var kvp in cancellationTokenSources)
                    {
                        kvp.Value.Dispose();
                    }

                    foreach (var kvp in tcpClientsForKeepingConnection)
                    {
                        kvp.Value.Dispose();
                    }

                    foreach (var kvp in streamsForKeepingConnection)
                    {
                        kvp.Value.Dispose();
                    }
                }
                disposed = true;
            }
        }
        /// <summary>
        /// Explicit implementation, so callers reach it through an IDisposable reference or a using
        /// statement.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sends a PDU the caller builds: unitId and functionCode go in front of data, then the
        /// header is added. The cancel-id handling below is the same in every one-shot method.
        /// </summary>
        async Task<CommunicationResults<byte[]>> IModbusTcpClient.SendAsync(IPAddress iPAddress, byte unitId, byte functionCode, byte[] data, Guid cancelId)
        {
            // A request still running under this id is cancelled, so the newest request with an id
            // supersedes the older one. The older request's SendReceive then ends with a cancelled
            // result.
            if (this.cancellationTokenSources.TryRemove(cancelId, out var cancellationTokenSource))
            {
                cancellationTokenSource.Cancel(false);
                cancellationTokenSource.Dispose();
            }

            var cts = new CancellationTokenSource();
            // TryAdd fails if another call stored a source for the same id between the removal and
            // here. In that case this request still runs on its own token, but that token is not
            // the one stored under the id.
            this.cancellationTokenSources.TryAdd(cancelId, cts);

            var payload = new byte[] { unitId, functionCode }.Concat(data).ToArray();
            var command = CreateModbusTcpCommand(payload);
            var result = await SendReceive(iPAddress, command, cts.Token);

            // Removes the entry only if it still holds this call's own source. A newer request
            // under the same id that replaced it keeps its source.
            if (this.cancellationTokenSources.TryRemove(new KeyValuePair<Guid, CancellationTokenSource>(cancelId, cts)))
            {
                cts.Cancel(false);
                cts.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Reads numberOfElement holding registers with function 0x03, starting at dataAddress. The
        /// reply bytes after the header are returned as they came.
        /// </summary>
        async Task<CommunicationResults<byte[]>> IModbusTcpClient.ReadAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, Guid cancelId)
        {
            if (this.cancellationTokenSources.TryRemove(cancelId, out var cancellationTokenSource))
            {
                cancellationTokenSource.Cancel(false);
                cancellationTokenSource.Dispose();
            }

            var cts = new CancellationTokenSource();
            this.cancellationTokenSources.TryAdd(cancelId, cts);

            var command = CreateModbusTcpCommand(CreateReadCommand(unitId, dataAddress, numberOfElement));
            var result = await SendReceive(iPAddress, command, cts.Token);

            if (this.cancellationTokenSources.TryRemove(new KeyValuePair<Guid, CancellationTokenSource>(cancelId, cts)))
            {
                cts.Cancel(false);
                cts.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Writes registers with function 0x10 from raw bytes, which go out unchanged; their length
        /// is not compared with the byte count. The byte count is twice the register count, e.g. 3
        /// registers give 6.
        /// </summary>
        async Task<CommunicationResults<byte[]>> IModbusTcpClient.WriteAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, byte numberOfElement, byte[] data, Guid cancelId)
        {
            if (this.cancellationTokenSources.TryRemove(cancelId, out var cancellationTokenSource))
            {
                cancellationTokenSource.Cancel(false);
                cancellationTokenSource.Dispose();
            }

            var cts = new CancellationTokenSource();
            this.cancellationTokenSources.TryAdd(cancelId, cts);

            var command = CreateModbusTcpCommand(CreateWriteCommand(
                unitId, dataAddress, numberOfElement, (byte)(numberOfElement * 2), data
            ));
            var result = await SendReceive(iPAddress, command, cts.Token);

            if (this.cancellationTokenSources.TryRemove(new KeyValuePair<Guid, CancellationTokenSource>(cancelId, cts)))
            {
                cts.Cancel(false);
                cts.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Like the byte overload, but IntegerHelper turns the ushort values into bytes. The byte
        /// count is cast to byte and keeps only the low 8 bits of numberOfElement * 2, e.g. 130
        /// registers give 260, sent as 4.
        /// </summary>
        async Task<CommunicationResults<byte[]>> IModbusTcpClient.WriteAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, ushort[] data, Guid cancelId)
        {
            if (this.cancellationTokenSources.TryRemove(cancelId, out var cancellationTokenSource))
            {
                cancellationTokenSource.Cancel(false);
                cancellationTokenSource.Dispose();
            }

            var cts = new CancellationTokenSource();
            this.cancellationTokenSources.TryAdd(cancelId, cts);

            var command = CreateModbusTcpCommand(CreateWriteCommand(
                unitId, dataAddress, numberOfElement, (byte)(numberOfElement * 2), data
            ));
            var result = await SendReceive(iPAddress, command, cts.Token);

            if (this.cancellationTokenSources.TryRemove(new KeyValuePair<Guid, CancellationTokenSource>(cancelId, cts)))
            {
                cts.Cancel(false);
                cts.Dispose();
            }
            return result;
        }


        /// <summary>
        /// Variant for signed values, whose bytes come from CreateWriteCommandAsShort.
        /// </summary>
        async Task<CommunicationResults<byte[]>> IModbusTcpClient.WriteAsShortAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, short[] data, Guid cancelId)
        {
            if (this.cancellationTokenSources.TryRemove(cancelId, out var cancellationTokenSource))
            {
                cancellationTokenSource.Cancel(false);
                cancellationTokenSource.Dispose();
            }

            var cts = new CancellationTokenSource();
            this.cancellationTokenSources.TryAdd(cancelId, cts);

            var command = CreateModbusTcpCommand(CreateWriteCommandAsShort(
                unitId, dataAddress, numberOfElement, (byte)(numberOfElement * 2), data
            ));
            var result = await SendReceive(iPAddress, command, cts.Token);

            if (this.cancellationTokenSources.TryRemove(new KeyValuePair<Guid, CancellationTokenSource>(cancelId, cts)))
            {
                cts.Cancel(false);
                cts.Dispose();
            }
            return result;
        }


        /// <summary>
        /// Writes one register with function 0x06, putting data at dataAddress.
        /// </summary>
        async Task<CommunicationResults<byte[]>> IModbusTcpClient.OrderAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort data, Guid cancelId)
        {
            if (this.cancellationTokenSources.TryRemove(cancelId, out var cancellationTokenSource))
            {
                cancellationTokenSource.Cancel(false);
                cancellationTokenSource.Dispose();
            }

            var cts = new CancellationTokenSource();
            this.cancellationTokenSources.TryAdd(cancelId, cts);

            var command = CreateModbusTcpCommand(CreateOrderCommand(unitId, dataAddress, data));
            var result = await SendReceive(iPAddress, command, cts.Token);

            if (this.cancellationTokenSources.TryRemove(new KeyValuePair<Guid, CancellationTokenSource>(cancelId, cts)))
            {
                cts.Cancel(false);
                cts.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Cancels whatever request or kept connection holds this id's source, then drops the
        /// entry. An unknown id does nothing, and exceptions raised while cancelling are swallowed.
        /// </summary>
        void IModbusTcpClient.Cancel(Guid cancelId)
        {
            try
            {
                if (this.cancellationTokenSources.TryRemove(cancelId, out var target))
                {
                    target.Cancel();
                    target.Dispose();
                }
            }
            catch (Exception)
            { }
        }


        /// <summary>
        /// Opens the kept connection used by the KeepingConnection methods. Returns true only when
        /// the connect finished within the configured timeout without being cancelled.
        /// </summary>
        async Task<bool> IModbusTcpClient.ConnectAsync(IPAddress iPAddress, Guid cancelId)
        {
            try
            {
                // reconnect
                if (tcpClientsForKeepingConnection.TryGetValue(iPAddress, out var tcpClient))
                {
                    // An existing client for this address is closed before its entry is removed.
                    // If another thread changed the entry in between, TryRemove on the exact pair
                    // fails and the method returns false.
                    tcpClient.Close();
                    tcpClient.Dispose();

                    if (!tcpClientsForKeepingConnection.TryRemove(new KeyValuePair<IPAddress, TcpClient>(iPAddress, tcpClient)))
                        return false;
                }

                tcpClient = new TcpClient();

                // Fails if another call stored a client for this address after the removal; then
                // false is returned and this new client is not kept.
                if (!tcpClientsForKeepingConnection.TryAdd(iPAddress, tcpClient))
                    return false;

                // The source is reused if the id already exists, and it stays in the dictionary
                // after the connect because the kept-connection requests look it up by the same
                // id.
                if (!cancellationTokenSources.TryGetValue(cancelId, out var cts))
                {
                    cts = new CancellationTokenSource();
                    cancellationTokenSources.TryAdd(cancelId, cts);
                }
                // Unlike SendReceive, no SendTimeout or ReceiveTimeout is set on this socket; only
                // WaitAsync limits each step.
                var connectResults = await WaitAsync(tcpClient.ConnectAsync(iPAddress, this.modbusPortNumber, cts.Token).AsTask(), cts.Token);
                return !connectResults.IsAnyErrorOccured;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Fails at once with an all-false result when no source is stored under cancelId, as
        /// before ConnectAsync or after Disconnect or Cancel. The source is not removed afterwards,
        /// so the id stays usable for further requests.
        /// </summary>
        async Task<CommunicationResults<byte[]>> IModbusTcpClient.ReadAsyncKeepingConnection(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, Guid cancelId)
        {
            if (!cancellationTokenSources.TryGetValue(cancelId, out var cts))
            {
                return new CommunicationResults<byte[]>(false, false, false, false, Array.Empty<byte>());
            }

            var command = CreateModbusTcpCommand(CreateReadCommand(unitId, dataAddress, numberOfElement));
            var result = await SendReceiveWithoutConnection(iPAddress, command, cts.Token);

            return result;
        }

        /// <summary>
        /// Byte-data 0x10 write over the kept connection, with the same cancel-id rule as
        /// ReadAsyncKeepingConnection.
        /// </summary>
        async Task<CommunicationResults<byte[]>> IModbusTcpClient.WriteAsyncKeepingConnection(IPAddress iPAddress, byte unitId, ushort dataAddress, byte numberOfElement, byte[] data, Guid cancelId)
        {
            if (!cancellationTokenSources.TryGetValue(cancelId, out var cts))
            {
                return new CommunicationResults<byte[]>(false, false, false, false, Array.Empty<byte>());
            }
            var command = CreateModbusTcpCommand(CreateWriteCommand(
            unitId, dataAddress, numberOfElement, (byte)(numberOfElement * 2), data
            ));
            var result = await SendReceiveWithoutConnection(iPAddress, command, cts.Token);
            return result;
        }

        /// <summary>
        /// ushort-data variant of the kept-connection 0x10 write.
        /// </summary>
        async Task<CommunicationResults<byte[]>> IModbusTcpClient.WriteAsyncKeepingConnection(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, ushort[] data, Guid cancelId)
        {
            if (!cancellationTokenSources.TryGetValue(cancelId, out var cts))
            {
                return new CommunicationResults<byte[]>(false, false, false, false, Array.Empty<byte>());
            }
            var command = CreateModbusTcpCommand(CreateWriteCommand(
            unitId, dataAddress, numberOfElement, (byte)(numberOfElement * 2), data
            ));
            var result = await SendReceiveWithoutConnection(iPAddress, command, cts.Token);

            return result;
        }

        /// <summary>
        /// Single-register 0x06 write over the kept connection.
        /// </summary>
        async Task<CommunicationResults<byte[]>> IModbusTcpClient.OrderAsyncKeepingConnection(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort data, Guid cancelId)
        {
            if (!cancellationTokenSources.TryGetValue(cancelId, out var cts))
            {
                return new CommunicationResults<byte[]>(false, false, false, false, Array.Empty<byte>());
            }

            var command = CreateModbusTcpCommand(CreateOrderCommand(unitId, dataAddress, data));
            var result = await SendReceiveWithoutConnection(iPAddress, command, cts.Token);
            return result;
        }

        /// <summary>
        /// Closes the kept client and cancels the id's source, so a kept-connection request still
        /// waiting ends as cancelled and later ones fail at the lookup. Returns true even when
        /// nothing was stored, and the cached stream for the address stays in its dictionary.
        /// </summary>
        bool IModbusTcpClient.Disconnect(IPAddress iPAddress, Guid cancelId)
        {
            try
            {
                if (tcpClientsForKeepingConnection.TryGetValue(iPAddress, out var tcpClient))
                {
                    tcpClient.Close();
                    tcpClient.Dispose();

                    // False here means another thread replaced the client entry after it was read.
                    if (!tcpClientsForKeepingConnection.TryRemove(new KeyValuePair<IPAddress, TcpClient>(iPAddress, tcpClient)))
                        return false;
                }

                if (this.cancellationTokenSources.TryRemove(cancelId, out var target))
                {
                    target.Cancel(false);
                    target.Dispose();
                }
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Runs one request on a new connection: connect, write, then ReadResponse, each limited by
        /// WaitAsync. The socket timeouts come from the same config value, e.g. 3 s gives 3000 ms.
        /// The client and stream are disposed when the method returns.
        /// </summary>
        private async Task<CommunicationResults<byte[]>> SendReceive(IPAddress iPAddress, byte[] command, CancellationToken cancellationToken, [CallerMemberName] string callerMethodName = "")
        {
            try
            {
                using var tcpclient = new TcpClient();
                tcpclient.SendTimeout = (int)(this.userConfigService.ConfigObject.CommunicationTimeout.TotalMilliseconds);
                tcpclient.ReceiveTimeout = tcpclient.SendTimeout;
                var connectedWaitResults = await WaitAsync(tcpclient.ConnectAsync(iPAddress, this.modbusPortNumber, cancellationToken).AsTask(), cancellationToken);
                // A connect that timed out or was cancelled returns its flags with no data.
                // Exceptions such as a refused connection are rethrown by WaitAsync and end in the
                // catch below.
                if (connectedWaitResults.IsAnyErrorOccured)
                {
                    return new CommunicationResults<byte[]>(connectedWaitResults, Array.Empty<byte>());
                }

                using var stream = tcpclient.GetStream();

                var writeWaitResults = await WaitAsync(stream.WriteAsync(command, cancellationToken).AsTask(), cancellationToken);
                if (writeWaitResults.IsAnyErrorOccured)
                {
                    return new CommunicationResults<byte[]>(writeWaitResults, Array.Empty<byte>());
                }

                return await ReadResponse(stream, cancellationToken);
            }
            catch (Exception)
            {
            }
            // Every exception ends here as a result with all four flags false and no data.
            return new CommunicationResults<byte[]>(false, false, false, false, Array.Empty<byte>());
        }

        /// <summary>
        /// Runs one request on the kept client for this address without connecting. A missing
        /// client throws and so ends in the all-false result.
        /// </summary>
        private async Task<CommunicationResults<byte[]>> SendReceiveWithoutConnection(IPAddress iPAddress, byte[] command, CancellationToken cancellationToken, [CallerMemberName] string callerMethodName = "")
        {
            try
            {
                var tcpclient = tcpClientsForKeepingConnection.GetValueOrDefault(iPAddress);
                if (tcpclient is null)
                    throw new InvalidOperationException("tcp client can not be got with this ip address...");

                // The first request after ConnectAsync takes the stream from the client and caches
                // it. TryAdd fails only if another call cached a stream first.
                if (!streamsForKeepingConnection.TryGetValue(iPAddress, out var stream))
                {
                    stream = tcpclient.GetStream();
                    if (!streamsForKeepingConnection.TryAdd(iPAddress, stream))
                        throw new InvalidOperationException("stream addition failed...");
                }

                // A cached stream that can no longer read or write is replaced, for this call
                // only, by a new stream from the current client. The cached entry is not updated.
                if (!stream.CanWrite || !stream.CanRead)
                    stream = tcpclient.GetStream();

                var writeWaitResults = await WaitAsync(stream.WriteAsync(command, cancellationToken).AsTask(), cancellationToken);

                if (writeWaitResults.IsAnyErrorOccured)
                {
                    return new CommunicationResults<byte[]>(writeWaitResults, Array.Empty<byte>());
                }

                var response = await ReadResponse(stream, cancellationToken);
                if (response.IsTimeout)
                {
                    // The read that timed out stays pending and would take the device's late answer,
                    // so the kept connection is opened anew for the requests that follow. A failed
                    // connect leaves the timeout as the result.
                    tcpclient.Close();
                    var newTcpClient = new TcpClient();
                    // The indexer overwrites the entry without a check, so later requests use the
                    // new client even if the connect below fails.
                    tcpClientsForKeepingConnection[iPAddress] = newTcpClient;
                    try
                    {
                        await WaitAsync(newTcpClient.ConnectAsync(iPAddress, this.modbusPortNumber, cancellationToken).AsTask(), cancellationToken);
                    }
                    catch (Exception)
                    {
                    }
                }
                return response;
            }
            catch (Exception)
            {
            }
            return new CommunicationResults<byte[]>(false, false, false, false, Array.Empty<byte>());
        }

        /// <summary>
        /// Reads until the response holds as many bytes as its header's length field names, since
        /// a response may come in several TCP segments. A response cut short, by the peer closing
        /// the connection, is a failure.
        /// </summary>
        private async Task<CommunicationResults<byte[]>> ReadResponse(NetworkStream stream, CancellationToken cancellationToken)
        {
            // Fixed 1024-byte buffer; each read appends at readLength into the space left.
            var buffer = new byte[1024];
            var readLength = 0;
            CommunicationResults<int> readWaitResults;
            do
            {
                readWaitResults = await WaitAsync(stream.ReadAsync(buffer, readLength, buffer.Length - readLength, cancellationToken), cancellationToken);
                // A timeout, a cancellation or a read of zero bytes leaves the loop with what was
                // read so far.
                if (readWaitResults.IsAnyErrorOccured || readWaitResults.Option == 0)
                    break;
                // The loop needs 6 bytes until the header is in, then 6 plus the length field,
                // read high byte first from bytes 4 and 5. For example, a 0x03 reply for 2
                // registers has length 7 (unit id, function code, byte count, 4 data bytes), so
                // reading stops at 13 bytes.
                readLength += readWaitResults.Option;
            }
            while (readLength < ModbusTcpClient.modbusTcpHeaderLength + (readLength < ModbusTcpClient.modbusTcpHeaderLength ? 0 : ((buffer[4] << 8) | buffer[5])));

            // Timeout or cancellation flags pass through to the caller, and any partial reply is
            // dropped.
            if (readWaitResults.IsAnyErrorOccured)
            {
                return new CommunicationResults<byte[]>(readWaitResults, Array.Empty<byte>());
            }

            // The loop only stops early on a read of no bytes: the peer closed before the whole
            // response came.
            if (readWaitResults.Option == 0)
            {
                return new CommunicationResults<byte[]>(false, false, false, false, Array.Empty<byte>());
            }

            // Strips the header, so the result starts with the unit id and function code; in the
            // 13-byte example it holds 7 bytes. Because readLength is used, any bytes a read
            // brought beyond the length field's count are included too.
            var result = buffer.Skip(ModbusTcpClient.modbusTcpHeaderLength).Take(readLength - ModbusTcpClient.modbusTcpHeaderLength).ToArray();
            return new CommunicationResults<byte[]>(readWaitResults, result);
        }

        /// <summary>
        /// Builds unit id, function code 0x03, start address and register count. The last two come
        /// from IntegerHelper.ToBytes, giving 6 bytes in all.
        /// </summary>
        private static byte[] CreateReadCommand(byte unitId, ushort dataAddress, ushort numberOfElement)
        {
            var functionCode = new byte[] { unitId, 0x03 };
            var address = IntegerHelper.ToBytes(dataAddress);
            var numberOfElementBytes = IntegerHelper.ToBytes(numberOfElement);
            return [.. functionCode, .. address, .. numberOfElementBytes];
        }

        /// <summary>
        /// 0x10 body: unit id, code, address, register count, the given byte count, then the values
        /// turned into bytes.
        /// </summary>
        private static byte[] CreateWriteCommand(byte unitId, ushort dataAddress, ushort numberOfElement, byte byteCount, ushort[] data)
        {
            var functionCode = new byte[] { unitId, 0x10 };
            var address = IntegerHelper.ToBytes(dataAddress);
            var numberOfElementBytes = IntegerHelper.ToBytes(numberOfElement);
            return [.. functionCode, .. address, .. numberOfElementBytes, byteCount, .. IntegerHelper.ToBytes(data)];
        }

        /// <summary>
        /// Same layout as above, with data appended exactly as given.
        /// </summary>
        private static byte[] CreateWriteCommand(byte unitId, ushort dataAddress, ushort numberOfElement, byte byteCount, byte[] data)
        {
            var functionCode = new byte[] { unitId, 0x10 };
            var address = IntegerHelper.ToBytes(dataAddress);
            var numberOfElementBytes = IntegerHelper.ToBytes(numberOfElement);
            return [.. functionCode, .. address, .. numberOfElementBytes, byteCount, .. data];
        }

        private static byte[] CreateWriteCommandAsShort(byte unitId, ushort dataAddress, ushort numberOfElement, byte byteCount, short[] data)
        {
            var functionCode = new byte[] { unitId, 0x10 };
            var address = IntegerHelper.ToBytes(dataAddress);
            var numberOfElementBytes = IntegerHelper.ToBytes(numberOfElement);
            return [.. functionCode, .. address, .. numberOfElementBytes, byteCount, .. IntegerHelper.ToBytes(data)];
        }

        /// <summary>
        /// 0x06 body: unit id, code, address and the single value.
        /// </summary>
        private static byte[] CreateOrderCommand(byte unitId, ushort dataAddress, ushort data)
        {
            var functionCode = new byte[] { unitId, 0x06 };
            var address = IntegerHelper.ToBytes(dataAddress);
            return [.. functionCode, .. address, .. IntegerHelper.ToBytes(data)];
        }

        /// <summary>
        /// Adds the header in front: transaction id and protocol id, both zero, then the length of
        /// everything that follows, unit id included. A 6-byte read body gives length 6 and a
        /// 12-byte frame. Every request uses transaction id 0, and ReadResponse does not check it.
        /// </summary>
        private static byte[] CreateModbusTcpCommand(byte[] modbusCommand)
        {
            byte[] transactionId = new byte[2]; // 트랜잭션 ID
            byte[] protocolId = new byte[2]; // modbus tcp 프로토콜 식별자(2 bytes) 항상 0

            byte[] command = IntegerHelper.ToBytes((ushort)modbusCommand.Length);


            return [.. transactionId, .. protocolId, .. command, .. modbusCommand];
        }

        /// <summary>
        /// Limits a task by the configured timeout and the token, turning the outcome into flags:
        /// success, cancelled or timed out in the first three positions. Any other exception, e.g.
        /// a socket error, is rethrown to the caller's catch. On timeout the awaited task itself
        /// keeps running.
        /// </summary>
        private async Task<CommunicationResults> WaitAsync(Task task, CancellationToken cancellationToken)
        {
            try
            {
                await task.WaitAsync(this.userConfigService.ConfigObject.CommunicationTimeout, cancellationToken);
                return new CommunicationResults(true, false, false, false);
            }
            catch (OperationCanceledException)
            {
                return new CommunicationResults(false, true, false, false);
            }
            catch (TimeoutException)
            {
                return new CommunicationResults(false, false, true, false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as above for tasks with a value: Option carries the value on success and default(T)
        /// otherwise, e.g. 0 for a read's byte count.
        /// </summary>
        private async Task<CommunicationResults<T>> WaitAsync<T>(Task<T> task, CancellationToken cancellationToken)
        {
            try
            {
                var option = await task.WaitAsync(this.userConfigService.ConfigObject.CommunicationTimeout, cancellationToken);
                return new CommunicationResults<T>(true, false, false, false, option);
            }
            catch (OperationCanceledException)
            {
                return new CommunicationResults<T>(false, true, false, false, default(T));
            }
            catch (TimeoutException)
            {
                return new CommunicationResults<T>(false, false, true, false, default(T));
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
