namespace DDTool.Application.ReferenceRegistanceRegistrationService
{
    using DDTool.Application.Common.Interface;
    using DDTool.Application.Project;
    using DDTool.Application.DataFile;
    using DDTool.Domain.MonitoringDevice;
    using DDTool.Domain.MonitoringDevice.K7TM;

    /// <summary>
    /// Service class responsible for managing the lifecycle and data persistence 
    /// of reference resistance registrations.
    /// </summary>
    public class ReferenceRegistanceRegistrationService : IReferenceRegistanceRegistrationService, IApplicationService
    {
        /// <summary>
        /// Reference to the project service used to access and manage the application's current project state.
        /// </summary>
        private readonly IProjectService projectService;

        /// <summary>
        /// Reference to the data file service.
        /// </summary>
        private readonly IDataFileService dataFileService;

        /// <summary>
        /// Gets a value indicating whether the service can be operated.
        /// </summary>
        bool IApplicationService.CanOperate => true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceRegistanceRegistrationService"/> class.
        /// </summary>
        /// <param name="projectService">The project service.</param>
        /// <param name="dataFileService">The data file service.</param>
        public ReferenceRegistanceRegistrationService(IProjectService projectService, IDataFileService dataFileService)
        {
            this.projectService = projectService;
            this.projectService.DataFileSaveRequest += this.OnDataFileSaveRequested;
            this.projectService.DataFileLoadRequest += this.OnDataFileLoadRequested;

            this.dataFileService = dataFileService;
        }

        /// <inheritdoc/>
        void IReferenceRegistanceRegistrationService.ClearEvaluationFeaturesAndDataFile(K7tm k7tm, int channelIndex)
        {
            foreach (var item in this.projectService.Project.MachineAndMonitoringDevices.Items)
            {
                // Check for the same device as the input device
                if (item.MonitoringDevice is K7tm k7tm2 && k7tm2.Id == k7tm.Id)
                {
                    foreach (var loggingParameter in k7tm.ChannelParameters[channelIndex].EvaluationTargetFeatures)
                    {
                        loggingParameter.TimeStampIndexes?.Clear();
                        loggingParameter.Values?.Clear();
                    }

                    string machineFolderPath = this.projectService.Project.GetMachineFolderPath(item.Machine.Id);

                    string saveFilePath = Path.Combine(machineFolderPath, this.dataFileService.CreateK7tmEvaluationFeaturesDataFileName(channelIndex));
                    this.dataFileService.DeleteFile(saveFilePath);
                }
            }
        }

        /// <summary>
        /// Processes the save request for data files associated with the current project.
        /// </summary>
        /// <param name="sender">The source instance raising the save request.</param>
        /// <param name="e">Event arguments containing the target destination or path string.</param>
        private void OnDataFileSaveRequested(object? sender, string e)
        {
            foreach (var item in this.projectService.Project.MachineAndMonitoringDevices.Items)
            {
                if (item.MonitoringDevice is K7tm k7tm)
                {
                    // Ensure the machine folder directory structure exists before processing files
                    string machineFolderPath = this.projectService.Project.GetMachineFolderPath(item.Machine.Id);
                    if (!Directory.Exists(machineFolderPath))
                    {
                        Directory.CreateDirectory(machineFolderPath);
                    }

                    for (int i = 0; i < k7tm.ChannelParameters.Count; i++)
                    {
                        var timeStamps = k7tm.ChannelParameters[i].EvaluationFeaturesTimeStamps;

                        if (timeStamps is not null)
                        {
                            this.ExportK7tmEvaluationFeaturesFile(machineFolderPath, i, timeStamps, k7tm.ChannelParameters[i].AllEvaluationFeatures);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Processes the load request for data files associated with the project context.
        /// </summary>
        /// <param name="sender">The source instance raising the load execution request.</param>
        /// <param name="e">Standard event arguments structure.</param>
        private void OnDataFileLoadRequested(object? sender, EventArgs e)
        {
            foreach (var item in this.projectService.Project.MachineAndMonitoringDevices.Items)
            {
                if (item.MonitoringDevice is K7tm k7tm)
                {
                    string machineFolderPath = this.projectService.Project.GetMachineFolderPath(item.Machine.Id);
                    for (int i = 0; i < k7tm.ChannelParameters.Count; i++)
                    {
                        this.ImportK7tmEvaluationFeaturesFile(machineFolderPath, k7tm, i);

                        // Ensure that any list-typed features remain non-null collections even if the underlying file lacks them.
                        foreach (var loggingParameter in k7tm.ChannelParameters[i].AllEvaluationFeatures)
                        {
                            loggingParameter.Values ??= [];
                            loggingParameter.TimeStampIndexes ??= [];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Executes the export operation using the underlying data file service.
        /// </summary>
        /// <param name="fileLocation">The target destination path string.</param>
        /// <param name="channelIndex">The channel list index used to name and isolate the target file.</param>
        /// <param name="timeStamps">Target measurement timestamps.</param>
        /// <param name="loggingData">Flat array structure containing values data.</param>
        private void ExportK7tmEvaluationFeaturesFile(string fileLocation, int channelIndex, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData)
        {
            string exportFileName = Path.Combine(fileLocation, this.dataFileService.CreateK7tmEvaluationFeaturesDataFileName(channelIndex));
            this.dataFileService.ExportMillisecondsOrderTimeStampsAndFeaturesValues(exportFileName, timeStamps, loggingData);
        }

        /// <summary>
        /// Executes the import operation and injects the parsed values directly into the corresponding feature channel index.
        /// </summary>
        /// <param name="fileLocation">The source file path string.</param>
        /// <param name="k7tm">The measurement device node that owns the channel array parameters.</param>
        /// <param name="channelIndex">The index targeting the specific channel slot in the array.</param>
        private void ImportK7tmEvaluationFeaturesFile(string fileLocation, K7tm k7tm, int channelIndex)
        {
            try
            {
                string importFileName = Path.Combine(fileLocation, this.dataFileService.CreateK7tmEvaluationFeaturesDataFileName(channelIndex));
                var evaluationFeatures = k7tm.ChannelParameters[channelIndex].EvaluationTargetFeatures;
                var (timeStamps, timeStampIndexes, values) = this.dataFileService.ImportMillisecondsOrderTimeStampsAndValues(importFileName, evaluationFeatures.Count());

                // If file contents are missing, skip the assignment to avoid overwriting existing lists
                if (!timeStamps.Any() || !timeStampIndexes.Any() || !values.Any())
                {
                    return;
                }

                // Assign the time array once per channel
                k7tm.ChannelParameters[channelIndex].EvaluationFeaturesTimeStamps = timeStamps;
                 
                // Link the index lists and value lists to each parameter
                for (int i = 0; i < values.Count; i++)
                {
                    evaluationFeatures[i].TimeStampIndexes = timeStampIndexes[i];
                    evaluationFeatures[i].Values = values[i];
                }
            }
            catch (Exception)
            {
                // Do not produce anything.
            }
        }

    }
}
