/*
 * Implements the K6pm device operations on top of an injected Modbus service, sending every
 * request with the same unit ID. Each operation is one or more register reads or writes followed
 * by checks, and most wrap their work in a try/finally that raises and then clears the shared
 * IsInCommunicationProcess flag, firing OnIsInCommunicationProcessChanged on each change. Setting
 * writes (device address, initial settings) end with a software reset and a fixed wait. The
 * looping reads ReadStatus and ReadCellTempListKeepingConnection watch the
 * isRepetitionCancelRequested field, which CancelRepetitionProcess sets from outside. Device-log
 * members of ICommunicationService are not supported; ConnectAsync and Disconnect are passed
 * straight to the Modbus service.
 */
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;
using System.Net;

namespace DDTool.Domain.Communication;

/// <summary>
/// Members are implemented explicitly, so callers must hold the object as IK6pmCommunicationService
/// or ICommunicationService to reach them.
/// </summary>
public class K6pmCommunicationService : IK6pmCommunicationService
{
    /// <summary>
    /// All traffic goes through this one injected service, including connect, disconnect and cancel
    /// by Guid.
    /// </summary>
    private readonly IModbusCommunicationService modbusCommunicationService;

    /// <summary>
    /// Set by CancelRepetitionProcess and cleared at the start and in the finally of each looping
    /// read, so a request made while no loop runs is discarded when the next loop begins.
    /// </summary>
    private bool isRepetitionCancelRequested;

    /// <summary>
    /// Raised on every assignment to IsInCommunicationProcess, even when the value is unchanged;
    /// listeners must read the property to learn the new state.
    /// </summary>
    public event EventHandler OnIsInCommunicationProcessChanged;

    /// <summary>
    /// A single bool shared by all operations, not a counter: whichever operation finishes first
    /// sets it to false.
    /// </summary>
    private bool isInCommunicationProcess;

    public bool IsInCommunicationProcess
    {
        get => isInCommunicationProcess;
        // The private setter routes through ChangeIsInCommunicationProcess so the event fires on
        // every assignment.
        private set => ChangeIsInCommunicationProcess(value);
    }

    /// <summary>
    /// Passed as the unit ID in every Modbus request this class sends.
    /// </summary>
    private readonly byte unitID = 255;

    /// <summary>
    /// Delay in milliseconds, as Task.Delay(int) takes it, used after a software reset and after a
    /// threshold write.
    /// </summary>
    public static readonly int waitAfterReset = 3000;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public K6pmCommunicationService(IModbusCommunicationService modbusCommunicationService)
    {
        // The Modbus service is the only dependency and is kept for the object's lifetime.
        this.modbusCommunicationService = modbusCommunicationService;
    }

    /// <summary>
    /// 通信中フラグの値を変更しイベントトリガを発火
    /// </summary>
    private void ChangeIsInCommunicationProcess(bool value)
    {
        // The field is updated before the event is raised, so handlers that read
        // IsInCommunicationProcess see the new value.
        isInCommunicationProcess = value;
        OnIsInCommunicationProcessChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// K6PMとの通信テスト
    /// </summary>
    async Task<CommunicationResults<(K6pmModels? modelInfo, uint? firmVersionInfoMain, uint? firmVersionInfoSub)>> IK6pmCommunicationService.CommunicationTest(
        IPAddress iPAddress,
        IDeviceAddress deviceAddress,
        Guid cancelId)
    {
        // The flag is set before the try, and the finally clears it on every return path,
        // including the early ones.
        IsInCommunicationProcess = true;

        try
        {
            // 機種名取得
            CommunicationResults<ushort[]> communicationResults =
                await modbusCommunicationService.ReadValuesAsync(
                    iPAddress,
                    unitID,
                    address: 49154,
                    wordNum: K6pmDataRange.ProductCode,
                    cancelId);

            // The word count is checked as well as the error flag, because the model check below
            // indexes into Option.
            if (communicationResults.IsAnyErrorOccured ||
                communicationResults.Option.Length != K6pmDataRange.ProductCode)
            {
                // On a failed product-code read, the read's own status is returned with all three
                // values null.
                return new CommunicationResults<(K6pmModels? modelInfo, uint? firmVersionInfoMain, uint? firmVersionInfoSub)>(
                    communicationResults,
                    (null, null, null));
            }

            K6pmModels? modelInfo;
            // Only the TH variant is accepted; any other product code falls to the else branch.
            if (K6pm.IsK6pmTh(communicationResults.Option))
            {
                modelInfo = K6pmModels.TH;
            }
            else
            {
                // The product-code read succeeded here, so the returned status reports success
                // while modelInfo is null; callers must check the value as well as the flags.
                return new CommunicationResults<(K6pmModels? modelInfo, uint? firmVersionInfoMain, uint? firmVersionInfoSub)>(
                    communicationResults,
                    (null, null, null));
            }

            // ファームウェアバージョン情報取得
            communicationResults =
                await modbusCommunicationService.ReadValuesAsync(
                    iPAddress,
                    unitID,
                    address: 2,
                    wordNum: K6pmDataRange.Command_Param_1,
                    cancelId);

            // If the firmware read fails, the model found so far is still returned with null
            // version numbers.
            if (communicationResults.IsAnyErrorOccured ||
                communicationResults.Option.Length != K6pmDataRange.Command_Param_1)
            {
                // The failed firmware read's status is returned so the caller sees why the version
                // is missing.
                return new CommunicationResults<(K6pmModels? modelInfo, uint? firmVersionInfoMain, uint? firmVersionInfoSub)>(
                    communicationResults,
                    (modelInfo, null, null));
            }

            // Only the first word is used. On a little-endian machine GetBytes returns the low
            // byte first and the reverse puts the high byte first; for example, 0x0102 gives main
            // 1 and sub 2.
            byte[] firmVersionInfo = BitConverter.GetBytes(communicationResults.Option[0]);
            Array.Reverse(firmVersionInfo);

            // ネットワーク設定取得
            CommunicationResults<ushort[]> deviceIpAddressResults =
                await modbusCommunicationService.ReadValuesAsync(
                    iPAddress,
                    unitID,
                    49664,
                    K6pmDataRange.Command_Param_2,
                    cancelId);

            // Network reads are best effort: a failure only leaves that part of deviceAddress
            // unchanged and does not end the test.
            if (deviceIpAddressResults.IsSucceeded)
            {
                // The four address bytes are the bytes of Option[0] followed by those of
                // Option[1], in the order ToBytes returns them. No length check is made, so both
                // words must be present.
                byte[] ipAddress = [.. deviceIpAddressResults.Option[0].ToBytes(), .. deviceIpAddressResults.Option[1].ToBytes()];
                deviceAddress.DevIpAddress.Address = new IPAddress(ipAddress);
            }

            // The subnet mask is read from the register two words above the IP address, again as
            // two words.
            CommunicationResults<ushort[]> subnetMaskResults =
                await modbusCommunicationService.ReadValuesAsync(
                    iPAddress,
                    unitID,
                    49666,
                    K6pmDataRange.Command_Param_2,
                    cancelId);

            if (subnetMaskResults.IsSucceeded)
            {
                byte[] subnetMask = [.. subnetMaskResults.Option[0].ToBytes(), .. subnetMaskResults.Option[1].ToBytes()];
                deviceAddress.DevIpAddress.SubnetMask = subnetMask;
            }

            // The default gateway follows two words further on, in the same two-word form.
            CommunicationResults<ushort[]> defaultGatewayResults =
                await modbusCommunicationService.ReadValuesAsync(
                    iPAddress,
                    unitID,
                    49668,
                    K6pmDataRange.Command_Param_2,
                    cancelId);

            if (defaultGatewayResults.IsSucceeded)
            {
                byte[] defaultGateway = [.. defaultGatewayResults.Option[0].ToBytes(), .. defaultGatewayResults.Option[1].ToBytes()];
                deviceAddress.DevIpAddress.DefaultGateway = defaultGateway;
            }

            // communicationResults still holds the firmware read, so the three network reads never
            // affect the status returned here.
            return new CommunicationResults<(K6pmModels? modelInfo, uint? firmVersionInfoMain, uint? firmVersionInfoSub)>(
                communicationResults,
                (modelInfo,
                (uint)firmVersionInfo[0],
                (uint)firmVersionInfo[1]));
        }
        finally
        {
            // The flag is cleared even when a read throws, so the busy state does not stick.
            IsInCommunicationProcess = false;
        }
    }

    /// <summary>
    /// IPアドレスの情報を書き込む
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.WriteDeviceAddress(
        IPAddress iPAddress,
        K6pm k6pm,
        Guid cancelId)
    {
        // The sequence is write address, software reset, wait, disconnect; an early return skips
        // every later step.
        IsInCommunicationProcess = true;

        try
        {
            // IP、サブネットマスク、デフォルトゲートウェイ書き込み
            byte[] sndData = k6pm.DevIpAddress.CnvObjectToSndData();

            // The word count is half the byte length (12 bytes would give 6 words). It is cast to
            // byte, so the payload must stay under 512 bytes. The start register is the same one
            // CommunicationTest reads the device IP from.
            CommunicationResults results = await modbusCommunicationService.WriteValuesAsync(
                    iPAddress,
                    unitID,
                    49664,
                    (byte)(sndData.Length / 2),
                    sndData,
                    cancelId);

            // If the write fails, no reset is sent and the connection is left open.
            if (results.IsAnyErrorOccured)
            {
                return results;
            }

            // ソフトウェアリセット
            results =
                await modbusCommunicationService.OrderAsync(
                    iPAddress,
                    unitID,
                    53248,
                    K6pmDataRange.SoftwareReset,
                    cancelId);

            // If the reset command fails, its status is returned and the wait and disconnect are
            // skipped.
            if (results.IsAnyErrorOccured)
            {
                return results;
            }

            // リセットを反映するのに時間がかかるため、待つ
            await Task.Delay(waitAfterReset);

            // 切断処理
            modbusCommunicationService.Disconnect(iPAddress, cancelId);

            // The reset command's status is returned; the result of Disconnect is not checked.
            return results;
        }
        finally
        {
            IsInCommunicationProcess = false;
        }
    }

    /// <summary>
    /// ロギング動作設定の読み込み
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.ReadInitialSettings(
        IPAddress iPAddress,
        K6pm k6pm,
        Guid cancelId)
    {
        // Device values are assigned only after every read has succeeded, so a failure leaves the
        // K6pm object untouched.
        IsInCommunicationProcess = true;

        try
        {
            // ロギング動作設定の読み込み
            CommunicationResults<ushort[]> communicationResults =
                await modbusCommunicationService.ReadValuesAsync(
                    iPAddress,
                    unitID,
                    40960,
                    K6pmDataRange.AlarmLatch,
                    cancelId);

            // Option[0] through Option[4] are used below, so this length check relies on
            // K6pmDataRange.AlarmLatch being at least 5.
            if (communicationResults.IsAnyErrorOccured ||
                communicationResults.Option.Length != K6pmDataRange.AlarmLatch)
            {
                // The main read's status is returned as-is, and no fields are updated.
                return communicationResults;
            }

            //TR3出力モード設定を持つ場合には設定読み込み処理追加
            if (k6pm.Tr3OutputModeEnabled())
            {
                // A single word is read separately at 40996, and only for models that report a TR3
                // output mode.
                CommunicationResults<ushort[]> tr3Results =
                    await modbusCommunicationService.ReadValuesAsync(
                        iPAddress,
                        unitID,
                        40996,
                        1,
                        cancelId);

                // A TR3 read failure returns before any Current* value is set, even though the
                // main read succeeded.
                if (tr3Results.IsAnyErrorOccured)
                {
                    return tr3Results;
                }

                // The raw word is cast to the enum without a range check; an undefined value keeps
                // its number.
                k6pm.Tr3OutputMode = (Tr3OutputModes)tr3Results.Option[0];
            }

            // The word order here matches the array that WriteInitialSettings sends to the same
            // start register.
            k6pm.CurrentAlarmLatch = (AlarmLatchRange)communicationResults.Option[0];
            k6pm.CurrentUseRunningTime = (UseRunningTimeRange)communicationResults.Option[1];
            k6pm.CurrentTemperatureUnit = (TemperatureUnitRange)communicationResults.Option[2];
            k6pm.CurrentTransistorOutput = (TransistorOutputTypeRange)communicationResults.Option[3];
            k6pm.CurrentArrivalPrediction = (PredictedArrivalTimeRange)communicationResults.Option[4];

            // The main read is returned even when the TR3 read also ran, so its status stands for
            // both.
            return communicationResults;
        }
        finally
        {
            IsInCommunicationProcess = false;
        }
    }

    /// <summary>
    /// ロギング動作設定の反映
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.WriteInitialSettings(
        IPAddress iPAddress,
        K6pm k6pm,
        Guid cancelId)
    {
        // The sequence is main settings, optional TR3 mode, software reset, then the wait; a
        // failure at any step stops the later ones.
        IsInCommunicationProcess = true;

        try
        {
            // ロギング動作設定の反映
            ushort[] communicationData = [
                (ushort)k6pm.CurrentAlarmLatch,
                (ushort)k6pm.CurrentUseRunningTime,
                (ushort)k6pm.CurrentTemperatureUnit,
                (ushort)k6pm.CurrentTransistorOutput,
                (ushort)k6pm.CurrentArrivalPrediction
            ];

            // Five words go to 40960 in the same order ReadInitialSettings decodes them.
            CommunicationResults results =
                await modbusCommunicationService.WriteValuesAsync(
                    iPAddress,
                    unitID,
                    address: 40960,
                    wordNum: (ushort)communicationData.Length,
                    communicationData,
                    cancelId);

            // On failure nothing more is written and no reset is sent.
            if (results.IsAnyErrorOccured)
            {
                return results;
            }

            //TR3出力モード設置を持つ場合は、TR3出力モード設定の反映追加
            if (k6pm.Tr3OutputModeEnabled())
            {
                // The array is reused to hold just the TR3 mode word for the second write.
                communicationData = [(ushort)k6pm.Tr3OutputMode];

                CommunicationResults tr3Results =
                    await modbusCommunicationService.WriteValuesAsync(
                        iPAddress,
                        unitID,
                        address: 40996,
                        wordNum: (ushort)communicationData.Length,
                        communicationData,
                        cancelId);

                // If this write fails, the main settings are already written but no reset follows.
                if (tr3Results.IsAnyErrorOccured)
                {
                    return tr3Results;
                }
            }

            // ソフトウェアリセット
            results =
                await modbusCommunicationService.OrderAsync(
                    iPAddress,
                    unitID,
                    53248,
                    K6pmDataRange.SoftwareReset,
                    cancelId);

            // A failed reset returns before the wait, so the caller gets control back at once.
            if (results.IsAnyErrorOccured)
            {
                return results;
            }

            // リセットを反映するのに時間がかかるため、待つ
            await Task.Delay(waitAfterReset);

            // The status returned is the reset command's, not that of the writes before it.
            return results;
        }
        finally
        {
            IsInCommunicationProcess = false;
        }
    }

    #region 2024年5月新規追加
    /// <summary>
    /// パソコン指令要求実行
    /// </summary>
    /// <param name="iPAddress">通信先IPアドレス</param>
    /// <param name="cmdKind">パソコンコマンド種別</param>
    /// <param name="data">送信データ</param>
    /// <returns>モービバス通信結果</returns>
    private async Task<CommunicationResults> SendOperationCommand(IPAddress iPAddress, K6pmCommandKind cmdKind, ushort data, Guid cancelId)
    {
        // Every public command method below goes through here, so each command sets and clears the
        // busy flag once.
        IsInCommunicationProcess = true;

        try
        {
            // The enum value of cmdKind is the register address, and data is the single word sent
            // as the command argument.
            return await modbusCommunicationService.OrderAsync(
                iPAddress: iPAddress,
                unitId: unitID,
                address: (ushort)cmdKind,
                data: data,
                cancelId: cancelId);
        }
        finally
        {
            // Cleared even when OrderAsync throws.
            IsInCommunicationProcess = false;
        }
    }
    #endregion

    #region 2024年7月新規追加

    /// <summary>
    /// 通信のキャンセル
    /// </summary>
    void ICommunicationService.Cancel(Guid cancelId)
    {
        // Unlike CancelRepetitionProcess, this does not set the repetition flag, so a looping read
        // will still make its next check.
        modbusCommunicationService.Cancel(cancelId);
    }

    /// <summary>
	/// リピート通信のキャンセル
	/// </summary>
	void ICommunicationService.CancelRepetitionProcess(Guid cancelId)
    {
        // The in-flight request is cancelled first; setting the flag then stops the loop at its
        // next per-item check.
        modbusCommunicationService.Cancel(cancelId);
        isRepetitionCancelRequested = true;
    }

    /// <summary>
    /// メインユニット状態読み出し
    /// </summary>
    async Task<CommunicationResults<List<SensorStatus>>> IK6pmCommunicationService.ReadStatus(K6pm k6pm, Guid cancelId)
    {
        // The repetition flag is reset here, so a cancel request made before this call has no
        // effect on it.
        IsInCommunicationProcess = true;
        isRepetitionCancelRequested = false;

        try
        {
            // The list built from DeviceInfoList decides how many sensors are read and which
            // offsets and word counts each one uses.
            SensorStatusList sList = new SensorStatusList(k6pm.Id.ToString(), k6pm.DeviceInfoList);

            foreach (SensorStatus sensor in sList.StatusList)
            {
                // The flag is checked before each sensor's read, so a cancel is seen between
                // reads, not in the middle of one.
                if (isRepetitionCancelRequested)
                {
                    // A cancel returns the same four-flag form that
                    // ReadCellTempListKeepingConnection returns for a cancelled read, with a null
                    // list.
                    return new CommunicationResults<List<SensorStatus>>(
                        false, true, false, false, null!);
                }

                // Modbus通信でメインユニット状態情報を設置されているセンサ台数分読み出す
                CommunicationResults<ushort[]> results = await modbusCommunicationService.ReadValuesAsync(
                    iPAddress: k6pm.IpAddress,
                    unitId: unitID,
                    address: sensor.OffsetAddress,
                    wordNum: sensor.WordNum,
                    cancelId: cancelId);

                // The first failing sensor ends the loop. Sensors already read keep their
                // converted values in the returned list.
                if (results.IsAnyErrorOccured || results.Option.Length != sensor.WordNum)
                {
                    return new CommunicationResults<List<SensorStatus>>(results, sList.StatusList);
                }

                // 読み出すことができたメインユニット状態情報を解析する
                sensor.CnvRcvDataToObject(results.Option);
            }

            // All sensors were read and converted, so success is reported with the full list.
            return new CommunicationResults<List<SensorStatus>>(
                true, false, false, false, sList.StatusList);
        }
        finally
        {
            IsInCommunicationProcess = false;
            // Cleared here too, so a cancel that comes in late does not carry over to the next
            // looping read.
            isRepetitionCancelRequested = false;
        }
    }

    /// <summary>
    /// センサ状態の読み出し
    /// </summary>
    async Task<CommunicationResults<ComDataBase>> IK6pmCommunicationService.ReadSensorData(K6pm k6pm, ComDataBase cmd, Guid cancelId, bool isKeepConection)
    {
        IsInCommunicationProcess = true;

        try
        {
            CommunicationResults<ushort[]> communicationResults;

            // isKeepConection picks which Modbus read is used; the address and word count are the
            // same either way.
            if (isKeepConection == true)
            {
                communicationResults = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(
                    iPAddress: k6pm.IpAddress,
                    unitId: unitID,
                    address: cmd.OffsetAddress,
                    wordNum: cmd.WordNum,
                    cancelId: cancelId);
            }
            else
            {
                communicationResults = await modbusCommunicationService.ReadValuesAsync(
                    iPAddress: k6pm.IpAddress,
                    unitId: unitID,
                    address: cmd.OffsetAddress,
                    wordNum: cmd.WordNum,
                    cancelId: cancelId);
            }

            // On failure cmd is returned unconverted with the read's status, so it holds whatever
            // it held before.
            if (communicationResults.IsAnyErrorOccured || communicationResults.Option.Length != cmd.WordNum)
            {
                return new CommunicationResults<ComDataBase>(communicationResults, cmd);
            }

            // The received words are decoded into cmd itself, so the caller's object is changed in
            // place.
            cmd.CnvRcvDataToObject(communicationResults.Option);

            return new CommunicationResults<ComDataBase>(communicationResults, cmd);
        }
        finally
        {
            IsInCommunicationProcess = false;
        }
    }

    /// <summary>
    /// センサー探索モードに移行命令要求実行
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.MoveToSensorSearchMode(IPAddress iPAddress, Guid cancelId)
    {
        // Uses the same command register as MoveToSensorPositionAdjustmentMode; the data word
        // tells the two apart.
        return await SendOperationCommand(iPAddress, K6pmCommandKind.ChangeSensorMode, K6pmDataRange.Command_Param_0, cancelId);
    }

    /// <summary>
    /// センサー探索モードに移行命令要求実行(センサ探索の結果を取り消すために使用)
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.MoveToSensorSearchModeByRegistrationCancel(IPAddress iPAddress, Guid cancelId)
    {
        // Uses the RegSensor register with Command_Param_1, while MoveToMonitoringMode sends
        // Command_Param_2 to the same register.
        return await SendOperationCommand(iPAddress, K6pmCommandKind.RegSensor, K6pmDataRange.Command_Param_1, cancelId);
    }

    /// <summary>
    /// 位置調整モードに移行命令要求実行
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.MoveToSensorPositionAdjustmentMode(IPAddress iPAddress, int sensorNumber, Guid cancelId)
    {
        // The sensor number becomes the data word. The cast keeps only the low 16 bits of the int.
        return await SendOperationCommand(iPAddress, K6pmCommandKind.ChangeSensorMode, (ushort)sensorNumber, cancelId);
    }

    /// <summary>
    /// センサー探索の結果を反映命令要求実行
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.ReflectSensorSearchResult(IPAddress iPAddress, Guid cancelId)
    {
        // Reflects the sensor search result by sending Command_Param_1 on the RefSensorSearchRes
        // register.
        return await SendOperationCommand(iPAddress, K6pmCommandKind.RefSensorSearchRes, K6pmDataRange.Command_Param_1, cancelId);
    }

    /// <summary>
    /// 監視モードに移行命令要求実行
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.MoveToMonitoringMode(IPAddress iPAddress, Guid cancelId)
    {
        // Shares the RegSensor register with MoveToSensorSearchModeByRegistrationCancel; only the
        // data word differs.
        return await SendOperationCommand(iPAddress, K6pmCommandKind.RegSensor, K6pmDataRange.Command_Param_2, cancelId);
    }

    /// <summary>
    /// 最大値のリセット命令要求実行
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.ResetMaxTemperature(IPAddress iPAddress, Guid cancelId)
    {
        // Sends Command_Param_1 to the ResetMaxTemp register.
        return await SendOperationCommand(iPAddress, K6pmCommandKind.ResetMaxTemp, K6pmDataRange.Command_Param_1, cancelId);
    }


    /// <summary>
    /// センサ位置調整登録命令要求実行
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.RegisterSensorPosition(IPAddress iPAddress, int sensorNumber, Guid cancelId)
    {
        // The sensor number is sent as the data word, truncated to 16 bits like in
        // MoveToSensorPositionAdjustmentMode.
        return await SendOperationCommand(iPAddress, K6pmCommandKind.RegSensorPos, (ushort)sensorNumber, cancelId);
    }


    /// <summary>
    /// セル間温度読み出し(コネクション維持)
    /// </summary>
    async Task<CommunicationResults<CellTempList>> IK6pmCommunicationService.ReadCellTempListKeepingConnection(K6pm k6pm, Guid cancelId)
    {
        // Uses the same cancel-flag handling as ReadStatus: reset on entry, checked before each
        // cell, cleared in finally.
        IsInCommunicationProcess = true;
        isRepetitionCancelRequested = false;

        try
        {
            // The cells come from the currently selected sensor number.
            CellTempList cellList = new CellTempList(k6pm.Id.ToString(), k6pm.CurrentSensorNo);

            // This all-false result is what gets returned when the list has no cells and the loop
            // never runs.
            CommunicationResults<CellTempList>? communicationResults = new CommunicationResults<CellTempList>(
                new CommunicationResults(false, false, false, false), cellList);

            foreach (CellTemp cell in cellList.CellList)
            {
                if (isRepetitionCancelRequested)
                {
                    return new CommunicationResults<CellTempList>(
                        false, true, false, false, null!);
                }

                // Every cell is read over the kept-open connection.
                CommunicationResults<ushort[]> results = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(
                    iPAddress: k6pm.IpAddress,
                    unitId: unitID,
                    address: cell.OffsetAddress,
                    wordNum: cell.WordNum,
                    cancelId: cancelId);

                // Each read overwrites the result, so the value returned at the end carries the
                // last cell's status.
                communicationResults = new CommunicationResults<CellTempList>(results, cellList);

                // A read that fails without IsCanceled is skipped; that cell keeps its old value
                // and the loop moves to the next one.
                if (results.IsAnyErrorOccured || results.Option.Length != cell.WordNum)
                {
                    if (results.IsCanceled is false)
                    {
                        continue;
                    }
                    else
                    {
                        // A cancelled read ends the whole loop with a null list.
                        return new CommunicationResults<CellTempList>(
                            false, true, false, false, null!);
                    }
                }

                cell.CnvRcvDataToObject(results.Option);
            }

            // After the loop, the returned status belongs to the last cell read, whether it
            // succeeded or was skipped.
            return communicationResults;
        }
        finally
        {
            IsInCommunicationProcess = false;
            isRepetitionCancelRequested = false;
        }
    }

    /// <summary>
    /// センサ登録状態読み出し
    /// </summary>
    async Task<CommunicationResults<SensorKindReg>> IK6pmCommunicationService.ReadRegisterStatus(K6pm k6pm, Guid cancelId, bool isKeepConection)
    {
        IsInCommunicationProcess = true;

        try
        {
            // The register range comes from SensorKindReg; only the device Id is used to build it.
            SensorKindReg sRegSt = new SensorKindReg(k6pm.Id.ToString());

            CommunicationResults<ushort[]> communicationResults;

            // The connection mode is chosen the same way as in ReadSensorData.
            if (isKeepConection == true)
            {
                communicationResults = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(
                    iPAddress: k6pm.IpAddress,
                    unitId: unitID,
                    address: sRegSt.OffsetAddress,
                    wordNum: sRegSt.WordNum,
                    cancelId: cancelId);
            }
            else
            {
                communicationResults = await modbusCommunicationService.ReadValuesAsync(
                    iPAddress: k6pm.IpAddress,
                    unitId: unitID,
                    address: sRegSt.OffsetAddress,
                    wordNum: sRegSt.WordNum,
                    cancelId: cancelId);
            }

            // On failure the unconverted object is still returned alongside the status.
            if (communicationResults.IsAnyErrorOccured || communicationResults.Option.Length != sRegSt.WordNum)
            {
                return new CommunicationResults<SensorKindReg>(communicationResults, sRegSt);
            }

            // Decoded in place, then returned with the read's status.
            sRegSt.CnvRcvDataToObject(communicationResults.Option);

            return new CommunicationResults<SensorKindReg>(communicationResults, sRegSt);
        }
        finally
        {
            IsInCommunicationProcess = false;
        }
    }

    /// <summary>
    /// 現在表示中のセンサ番号の温度分布読み出し(コネクション維持)
    /// </summary>
    async Task<CommunicationResults<SegmentTemp>> IK6pmCommunicationService.ReadCurrentSensorSegmentTempKeepingConnection(K6pm k6pm, Guid cancelId)
    {
        IsInCommunicationProcess = true;

        try
        {
            // The sensor is the one currently selected on the K6pm object;
            // ReadSegmentTempKeepingConnection takes it as a parameter instead.
            SegmentTemp segment = new SegmentTemp(k6pm.Id.ToString(), k6pm.CurrentSensorNo);

            CommunicationResults<ushort[]> results = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(
                iPAddress: k6pm.IpAddress,
                unitId: unitID,
                address: segment.OffsetAddress,
                wordNum: segment.WordNum,
                cancelId: cancelId);

            // The same length check is used here as in the other single reads.
            if (results.IsAnyErrorOccured || results.Option.Length != segment.WordNum)
            {
                return new CommunicationResults<SegmentTemp>(results, segment);
            }

            segment.CnvRcvDataToObject(results.Option);

            return new CommunicationResults<SegmentTemp>(results, segment);
        }
        finally
        {
            IsInCommunicationProcess = false;
        }
    }

    /// <summary>
    /// 現在表示中のセンサ番号の警報しきい値を読み込む
    /// </summary>
    async Task<CommunicationResults<SensorCautionThreshold>> IK6pmCommunicationService.ReadThreshold(K6pm k6pm, Guid cancelId)
    {
        IsInCommunicationProcess = true;

        try
        {
            // The offset and word count depend on CurrentSensorNo.
            SensorCautionThreshold threshold = new SensorCautionThreshold(k6pm.Id.ToString(), k6pm.CurrentSensorNo);

            // This read uses a normal connection, unlike ReadThresHoldKeepingConnection.
            CommunicationResults<ushort[]> results = await modbusCommunicationService.ReadValuesAsync(
                iPAddress: k6pm.IpAddress,
                unitId: unitID,
                address: threshold.OffsetAddress,
                wordNum: threshold.WordNum,
                cancelId: cancelId);

            if (results.IsAnyErrorOccured || results.Option.Length != threshold.WordNum)
            {
                return new CommunicationResults<SensorCautionThreshold>(results, threshold);
            }

            // Decoded in place; WriteThreshold later sends the same object back.
            threshold.CnvRcvDataToObject(results.Option);

            return new CommunicationResults<SensorCautionThreshold>(results, threshold);
        }
        finally
        {
            IsInCommunicationProcess = false;
        }
    }

    /// <summary>
    /// 現在表示中のセンサ番号の警報しきい値を適用
    /// </summary>
    async Task<CommunicationResults> IK6pmCommunicationService.WriteThreshold(SensorCautionThreshold thresHold, K6pm k6pm, Guid cancelId)
    {
        IsInCommunicationProcess = true;

        try
        {
            // The threshold object is turned into bytes and written back to its own offset
            // address.
            byte[] sndData = thresHold.CnvObjectToSndData();

            // The byte length is halved and cast to byte, as in WriteDeviceAddress.
            CommunicationResults results = await modbusCommunicationService.WriteValuesAsync(
                    iPAddress: k6pm.IpAddress,
                    unitId: unitID,
                    address: thresHold.OffsetAddress,
                    wordNum: (byte)(sndData.Length / 2),
                    sndData,
                    cancelId: cancelId);

            // On failure the delay is skipped.
            if (results.IsAnyErrorOccured)
            {
                return results;
            }

            // 反映するのに時間がかかるため、待つ
            await Task.Delay(waitAfterReset);

            return results;
        }
        finally
        {
            IsInCommunicationProcess = false;
        }
    }

    /// <summary>
    /// メインユニット状態読み出し(コネクション維持)
    /// </summary>
    async Task<CommunicationResults<StatusBase>> IK6pmCommunicationService.ReadStatusKeepingConnection(K6pm k6pm, Guid cancelId)
    {
        // Reads one word at register 0 over the kept connection, without setting or clearing
        // IsInCommunicationProcess.
        ushort numOfElement = 1;
        int address = 0;

        CommunicationResults<ushort[]> results =
            await modbusCommunicationService.ReadValuesAsyncKeepingConnection(
                    iPAddress: k6pm.IpAddress,
                    unitId: unitID,
                    address: (ushort)address,
                    wordNum: numOfElement,
                    cancelId: cancelId);

        if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
        {
            // On failure the value is null! even though the type says it is not null; callers must
            // check the status first.
            return new CommunicationResults<StatusBase>(results, null!);
        }

        // The single word builds a MainUnitStatus, returned as StatusBase.
        return new CommunicationResults<StatusBase>(results, new MainUnitStatus(results.Option[0]));
    }

    /// <summary>
    /// 指定したセンサ番号の温度分布読み出し(コネクション維持)
    /// </summary>
    async Task<CommunicationResults<SegmentTemp>> IK6pmCommunicationService.ReadSegmentTempKeepingConnection(K6pm k6pm, string sensorNo, Guid cancelId)
    {
        // The sensor number comes from the caller rather than from CurrentSensorNo, and the busy
        // flag is not changed.
        SegmentTemp segment = new SegmentTemp(k6pm.Id.ToString(), sensorNo);

        CommunicationResults<ushort[]> results = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(
            iPAddress: k6pm.IpAddress,
            unitId: unitID,
            address: segment.OffsetAddress,
            wordNum: segment.WordNum,
            cancelId: cancelId);

        // A failed read returns the new segment object unconverted.
        if (results.IsAnyErrorOccured || results.Option.Length != segment.WordNum)
        {
            return new CommunicationResults<SegmentTemp>(results, segment);
        }

        segment.CnvRcvDataToObject(results.Option);

        return new CommunicationResults<SegmentTemp>(results, segment);
    }

    /// <summary>
    /// 指定したセンサ番号の警報しきい値を読み込む(コネクション維持)
    /// </summary>
    async Task<CommunicationResults<SensorCautionThreshold>> IK6pmCommunicationService.ReadThresHoldKeepingConnection(K6pm k6pm, string sensorNo, Guid cancelId)
    {
        // Like ReadSegmentTempKeepingConnection, this leaves the busy flag alone and uses the
        // sensor number it is given.
        SensorCautionThreshold threshold = new SensorCautionThreshold(k6pm.Id.ToString(), sensorNo);

        CommunicationResults<ushort[]> results = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(
            iPAddress: k6pm.IpAddress,
            unitId: unitID,
            address: threshold.OffsetAddress,
            wordNum: threshold.WordNum,
            cancelId: cancelId);

        // A failed read returns the threshold object without decoding.
        if (results.IsAnyErrorOccured || results.Option.Length != threshold.WordNum)
        {
            return new CommunicationResults<SensorCautionThreshold>(results, threshold);
        }

        threshold.CnvRcvDataToObject(results.Option);

        return new CommunicationResults<SensorCautionThreshold>(results, threshold);
    }
    #endregion

    #region 機器ログ取得（この機種には機器ログ取得機能がありません）
    /// <summary>
    /// The connection is handed to the Modbus service; nothing here sets the busy flag.
    /// </summary>
    async Task<bool> ICommunicationService.ConnectAsync(IPAddress iPAddress, Guid cancelId)
    {
        return await this.modbusCommunicationService.ConnectAsync(iPAddress, cancelId);
    }

    /// <summary>
    /// The Modbus service's bool result is returned unchanged.
    /// </summary>
    bool ICommunicationService.Disconnect(IPAddress iPAddress, Guid cancelId)
    {
        return this.modbusCommunicationService.Disconnect(iPAddress, cancelId);
    }

    /// <summary>
    /// The log capture members throw instead of returning a failed result, so callers must catch
    /// NotSupportedException or avoid calling them.
    /// </summary>
    Task<CommunicationResults> ICommunicationService.PrepareForLogCapture(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId) => throw new NotSupportedException();

    Task<CommunicationResults> ICommunicationService.StartDeviceLog(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId) => throw new NotSupportedException();

    Task<CommunicationResults> ICommunicationService.StopDeviceLog(IPAddress iPAddress, byte unitId, Guid cancelId) => throw new NotSupportedException();

    /// <summary>
    /// Throws NotSupportedException like the other log members.
    /// </summary>
    Task<CommunicationResults<(bool, StatusBase? triggerResponse)>> ICommunicationService.WaitLogBufferFull(IPAddress iPAddress, byte unitId, Guid cancelId) => throw new NotSupportedException();

    void ICommunicationService.FinishWaitLogProcess() => throw new NotSupportedException();

    Task<CommunicationResults> ICommunicationService.ReadMachineConditionData(SequentialReadModel model, IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId) => throw new NotSupportedException();

    /// <summary>
    /// Always returns false, so any caller that loops on this stops after its first check.
    /// </summary>
    bool ICommunicationService.CanRepeatReadingDeviceLog(CommunicationResults results, SequentialReadModel sequentialReadModel) => false;

    /// <summary>
    /// 警報設定の読み書き。K6PMの警報しきい値はセンサごとに ReadThreshold / WriteThreshold で読み書きするため、対応しない。
    /// </summary>
    Task<CommunicationResults> IK6pmCommunicationService.ReadAlarmSettings(IPAddress iPAddress, K6pm k6pm, Guid cancelId) => throw new NotSupportedException();

    /// <summary>
    /// Throws NotSupportedException in the same way as ReadAlarmSettings.
    /// </summary>
    Task<CommunicationResults> IK6pmCommunicationService.WriteAlarmSettings(IPAddress iPAddress, K6pm k6pm, Guid cancelId) => throw new NotSupportedException();

    #endregion
}
