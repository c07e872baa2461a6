/*
 * Keeps each machine's normal, per-abnormal-condition and captured ("current") condition data,
 * plus a K7dd device's trigger feature values, inside the project held by the project service.
 * Only machine-and-device entries whose monitoring device is a K7dd are accepted for registration.
 * Raw device readings or imported feature files become MachineConditionData, are written through
 * the data file service into the machine or abnormal folder, and are followed by a project save.
 * The project service drives bulk work through three subscribed requests: save exports every file,
 * load re-reads files and drops entries whose file is gone, and delete removes one entry's files.
 * Listeners receive either a machine Guid or a Tuple of machine and abnormal-condition Guids as
 * the event sender.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.DataFile;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using Microsoft.VisualBasic.FileIO;

namespace DDTool.Application.MachineConditionData;

/// <summary>
/// 機械状態データサービス.
/// </summary>
public class MachineConditionDataService
	: IMachineConditionDataService
{
	/// <summary>
	/// プロジェクトサービス
	/// </summary>
	private readonly IProjectService projectService;

	/// <summary>
	/// データファイルサービス
	/// </summary>
	private readonly IDataFileService dataFileService;

	/// <summary>
	/// 正常データ登録時に発生するイベント.
	/// </summary>
	public event EventHandler NormalDataRegistered;

	/// <summary>
	/// 正常データと異常データの両方登録された時に発生するイベント.
	/// </summary>
	public event EventHandler NormalAndAbnormalDataRegistered;

	/// <summary>
	/// 正常データを登録解除時に発生するイベント.
	/// </summary>
	public event EventHandler NormalDataUnregistered;

	/// <summary>
	/// 異常データを登録解除時に発生するイベント.
	/// </summary>
	public event EventHandler AbnormnalDataUnregistered;

	/// <summary>
	/// 正常データ読み込み時に発生するイベント.
	/// </summary>
	public event EventHandler NormalDataLoaded;

	/// <summary>
	/// 異常データ読み込み時に発生するイベント.
	/// </summary>
	public event EventHandler AbnormalDataLoaded;

	/// <inheritdoc/>
	bool IApplicationService.CanOperate => CanOperate();

	/// <summary>
	/// <see cref="MachineConditionDataService"/>クラスの
	/// 新しいインスタンスを初期化します.
	/// </summary>
	/// <param name="projectService">プロジェクトサービス.</param>
	/// <param name="dataFileService">データファイルサービス.</param>
	public MachineConditionDataService(
		IProjectService projectService,
		IDataFileService dataFileService)
	{
		// The three subscriptions tie this service to the project lifecycle: ExportDataFiles runs
		// on save requests, LoadDataValues on load requests, and OnDataFileDeleteRequested on
		// delete requests, so those handlers are reached only through projectService.
		this.projectService = projectService;
		this.projectService.DataFileSaveRequest += this.ExportDataFiles;
		this.projectService.DataFileLoadRequest += this.LoadDataValues;
		this.projectService.DataFileDeleteRequest += this.OnDataFileDeleteRequested;
		this.dataFileService = dataFileService;
	}

	/// <inheritdoc/>
	void IMachineConditionDataService.RegisterNormalData(
		Guid machineAndDeviceId,
		List<List<short>> data,
		DateTime captureDateTime)
	{
		// The id is looked up among the project's machine-and-device entries; a missing entry
		// yields null and is handled by the pattern check below.
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

		// The property pattern rejects both a null entry and an entry whose device is not a K7dd,
		// binding the device for the conversion below.
		if (machineAndDevice is not { MonitoringDevice: K7dd k7dd })
		{
			return;
		}

		// The result is checked before it is assigned, so a row count that does not match the
		// device's features keeps the existing normal data, and nothing is exported or
		// saved.
		var normalData = TryGetMachineConditionData(data, k7dd);

		if (normalData == null)
		{
			return;
		}

		machineAndDevice.Machine.NormalMachineConditionData = normalData;

		// The normal file goes into the machine folder; its name is chosen by the data file
		// service from the data and the Normal classification.
		this.dataFileService.ExportMachineConditionDataFile(
			this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id),
			machineAndDevice.Machine.NormalMachineConditionData,
			MachineConditionDataClassifications.Normal);

		// Saving happens after export so the project reflects data whose file already exists.
		this.projectService.Save();

		// 正常データ登録完了のイベントを発生させる.
		this.NormalDataRegistered?.Invoke(
			machineAndDevice.Machine.Id,
			EventArgs.Empty);

		// 正常データと異常データの両方登録された時に発生するイベントを発生させる.
		this.InvokeNormalAndAbnormalDataRegistered(machineAndDevice, default);
	}

	/// <inheritdoc/>
	void IMachineConditionDataService.RegisterNormalDataFromFile(
		Guid machineAndDeviceId,
		string filePath)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

		if (machineAndDevice is not { MonitoringDevice: K7dd k7dd })
		{
			return;
		}

		// The capture time here comes from the imported file rather than from the clock; on a
		// failed or mismatched import the machine's normal data is set to null.
		machineAndDevice.Machine.NormalMachineConditionData = this.TryImportAndGetAllFeaturesData(filePath, k7dd);

		if (machineAndDevice.Machine.NormalMachineConditionData == null)
		{
			return;
		}

		this.dataFileService.ExportMachineConditionDataFile(
			this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id),
			machineAndDevice.Machine.NormalMachineConditionData,
			MachineConditionDataClassifications.Normal);

		this.projectService.Save();

		// 正常データ登録完了のイベントを発生させる.
		this.NormalDataRegistered?.Invoke(
			machineAndDevice.Machine.Id,
			EventArgs.Empty);

		// 正常データと登録と異常データの登録が完了した時に発生するイベントを
		// 発生させる.
		this.InvokeNormalAndAbnormalDataRegistered(machineAndDevice, default);
	}

	/// <inheritdoc/>
	void IMachineConditionDataService.UnregisterNormalData(Guid machineAndDeviceId)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

		if (machineAndDevice == null)
		{
			return;
		}

		// The private overload moves the existing file to the Recycle Bin and clears the in-memory
		// data and the analysis flags.
		this.UnregisterNormalData(machineAndDevice);

		this.projectService.Save();

		// 正常データ登録解除イベントを発生させる.
		this.InvokeNormalDataUnregistered(machineAndDevice);
	}

	/// <inheritdoc/>
	void IMachineConditionDataService.RegisterAbnormalData(
		Guid machineAndDeviceId,
		Guid abnormalConditionId,
		List<List<short>> data,
		DateTime captureDateTime)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);
		// The null-conditional stops a missing entry from throwing; abnormalCondition is then null
		// and the guard below returns.
		var abnormalCondition = machineAndDevice?.Machine.AbnormalConditions.GetItem(abnormalConditionId);

		if (machineAndDevice is not { MonitoringDevice: K7dd k7dd } ||
			abnormalCondition == null)
		{
			return;
		}

		// On mismatch the method returns before assigning, so previous abnormal data is kept
		// in memory.
		var abnormalData = TryGetMachineConditionData(data, k7dd);

		if (abnormalData == null)
		{
			return;
		}

		abnormalCondition.Data = abnormalData;
		abnormalCondition.AbnormalDataClassification = AbnormalDataClassifications.MachineConditionData;

		// Abnormal files go into a per-condition folder under the machine, keyed by machine Id and
		// abnormal condition Id.
		this.dataFileService.ExportMachineConditionDataFile(
			this.projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormalConditionId),
			abnormalCondition.Data,
			MachineConditionDataClassifications.Abnormal);

		this.projectService.Save();

		// 正常データと登録と異常データの登録が完了した時に発生するイベントを
		// 発生させる.
		this.InvokeNormalAndAbnormalDataRegistered(machineAndDevice, abnormalConditionId);
	}

	/// <inheritdoc/>
	void IMachineConditionDataService.RegisterAbnormalDataFromFile(
		Guid machineAndDeviceId,
		Guid abnormalConditionId,
		string filePath)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);
		var abnormalCondition = machineAndDevice?.Machine.AbnormalConditions.GetItem(abnormalConditionId);

		if (machineAndDevice is not { MonitoringDevice: K7dd k7dd } ||
			abnormalCondition == null)
		{
			return;
		}

		abnormalCondition.Data = this.TryImportAndGetAllFeaturesData(filePath, k7dd);

		if (abnormalCondition.Data == null)
		{
			return;
		}
		abnormalCondition.AbnormalDataClassification = AbnormalDataClassifications.MachineConditionData;

		this.dataFileService.ExportMachineConditionDataFile(
			this.projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormalConditionId),
			abnormalCondition.Data,
			MachineConditionDataClassifications.Abnormal);

		this.projectService.Save();

		// 正常データと登録と異常データの登録が完了した時に発生するイベントを
		// 発生させる.
		this.InvokeNormalAndAbnormalDataRegistered(machineAndDevice, abnormalConditionId);
	}

	/// <inheritdoc/>
	void IMachineConditionDataService.UnregisterAbnormalData(
		Guid machineAndDeviceId,
		Guid? abnormalConditionId)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

		if (machineAndDevice == null)
		{
			return;
		}

		// A null abnormalConditionId clears every abnormal condition of the machine; a value
		// clears only the matching one.
		this.UnregisterAbnormalData(machineAndDevice, abnormalConditionId);

		this.projectService.Save();

		// 異常データ登録解除イベントを発生させる.
		this.InvokeAbnormalDataUnregistered(
			machineAndDevice,
			abnormalConditionId);
	}

	/// <inheritdoc/>
	bool IMachineConditionDataService.RegisterCurrentData(
		Guid machineId,
		List<List<short>> data,
		DateTime captureDateTime)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);

		if (machineAndDevice is not { MonitoringDevice: K7dd k7dd })
		{
			return false;
		}

		// 現在時刻
		var dt = DateTime.Now;

		// 現在時刻より未来のデータは取得しない.
		if (dt < machineAndDevice.Machine.CurrentMachineConditionData.LastOrDefault()?.CaptureDateTime)
		{
			return false;
		}

		var machineConditionData = TryGetMachineConditionData(data, k7dd);

		// 同じ時間のデータは取得しない
		if (machineConditionData == null ||
			machineAndDevice.Machine.CurrentMachineConditionData.Any(x => x.CaptureDateTime == machineConditionData.CaptureDateTime))
		{
			return false;
		}

		// 捕捉データを肉盛りする
		machineAndDevice.Machine.CurrentMachineConditionData.Add(machineConditionData);

		// Each capture is written as its own Current file in the machine folder; earlier captures'
		// files are left as they are.
		this.dataFileService.ExportMachineConditionDataFile(
			this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id),
			machineConditionData,
			MachineConditionDataClassifications.Current);

		this.projectService.Save();

		// True tells the caller a new capture was added, written and saved; every rejection path
		// returns false without touching files.
		return true;
	}

	/// <inheritdoc/>
	bool IMachineConditionDataService.RegisterCurrentDataFromFile(
		Guid machineId,
		string filePath)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);

		if (machineAndDevice is not { MonitoringDevice: K7dd k7dd })
		{
			return false;
		}

		// A failed import or a feature count different from the device's gives null, which falls
		// to the false branch.
		var machineConditionData = this.TryImportAndGetAllFeaturesData(filePath, k7dd);

		// 同じ時間のデータは取得しない
		if (machineConditionData != null &&
			!machineAndDevice.Machine.CurrentMachineConditionData.Any(x => x.CaptureDateTime == machineConditionData.CaptureDateTime))
		{
			// ファイルに記録されている取得時間(machineConditionData.CaptureDateTime)
			// が既に保持している最後に取得した時間
			// (machineAndDevice.Machine.CurrentMachineConditionData.LastOrDefault()?.CaptureDateTime)
			// より過去のデータは取得しない.
			var capturedTime = machineConditionData.CaptureDateTime;
			// Example: with captures stored at 10:00 and 10:05, a file stamped 10:03 is rejected
			// here, and one stamped 10:05 was already rejected by the equality check above; only a
			// later time is appended.
			var lastCapturedTime = machineAndDevice.Machine.CurrentMachineConditionData.LastOrDefault()?.CaptureDateTime;

			if (lastCapturedTime.HasValue && capturedTime < lastCapturedTime.Value)
			{
				return false;
			}

			// 捕捉データを肉盛りする
			machineAndDevice.Machine.CurrentMachineConditionData.Add(machineConditionData);

			dataFileService.ExportMachineConditionDataFile(
				projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id),
				machineConditionData,
				MachineConditionDataClassifications.Current);

			// プロジェクトの保存.
			projectService.Save();

			return true;
		}
		else
		{
			return false;
		}
	}

	/// <inheritdoc/>
	void IMachineConditionDataService.UnregisterCurrentData(
		Guid machineId,
		DateTime captureDateTime)
	{
		// Removal by capture time works even if no stored capture matches; the file path is still
		// built and deleted if present.
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);

		if (machineAndDevice == null)
		{
			return;
		}

		this.UnregisterCurrentData(machineAndDevice, captureDateTime);

		this.projectService.Save();
	}

	/// <inheritdoc/>
	string IMachineConditionDataService.GetNormalMachineConditionDataPath(Guid machineAndDeviceId)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

		if (machineAndDevice == null)
		{
			// An empty string means the entry does not exist; the private overload also returns
			// empty when there is no normal data.
			return string.Empty;
		}

		return this.GetNormalMachineConditionDataPath(machineAndDevice);
	}

	/// <inheritdoc/>
	string IMachineConditionDataService.GetAbnormalMachineConditionDataPath(
		Guid machineAndDeviceId,
		Guid abnormalConditionId)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

		if (machineAndDevice == null)
		{
			return string.Empty;
		}

		return this.GetAbnormalMachineConditionDataPath(machineAndDevice, abnormalConditionId);
	}

	/// <inheritdoc/>
	void IMachineConditionDataService.RegisterTriggerFeatures(
		Guid machineAndDeviceId,
		List<List<short>> triggerData)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

		if (machineAndDevice is not { MonitoringDevice: K7dd k7dd })
		{
			return;
		}

		// The tuple is default, both parts null, when the row count does not equal the trigger
		// feature count plus one.
		var (outerTriggerSignal, features) = TryGetTriggerData(triggerData, k7dd);

		// Empty signal or feature lists are rejected too, so existing trigger values are kept
		// unless there is something to replace them with.
		if (outerTriggerSignal == null || features == null || !outerTriggerSignal.Any() || !features.Any())
		{
			return;
		}

		// Old values and their files are removed before the new ones are registered, so only one
		// trigger features file per machine folder is expected; within this class only
		// ExportDataFiles writes that file.
		k7dd.DeleteTriggerFeatureValues();
		this.dataFileService.DeleteTriggerFeaturesFiles(this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id));

		// The registration time is the clock time, whereas the file variant below keeps the time
		// stored in the file.
		k7dd.RegisterTriggerFeaturesValues(outerTriggerSignal, features, DateTime.Now);
		this.projectService.Save();
	}

	/// <inheritdoc/>
	void IMachineConditionDataService.RegisterTriggerFeaturesFromFile(
		Guid machineAndDeviceId,
		string filePath)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

		if (machineAndDevice is not { MonitoringDevice: K7dd k7dd })
		{
			return;
		}

		var (captureDateTime, outerTriggerSignal, features) = dataFileService.ImportTriggerFeatureValues(filePath);

		// Only the feature count is checked against the device; the trigger signal list from the
		// file is passed on as it is.
		if (features == null || features.Count != k7dd.TriggerFeatures.Count)
		{
			return;
		}

		k7dd.DeleteTriggerFeatureValues();
		dataFileService.DeleteTriggerFeaturesFiles(projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id));

		k7dd.RegisterTriggerFeaturesValues(outerTriggerSignal, features, captureDateTime);
		projectService.Save();
	}

	/// <summary>
	/// アプリケーション操作可能判定処理.
	/// </summary>
	/// <returns>操作可能な場合は<c>true</c>, そうでない場合は<c>false</c>.</returns>
	private bool CanOperate()
	{
		// Always true, so IApplicationService.CanOperate never blocks this service.
		return true;
	}

	/// <summary>
	/// 機械状態データ取得処理を試みます.
	/// </summary>
	/// <param name="data">データ.</param>
	/// <param name="k7dd">K7DDマークII.</param>
	/// <returns>機械状態データ.</returns>
	private static MachineConditionData TryGetMachineConditionData(
		List<List<short>> data,
		K7dd k7dd)
	{
		// Row i must belong to AllFeatures[i]; a count mismatch returns null, which every caller
		// treats as a failed conversion.
		if (data.Count != k7dd.AllFeatures.Count)
		{
			return null!;
		}

		var loggingParameters = new List<LoggingParameter>();

		for (var i = 0; i < data.Count; i++)
		{
			var features = k7dd.AllFeatures[i];
			// Each raw short row is converted with ToDecimalValue using the decimal place the
			// device reports for that feature, and the decimal place is kept on the logging
			// parameter.
			var decimalPlace = k7dd.GetDecimalPlace(features);

			var values = new List<double>(data[i].Select(d => d.ToDecimalValue(decimalPlace)));

			loggingParameters.Add(new(features)
			{
				DecimalPlace = decimalPlace,
				Values = values,
			});
		}

		// The capture time is the moment of conversion, not the captureDateTime the public methods
		// receive.
		return new(DateTime.Now, loggingParameters);
	}

	/// <summary>
	/// トリガ用特徴値取得処理を試みます.
	/// </summary>
	/// <param name="data">データ.</param>
	/// <param name="k7dd">K7DDマークII.</param>
	/// <returns>取得に成功した場合、外部トリガ信号とトリガ用特徴値.</returns>
	private static (List<int> outerTriggerSignal, List<List<double>> features) TryGetTriggerData(
		List<List<short>> data,
		K7dd k7dd)
	{
		// The first row is the external trigger signal, so the row count must be one more than the
		// trigger features; for example, 4 rows suit 3 trigger features, leaving rows 1 to 3 as
		// features.
		if (data.Count - 1 != k7dd.TriggerFeatures.Count)
		{
			return default;
		}

		var outerTriggerSignal = data.First();
		var features = data.Skip(1);

		var triggerFeatures = new List<List<double>>();

		for (var i = 0; i < features.Count(); i++)
		{
			// Feature row i pairs with TriggerFeatures[i], and its decimal place comes from that
			// trigger feature's Features.
			var decimalPlace = k7dd.GetDecimalPlace(k7dd.TriggerFeatures[i].Features);

			triggerFeatures.Add([.. features.ElementAt(i).Select(d => d.ToDecimalValue(decimalPlace))]);
		}

		// Signal values are widened from short to int without scaling, unlike the feature rows.
		return (outerTriggerSignal.Select(x => (int)x).ToList(), triggerFeatures);
	}

	/// <summary>
	/// 機械状態データ取得処理を試みます.
	/// </summary>
	/// <param name="filePath">ファイルパス.</param>
	/// <param name="k7dd">K7DDマークII.</param>
	/// <returns>機械状態データ.</returns>
	private MachineConditionData TryImportAndGetAllFeaturesData(
		string filePath,
		K7dd k7dd)
	{
		// 特徴値インポート
		var (captureDateTime, features) = this.dataFileService.ImportFeatureValues(filePath);

		// A null feature list from the import, or a count not matching AllFeatures, yields null.
		if (features == null || features.Count != k7dd.AllFeatures.Count)
		{
			return null!;
		}

		var loggingParameters = new List<LoggingParameter>();

		for (var i = 0; i < features.Count; i++)
		{
			var feature = k7dd.AllFeatures[i];
			var decimalPlace = k7dd.GetDecimalPlace(feature);

			// Imported values are used as they are, without the ToDecimalValue conversion applied
			// to raw device data; only the decimal place comes from the device.
			loggingParameters.Add(new(k7dd.AllFeatures[i])
			{
				DecimalPlace = decimalPlace,
				Values = features[i],
			});
		}

		return new(captureDateTime, loggingParameters);
	}

	/// <summary>
	/// 正常機械状態データの登録解除処理.
	/// </summary>
	/// <param name="machineAndDevice">機械と監視装置の組み合わせ.</param>
	private void UnregisterNormalData(MachineAndMonitoringDevice machineAndDevice)
	{
		// 正常機械状態データのパス.
		var filePath = this.GetNormalMachineConditionDataPath(machineAndDevice);

		// ファイルが存在した場合は削除する.
		if (File.Exists(filePath))
		{
			// The VisualBasic FileSystem call moves the file to the Recycle Bin instead of
			// deleting it outright, and shows a dialog only when an error occurs.
			FileSystem.DeleteFile(
				filePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
		}

		machineAndDevice.Machine.NormalMachineConditionData = null;

		// Clearing normal data resets feature selection and alarm threshold completion on every
		// abnormal condition of the machine, not on a single one.
		foreach (var abnormalCondition in machineAndDevice.Machine.AbnormalConditions.Items)
		{
			abnormalCondition.FeaturesAnalysisResults.IsFeaturesSelectionCompleted = false;
			abnormalCondition.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted = false;
		}
	}

	/// <summary>
	/// 異常機械状態データの登録解除処理.
	/// </summary>
	/// <param name="machineAndDevice">機械と監視装置の組み合わせ.</param>
	/// <param name="abnormalConditionId">異常状態ID.</param>
	private void UnregisterAbnormalData(
		MachineAndMonitoringDevice machineAndDevice,
		Guid? abnormalConditionId)
	{
		foreach (var abnormalCondition in machineAndDevice.Machine.AbnormalConditions.Items)
		{
			// A null id matches every condition; otherwise only the condition with that Id is
			// processed.
			if (abnormalConditionId != null && abnormalCondition.Id != abnormalConditionId)
			{
				continue;
			}

			// 異常機械状態データのパス.
			var filePath = this.GetAbnormalMachineConditionDataPath(
				machineAndDevice, abnormalCondition.Id);

			// ファイルが存在した場合は削除する.
			if (File.Exists(filePath))
			{
				FileSystem.DeleteFile(
					filePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
			}

			// Data and both analysis flags are cleared together, so this condition reads as
			// unregistered and not analysed.
			abnormalCondition.Data = null;
			abnormalCondition.FeaturesAnalysisResults.IsFeaturesSelectionCompleted = false;
			abnormalCondition.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted = false;
		}
	}

	/// <summary>
	/// 捕捉した機械状態データの登録解除処理.
	/// </summary>
	/// <param name="machineAndDevice">機械と監視装置の組み合わせ.</param>
	/// <param name="captureDateTime">捕捉日時.</param>
	private void UnregisterCurrentData(
		MachineAndMonitoringDevice machineAndDevice,
		DateTime captureDateTime)
	{
		// The file name comes from the given capture time alone, so it matches the name used when
		// that capture was exported.
		var filePath = this.GetCurrentMachineConditionDataPath(machineAndDevice, captureDateTime);

		// ファイルが存在したら削除する.
		if (File.Exists(filePath))
		{
			FileSystem.DeleteFile(
				filePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
		}

		// 捕捉した機械状態データを削除する.
		var currentMachineCondition = machineAndDevice.Machine.CurrentMachineConditionData.FirstOrDefault(d => d.CaptureDateTime == captureDateTime);

		if (currentMachineCondition != null)
		{
			machineAndDevice.Machine.CurrentMachineConditionData.Remove(currentMachineCondition);
		}
	}

	/// <summary>
	/// ファイル書き出し要求時のイベントハンドラー.
	/// </summary>
	/// <param name="sender">送信者.</param>
	/// <param name="e">引数.</param>
	private void ExportDataFiles(object? sender, string e)
	{
		// プロジェクト内の機械状態データ書き出し.
		foreach (var machineAndDevice in this.projectService.Project.MachineAndMonitoringDevices.Items)
		{
			// 機械フォルダ
			var filePath = this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id);

			// The machine folder is created first so every export below has an existing target
			// directory.
			if (!Directory.Exists(filePath))
			{
				Directory.CreateDirectory(filePath);
			}

			// Entries whose device is not a K7dd get a folder but no data files.
			if (machineAndDevice.MonitoringDevice is K7dd k7dd)
			{
				if (machineAndDevice.MonitoringDevice is K7dd)
				{
					// Trigger features are written only once a capture time exists, which both
					// register methods set.
					if (k7dd.TriggerFeaturesCaptureDateTime.HasValue)
					{
						this.dataFileService.ExportTriggerFeaturesFile(
							filePath, k7dd.TriggerFeaturesCaptureDateTime, k7dd.OuterTriggerSignal, k7dd.TriggerFeatures);
					}
				}

				// 正常状態データ.
				if (machineAndDevice.Machine.NormalMachineConditionData != null)
				{
					this.dataFileService.ExportMachineConditionDataFile(
						filePath,
						machineAndDevice.Machine.NormalMachineConditionData,
						MachineConditionDataClassifications.Normal);
				}

				// 捕捉した機械状態データ
				foreach (var data in machineAndDevice.Machine.CurrentMachineConditionData)
				{
					// Null entries in the captured list are skipped rather than exported.
					if (data != null)
					{
						this.dataFileService.ExportMachineConditionDataFile(
							filePath,
							data,
							MachineConditionDataClassifications.Current);
					}
				}

				// 異常状態データ.
				foreach (var abnormalCondition in machineAndDevice.Machine.AbnormalConditions.Items)
				{
					// Conditions without data are skipped, so their folders receive no file.
					if (abnormalCondition == null || abnormalCondition.Data == null)
					{
						continue;
					}

					// 異常フォルダ
					var abnormalFolderPath = this.projectService.Project.GetAbnormalFolderPath(
						machineAndDevice.Machine.Id, abnormalCondition.Id);

					this.dataFileService.ExportMachineConditionDataFile(
						abnormalFolderPath,
						abnormalCondition.Data,
						MachineConditionDataClassifications.Abnormal);
				}
			}
		}
	}

	/// <summary>
	/// データ読み込み要求時のイベントハンドラー.
	/// </summary>
	/// <param name="sender">送信者.</param>
	/// <param name="e">引数.</param>
	private void LoadDataValues(object? sender, EventArgs e)
	{
		// プロジェクト内の機械状態データ読み込み.
		foreach (var machineAndDevice in this.projectService.Project.MachineAndMonitoringDevices.Items)
		{
			// **********************************
			// 正常
			// **********************************

			// 機械フォルダ
			var machineFolderPath = this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id);

			// 正常状態データ.
			var normalFileName = this.dataFileService.CreateNormalMachineConditionDataFileName(
							machineAndDevice.Machine.NormalMachineConditionData?.CaptureDateTime);

			// When no normal data is held, the name is built from a null time; the condition below
			// then fails and the data stays null.
			var normalFilePath = System.IO.Path.Combine(machineFolderPath, normalFileName);

			// Normal data is loaded only when both the file and the in-memory object exist;
			// otherwise it is cleared, so a deleted file unregisters the data.
			if (File.Exists(normalFilePath) && machineAndDevice.Machine.NormalMachineConditionData != null)
			{
				// 正常機械状態データを機械にロード
				this.dataFileService.LoadMachineConditionDataFile(
					normalFilePath,
					machineAndDevice.Machine.NormalMachineConditionData);

				// 正常状態ロードイベントを発生させます.
				this.NormalDataLoaded?.Invoke(machineAndDevice.Machine.Id, EventArgs.Empty);
			}
			else
			{
				machineAndDevice.Machine.NormalMachineConditionData = null;
			}

			// **********************************
			// 捕捉必要回数
			// **********************************

			// 捕捉した機械状態データ
			var loadDataItem = new List<MachineConditionData>();

			// Captures whose file is missing are collected first, because removing from the list
			// while enumerating it would throw.
			foreach (var data in machineAndDevice.Machine.CurrentMachineConditionData)
			{
				var currentFileName = this.dataFileService.CreateCurrentMachineConditionDataFileName(data.CaptureDateTime);
				var currentFilePath = System.IO.Path.Combine(machineFolderPath, currentFileName);

				if (File.Exists(currentFilePath))
				{
					// 捕捉した機械状態データ.
					this.dataFileService.LoadMachineConditionDataFile(currentFilePath, data);
				}
				else
				{
					// ファイルが存在しない場合.
					loadDataItem.Add(data);
				}
			}

			foreach (var data in loadDataItem)
			{
				// Removal happens after the loop so the captured list ends up holding only entries
				// whose files were found.
				machineAndDevice.Machine.CurrentMachineConditionData.Remove(data);
			}

			// **********************************
			// 異常
			// **********************************

			// 異常状態データ.
			foreach (var abnormalCondition in machineAndDevice.Machine.AbnormalConditions.Items)
			{
				// 異常フォルダ
				var abnormalFolderPath = this.projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormalCondition.Id);

				// 異常機械状態データ捕捉時間.
				var abnormalFileName = this.dataFileService.CreateAbnormalMachineConditionDataFileName(abnormalCondition.Data?.CaptureDateTime);

				var abnormalFilePath = System.IO.Path.Combine(abnormalFolderPath, abnormalFileName);

				// As with normal data, a missing file or missing in-memory data leaves the
				// condition with null Data.
				if (File.Exists(abnormalFilePath) && abnormalCondition.Data != null)
				{
					// 異常状態データファイル.
					this.dataFileService.LoadMachineConditionDataFile(abnormalFilePath, abnormalCondition.Data);

					// The sender pairs machine Id and condition Id, the same shape
					// NormalAndAbnormalDataRegistered uses.
					var ids = Tuple.Create(machineAndDevice.Machine.Id, abnormalCondition.Id);

					// 異常状態データのロードイベントを発生させます.
					this.AbnormalDataLoaded?.Invoke(ids, EventArgs.Empty);
				}
				else
				{
					// ファイルが存在しない場合.
					abnormalCondition.Data = null;
				}
			}

			if (machineAndDevice.MonitoringDevice is K7dd k7dd)
			{
				// The trigger file name is rebuilt from the device's stored capture time, so it
				// matches the name of the exported file.
				var filePath = System.IO.Path.Combine(
					this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id),
					this.dataFileService.CreateTriggerFeaturesFileName(k7dd.TriggerFeaturesCaptureDateTime));

				if (File.Exists(filePath))
				{
					// The lookup passes the machine-and-device Id, since LoadTriggerFeatures
					// resolves the entry again by that Id.
					this.LoadTriggerFeatures(machineAndDevice.Id, filePath);
				}
			}
		}
	}

	/// <summary>
	/// データファイル削除要求時のイベントハンドラ
	/// </summary>
	/// <param name="sender">送信者.</param>
	/// <param name="e">引数.</param>
	private void OnDataFileDeleteRequested(object? sender, EventArgs e)
	{
		Guid id;

		// Only a boxed Guid sender is accepted, and it is used as the machine-and-device Id; any
		// other sender ends the handler.
		if (sender is Guid)
		{
			id = (Guid)sender;
		}
		else
		{
			return;
		}

		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(id);

		// 対象がない、またはK7DDでない場合は削除処理を行わない.
		if (machineAndDevice == null || machineAndDevice.MonitoringDevice is not K7dd)
		{
			return;
		}

		// 正常データ削除
		this.UnregisterNormalData(machineAndDevice);

		// 捕捉必要回数機械状態データの削除
		foreach (var log in machineAndDevice.Machine.DigitalMaintenanceLogs.Items)
		{
			// Captured files are found through the capture times recorded in the machine's digital
			// maintenance logs rather than by walking the captured list.
			foreach (var captureDateTime in log.CaptureDateTimes)
			{
				this.UnregisterCurrentData(machineAndDevice, captureDateTime);
			}
		}

		// 異常状態データ削除
		this.UnregisterAbnormalData(machineAndDevice, default);

		// DeleteTriggerFeatures saves the project itself, so the project is saved once there and
		// once more below.
		this.DeleteTriggerFeatures(id);

		// プロジェクトの保存.
		this.projectService.Save();
	}

	/// <summary>
	/// 正常機械状態データパス取得処理.
	/// </summary>
	/// <param name="machineAndDevice">機械.</param>
	/// <returns>正常機械状態データのパス.</returns>
	private string GetNormalMachineConditionDataPath(
		MachineAndMonitoringDevice machineAndDevice)
	{
		// 正常機械状態データ.
		var normalData = machineAndDevice.Machine.NormalMachineConditionData;

		if (normalData == null)
		{
			return string.Empty;
		}

		// 正常機械状態データ捕捉時間.
		var normalFileName = this.dataFileService.CreateNormalMachineConditionDataFileName(normalData.CaptureDateTime);

		// The normal file lives directly in the machine folder; abnormal files are one level
		// deeper in per-condition folders.
		var normalFilePath = System.IO.Path.Combine(this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id), normalFileName);

		return normalFilePath;
	}

	/// <summary>
	/// 異常機械状態データパス取得処理.
	/// </summary>
	/// <param name="machineAndDevice">機械.</param>
	/// <param name="abnormalConditionId">異常状態ID.</param>
	/// <returns>異常機械状態データのパス.</returns>
	private string GetAbnormalMachineConditionDataPath(
		MachineAndMonitoringDevice machineAndDevice,
		Guid abnormalConditionId)
	{
		// 異常機械状態データ.
		var abnormalData = machineAndDevice.Machine.AbnormalConditions.GetItem(abnormalConditionId)?.Data;

		// An unknown condition Id or a condition without data gives an empty string, which
		// File.Exists treats as absent.
		if (abnormalData == null)
		{
			return string.Empty;
		}

		// 異常機械状態データ捕捉時間.
		var abnormalFileName = this.dataFileService.CreateAbnormalMachineConditionDataFileName(abnormalData.CaptureDateTime);

		var abnormalFilePath = System.IO.Path.Combine(this.projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormalConditionId), abnormalFileName);

		return abnormalFilePath;
	}

	/// <summary>
	/// 捕捉した機械状態データパス取得処理.
	/// </summary>
	/// <param name="machineAndDevice">機械.</param>
	/// <param name="captureDateTime">機械状態データを捉した日時.</param>
	/// <returns>捕捉した機械状態データのパス.</returns>
	private string GetCurrentMachineConditionDataPath(
		MachineAndMonitoringDevice machineAndDevice,
		DateTime captureDateTime)
	{
		// Unlike the normal and abnormal path helpers, this one never returns an empty string,
		// since the time is supplied.
		var currentFileName = this.dataFileService.CreateCurrentMachineConditionDataFileName(captureDateTime);

		var filePath = System.IO.Path.Combine(this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id), currentFileName);

		return filePath;
	}

	/// <summary>
	/// 正常データと異常データが登録された時に発生するイベントを発生させます.
	/// </summary>
	/// <param name="machineAndDevice">機械と監視装置の組み合わせ.</param>
	/// <param name="abnormalId">異常ID.</param>
	private void InvokeNormalAndAbnormalDataRegistered(
		MachineAndMonitoringDevice machineAndDevice, Guid? abnormalId)
	{
		// 正常データが登録されたら
		if (!machineAndDevice.Machine.IsNormalDataRegistered)
		{
			// Nothing is raised until normal data exists, so registering abnormal data first
			// raises the paired event later, when normal data is registered.
			return;
		}

		foreach (var normalCondition in machineAndDevice.Machine.AbnormalConditions.Items)
		{
			// A null abnormalId checks all conditions; a value checks only that one.
			if (abnormalId != null && normalCondition.Id != abnormalId)
			{
				continue;
			}

			// 異常データが登録されたら.
			if (normalCondition.IsAbnormalDataRegistered)
			{
				// One event is raised per condition that has both kinds of data, each with its own
				// (machine Id, condition Id) tuple sender.
				var ids = Tuple.Create(machineAndDevice.Machine.Id, normalCondition.Id);

				// 正常状態データと異常状態データの両方が登録されたイベントを発生させます.
				this.NormalAndAbnormalDataRegistered?.Invoke(ids, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// 正常データ登録解除時に発生するイベントを発生させます.
	/// </summary>
	/// <param name="machineAndDevice">機械と監視装置の組み合わせ.</param>
	private void InvokeNormalDataUnregistered(MachineAndMonitoringDevice machineAndDevice)
	{
		// 正常データが解除されたら
		if (!machineAndDevice.Machine.IsNormalDataRegistered)
		{
			// The sender is the machine Id, and the event fires only if the machine no longer
			// reports normal data.
			this.NormalDataUnregistered?.Invoke(machineAndDevice.Machine.Id, EventArgs.Empty);
		}
	}

	/// <summary>
	/// 異常データ登録解除時に発生するイベントを発生させます.
	/// </summary>
	/// <param name="machineAndDevice">機械と監視装置の組み合わせ</param>
	/// <param name="abnormalConditionId">異常状態ID.</param>
	private void InvokeAbnormalDataUnregistered(
		MachineAndMonitoringDevice machineAndDevice, Guid? abnormalConditionId)
	{
		// Handlers must check the sender type: a Guid means all abnormal data of that machine was
		// cleared, a Tuple of two Guids means one condition.
		if (abnormalConditionId == null)
		{
			var ids = machineAndDevice.Machine.Id;

			this.AbnormnalDataUnregistered?.Invoke(ids, EventArgs.Empty);
		}
		else
		{
			var ids = Tuple.Create(machineAndDevice.Machine.Id, abnormalConditionId.Value);

			this.AbnormnalDataUnregistered?.Invoke(ids, EventArgs.Empty);
		}
	}

	/// <summary>
	/// トリガ用特徴値ロード処理.
	/// </summary>
	/// <param name="machineAndDeviceId">機械と監視装置の組み合わせID.</param>
	/// <param name="filePath">ファイルパス.</param>
	private void LoadTriggerFeatures(
		Guid machineAndDeviceId,
		string filePath)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

		if (machineAndDevice is not { MonitoringDevice: K7dd k7dd })
		{
			return;
		}

		// トリガ用特徴値ロード
		var (outerTriggerSignal, features) = this.dataFileService.LoadTriggerFeaturesValues(filePath);

		// A trigger feature count different from the device's leaves the device's current trigger
		// values untouched.
		if (features.Count != k7dd.TriggerFeatures.Count)
		{
			return;
		}

		// No capture time is passed here, unlike the register methods, which supply one.
		k7dd.RegisterTriggerFeaturesValues(outerTriggerSignal, features);

		// 外部トリガ信号
		if (k7dd.TriggerSource != null)
		{
			// The trigger source's values are taken from the trigger feature with the same
			// Features, or set to an empty list when none matches.
			var triggerLoggingParameter = k7dd.TriggerFeatures.FirstOrDefault(f => f.Features == k7dd.TriggerSource.Features);

			k7dd.TriggerSource.Values = triggerLoggingParameter?.Values ?? [];
		}
	}

	/// <summary>
	/// トリガ用特徴値削除処理.
	/// </summary>
	/// <param name="machineAndDeviceId">機械と監視装置の組み合わせID.</param>
	private void DeleteTriggerFeatures(Guid machineAndDeviceId)
	{
		var machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

		if (machineAndDevice is not { MonitoringDevice: K7dd k7dd })
		{
			return;
		}

		// In-memory values are cleared before files are deleted, and the project is saved
		// afterwards.
		k7dd.DeleteTriggerFeatureValues();
		this.dataFileService.DeleteTriggerFeaturesFiles(this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id));

		// プロジェクトの保存.
		this.projectService.Save();
	}
}
