/*
 * Listens for the project's data-file-save request and, for each K6pm device in the project,
 * copies its sensor image files out of the saved data folder into that sensor's folder. The sensor
 * folder path comes from the monitoring device service. Each device info with a non-empty image
 * file name is searched for recursively under the given folder. The first file whose name matches
 * exactly is copied. Failures while creating the folder or copying are swallowed per file, so one
 * bad copy does not stop the others.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice.K6PM;

using System.IO;

namespace DDTool.Application.K6pmImage;

public class K6pmImageService : IK6pmImageService, IApplicationService {
    private readonly IProjectService projectService;
    private readonly IMonitoringDeviceService monitoringDeviceService;

    /// <summary>
    /// Reports that the service can always operate, with no condition checked.
    /// </summary>
    bool IApplicationService.CanOperate => true;

    /// <summary>
    /// インスタンスを初期化する
    /// </summary>
    public K6pmImageService(IProjectService projectService, IMonitoringDeviceService monitoringDeviceService) {
        this.projectService = projectService;
        // The subscription is made in the constructor and is never removed here, so the handler
        // stays attached for the lifetime of the project service.
        this.projectService.DataFileSaveRequest += this.OnDataFileSaveRequested;
        this.monitoringDeviceService = monitoringDeviceService;
    }

    private void OnDataFileSaveRequested(object sender, string? e) {
        // A null argument means no folder was supplied, so nothing is copied.
        if(e == null) {
            return;
        }
        string saveFolder = e;
        // K6pmのイメージファイルが存在している場合は、デバイス状態記録ファイルに書き込む
        foreach(var item in projectService.Project.MachineAndMonitoringDevices.Items) {
            if(item.MonitoringDevice is not Domain.MonitoringDevice.K6PM.K6pm k6pm) {
                continue;
            }
            foreach(var info in k6pm.DeviceInfoList) {
                if(info.ImageFileName == string.Empty) {
                    continue;
                }

                // デバイス数だけループ
                var files = Directory.EnumerateFiles(saveFolder, info.ImageFileName, SearchOption.AllDirectories);
                // The search pattern can match more than intended, for example via wildcard
                // characters in the name. The exact file-name comparison keeps only a true match.
                var filePath = files.FirstOrDefault(x => Path.GetFileName(x) == info.ImageFileName); // データフォルダからイメージファイルを検索
                if(filePath != null) {
                    // イメージファイルが見つかった場合はデバイス状態記録ファイルへコピーする
                    try {
                        string imageSaveFolder = this.monitoringDeviceService.GetK6pmSensorFolderPath(k6pm, info.NoInt);

                        if(!Directory.Exists(imageSaveFolder)) {
                            Directory.CreateDirectory(imageSaveFolder);
                        }

                        string copedPath = Path.Combine(imageSaveFolder, info.ImageFileName);
                        // File.Copy without overwrite throws if the target already exists. The
                        // catch ignores that error, so an earlier copy is kept.
                        System.IO.File.Copy(filePath, copedPath);
                    }
                    catch(Exception) {
                        // 失敗は無視する
                    }
                }
            }
        }
    }
}
