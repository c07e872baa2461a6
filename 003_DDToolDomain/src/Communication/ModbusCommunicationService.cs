/*
 * Adapts the Modbus TCP client to IModbusCommunicationService through explicit interface
 * implementations, so these methods can be called only through the interface. Each operation
 * forwards to the matching client call and returns a timed-out result as it is. Otherwise it
 * checks that the raw reply (Option) starts with the expected unit ID and function code, and
 * builds a new result whose fourth flag is the opposite of that check. Reads also drop the three
 * leading reply bytes and convert the rest into register values. Any exception thrown during a
 * call becomes an all-false result with an empty payload.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DDTool.Domain.Common.ExtensionMethod;

namespace DDTool.Domain.Communication
{
    public class ModbusCommunicationService : IModbusCommunicationService
    {
        private readonly Common.Interface.IModbusTcpClient modbusTcpClient;

        /// <summary>
        /// Checks the reply against the caller's functionCode rather than a fixed one. Returns the
        /// whole raw reply as text from ToHexText, or an empty string on timeout.
        /// </summary>
        async Task<CommunicationResults<string>> IModbusCommunicationService.SendAsync(System.Net.IPAddress iPAddress, byte unitId, byte functionCode, byte[] data, Guid cancelId)
        {
            try
            {
                var communicationResults = await this.modbusTcpClient.SendAsync(iPAddress, unitId, functionCode, data, cancelId);
                if (communicationResults.IsTimeout)
                {
                    return new(communicationResults, string.Empty);
                }
                var isValidResponse = IsValidResponse(communicationResults.Option, unitId, functionCode);
                return new(communicationResults.IsSucceeded, communicationResults.IsCanceled, communicationResults.IsTimeout, !isValidResponse, communicationResults.Option.ToHexText());
            }
            catch (Exception)
            {
                // An exception is reported only as a failure, with neither the cancel flag nor the
                // timeout flag set.
                return new(false, false, false, false, string.Empty);
            }
        }

        async Task<CommunicationResults<ushort[]>> IModbusCommunicationService.ReadValuesAsync(System.Net.IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, Guid cancelId)
        {
            try
            {
                // The reply is checked against function code 0x03 (Read Holding Registers) inside
                // GetReadValues. If the check fails, the values are an empty array and the fourth
                // flag is set. For example, a reply of unit ID, 0x03, byte count and 4 data bytes
                // yields values converted from those 4 bytes.
                var communicationResults = await this.modbusTcpClient.ReadAsync(iPAddress, unitId, dataAddress, numberOfElement, cancelId);
                if (communicationResults.IsTimeout)
                {
                    return new(communicationResults, []);
                }
                var (isSuccess, values) = GetReadValues(communicationResults.Option, unitId);
                return new(communicationResults.IsSucceeded, communicationResults.IsCanceled, communicationResults.IsTimeout, !isSuccess, values);
            }
            catch (Exception)
            {
                return new(false, false, false, false, []);
            }
        }

        async Task<CommunicationResults> IModbusCommunicationService.WriteValuesAsync(System.Net.IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, ushort[] data, Guid cancelId)
        {
            try
            {
                // Every write checks for 0x10 (Write Multiple Registers), whatever the data type.
                // This overload takes the register count as a ushort and the data as ushort words.
                var communicationResults = await this.modbusTcpClient.WriteAsync(iPAddress, unitId, dataAddress, numberOfElement, data, cancelId);
                if (communicationResults.IsTimeout)
                {
                    return communicationResults;
                }
                var isValidResponse = IsValidResponse(communicationResults.Option, unitId, 0x10);
                return new(communicationResults.IsSucceeded, communicationResults.IsCanceled, communicationResults.IsTimeout, !isValidResponse);
            }
            catch (Exception)
            {
                return new(false, false, false, false);
            }
        }

        async Task<CommunicationResults> IModbusCommunicationService.WriteValuesAsync(System.Net.IPAddress iPAddress, byte unitId, ushort dataAddress, byte numberOfElement, byte[] data, Guid cancelId)
        {
            try
            {
                // In this overload numberOfElement is a byte and the payload is raw bytes; the
                // password writes use this form.
                var communicationResults = await this.modbusTcpClient.WriteAsync(iPAddress, unitId, dataAddress, numberOfElement, data, cancelId);
                if (communicationResults.IsTimeout)
                {
                    return communicationResults;
                }
                var isValidResponse = IsValidResponse(communicationResults.Option, unitId, 0x10);
                return new(communicationResults.IsSucceeded, communicationResults.IsCanceled, communicationResults.IsTimeout, !isValidResponse);
            }
            catch (Exception)
            {
                return new(false, false, false, false);
            }
        }

        async Task<CommunicationResults> IModbusCommunicationService.WriteShortValuesAsync(System.Net.IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, short[] data, Guid cancelId)
        {
            try
            {
                // Same flow as the other writes, but the signed values go to WriteAsShortAsync.
                var communicationResults = await this.modbusTcpClient.WriteAsShortAsync(iPAddress, unitId, dataAddress, numberOfElement, data, cancelId);
                if (communicationResults.IsTimeout)
                {
                    return communicationResults;
                }
                var isValidResponse = IsValidResponse(communicationResults.Option, unitId, 0x10);
                return new(communicationResults.IsSucceeded, communicationResults.IsCanceled, communicationResults.IsTimeout, !isValidResponse);
            }
            catch (Exception)
            {
                return new(false, false, false, false);
            }
        }

        async Task<CommunicationResults> IModbusCommunicationService.OrderAsync(System.Net.IPAddress iPAddress, byte unitId, ushort dataAddress, ushort data, Guid cancelId)
        {
            try
            {
                // Writes one register and checks the reply against function code 0x06 (Write
                // Single Register).
                var communicationResults = await this.modbusTcpClient.OrderAsync(iPAddress, unitId, dataAddress, data, cancelId);
                if (communicationResults.IsTimeout)
                {
                    return communicationResults;
                }
                var isValidResponse = IsValidResponse(communicationResults.Option, unitId, 0x06);
                return new(communicationResults.IsSucceeded, communicationResults.IsCanceled, communicationResults.IsTimeout, !isValidResponse);
            }
            catch (Exception)
            {
                return new(false, false, false, false);
            }
        }

        async Task<bool> IModbusCommunicationService.ConnectAsync(System.Net.IPAddress iPAddress, Guid cancelId)
        {
            // Connect and Disconnect pass straight through with no exception handling, unlike the
            // other operations.
            return await this.modbusTcpClient.ConnectAsync(iPAddress, cancelId);
        }

        async Task<CommunicationResults<ushort[]>> IModbusCommunicationService.ReadValuesAsyncKeepingConnection(System.Net.IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, Guid cancelId)
        {
            try
            {
                // Same handling as ReadValuesAsync, but it calls the client's KeepingConnection
                // read.
                var communicationResults = await this.modbusTcpClient.ReadAsyncKeepingConnection(iPAddress, unitId, dataAddress, numberOfElement, cancelId);
                if (communicationResults.IsTimeout)
                {
                    return new(communicationResults, []);
                }
                var (isSuccess, values) = GetReadValues(communicationResults.Option, unitId);
                return new(communicationResults.IsSucceeded, communicationResults.IsCanceled, communicationResults.IsTimeout, !isSuccess, values);
            }
            catch (Exception)
            {
                return new(false, false, false, false, []);
            }
        }

        async Task<CommunicationResults> IModbusCommunicationService.WriteValuesAsyncKeepingConnection(System.Net.IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, ushort[] data, Guid cancelId)
        {
            try
            {
                // Same handling as the ushort WriteValuesAsync, but it calls the client's
                // KeepingConnection write.
                var communicationResults = await this.modbusTcpClient.WriteAsyncKeepingConnection(iPAddress, unitId, dataAddress, numberOfElement, data, cancelId);
                if (communicationResults.IsTimeout)
                {
                    return communicationResults;
                }
                var isValidResponse = IsValidResponse(communicationResults.Option, unitId, 0x10);
                return new(communicationResults.IsSucceeded, communicationResults.IsCanceled, communicationResults.IsTimeout, !isValidResponse);
            }
            catch (Exception)
            {
                return new(false, false, false, false);
            }
        }

        async Task<CommunicationResults> IModbusCommunicationService.WriteValuesAsyncKeepingConnection(System.Net.IPAddress iPAddress, byte unitId, ushort dataAddress, byte numberOfElement, byte[] data, Guid cancelId)
        {
            try
            {
                // Same handling as the byte-array WriteValuesAsync, but over the KeepingConnection
                // write.
                var communicationResults = await this.modbusTcpClient.WriteAsyncKeepingConnection(iPAddress, unitId, dataAddress, numberOfElement, data, cancelId);
                if (communicationResults.IsTimeout)
                {
                    return communicationResults;
                }
                var isValidResponse = IsValidResponse(communicationResults.Option, unitId, 0x10);
                return new(communicationResults.IsSucceeded, communicationResults.IsCanceled, communicationResults.IsTimeout, !isValidResponse);
            }
            catch (Exception)
            {
                return new(false, false, false, false);
            }
        }

        async Task<CommunicationResults> IModbusCommunicationService.OrderAsyncKeepingConnection(System.Net.IPAddress iPAddress, byte unitId, ushort dataAddress, ushort data, Guid cancelId)
        {
            try
            {
                // Same handling as OrderAsync, with 0x06 checked, but over the KeepingConnection
                // call.
                var communicationResults = await this.modbusTcpClient.OrderAsyncKeepingConnection(iPAddress, unitId, dataAddress, data, cancelId);
                if (communicationResults.IsTimeout)
                {
                    return communicationResults;
                }
                var isValidResponse = IsValidResponse(communicationResults.Option, unitId, 0x06);
                return new(communicationResults.IsSucceeded, communicationResults.IsCanceled, communicationResults.IsTimeout, !isValidResponse);
            }
            catch (Exception)
            {
                return new(false, false, false, false);
            }
        }

        bool IModbusCommunicationService.Disconnect(System.Net.IPAddress iPAddress, Guid cancelId)
        {
            return this.modbusTcpClient.Disconnect(iPAddress, cancelId);
        }

        void IModbusCommunicationService.Cancel(Guid cancelId)
        {
            // Forwards the same Guid that callers pass into each operation.
            this.modbusTcpClient.Cancel(cancelId);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="modbusTcpClient">ModbusTCPを扱うクライアント</param>
        public ModbusCommunicationService(Common.Interface.IModbusTcpClient modbusTcpClient)
        {
            this.modbusTcpClient = modbusTcpClient;
        }

        /// <summary>
        /// 通信可能か判定する
        /// </summary> 
        /// <returns>通信可能な場合true</returns>
        private bool CanOperate()
        { 
            return true;
        }

        private static (bool isSuccess, ushort[] values) GetReadValues(byte[] response, byte unitId)
        {
            //解釈可能か判断
            if (!IsValidResponse(response, unitId, 0x03))
            {
                return (false, []);
            }
            return (true, response.Skip(modbusHeaderLength).ToArray().ToUShortValues());
        }

        private static (bool isSuccess, short[] values) GetShortReadValues(byte[] response, byte unitId)
        {
            //解釈可能か判断
            if (!IsValidResponse(response, unitId, 0x03))
            {
                return (false, []);
            }
            return (true, response.Skip(modbusHeaderLength).ToArray().ToShortValues());
        }

        /// <summary>
        /// 応答内容が解釈可能な内容であるか判定する
        /// </summary>
        /// <param name="response">応答</param>
        /// <param name="unitId">ユニットID</param>
        /// <param name="functionCode">ファンクションコード</param>
        /// <returns>解釈可能な応答であればtrue</returns>
        private static bool IsValidResponse(byte[] response, byte unitId, byte functionCode)
        {
            // The && chain stops at the first false test, so bytes 0 and 1 are indexed only after
            // the length check has passed. A Modbus exception reply carries the function code with
            // its high bit set (for example 0x83 for a read), so it fails the function-code test.
            return IsValidLength(response) && IsValidUnitId(response, unitId) && IsValidFunctionCode(response, functionCode);
        }

        /// <summary>
        /// 応答の長さが妥当であるか判定する
        /// </summary>
        /// <param name="response">応答</param>
        /// <returns>妥当な長さの場合true</returns>
        private static bool IsValidLength(byte[] response)
        {
            // Requires at least one byte after the three header bytes, so a reply of exactly 3
            // bytes is rejected.
            return response.Length > modbusHeaderLength;
        }

        /// <summary>
        /// 応答のユニットIDが妥当であるか判定する
        /// </summary>
        /// <param name="response">応答</param>
        /// <param name="unitId">ユニットID</param>
        /// <returns>unitIdが一致していればtrue</returns>
        private static bool IsValidUnitId(byte[] response, byte unitId)
        {
            // The reply is read with the unit ID at byte 0 and the function code at byte 1.
            return response[0] == unitId;
        }

        /// <summary>
        /// 応答のファンクションコードが妥当であるか判定する
        /// </summary>
        /// <param name="response">応答</param>
        /// <param name="functionCode">ファンクションコード</param>
        /// <returns>functionCodeが一致していればtrue</returns>
        private static bool IsValidFunctionCode(byte[] response, byte functionCode)
        {
            return response[1] == functionCode;
        }

        /// <summary>
        /// These three bytes are the unit ID, the function code and one more byte; in a 0x03 reply,
        /// Modbus puts the data byte count in that third byte.
        /// </summary>
        private static readonly int modbusHeaderLength = 3;
    }
}
