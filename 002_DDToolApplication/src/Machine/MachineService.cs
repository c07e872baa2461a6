/*
 * Edits machines in the project supplied by the project service: renaming machines and adding,
 * renaming and deleting their abnormal-condition definitions. Each interface operation reruns its
 * private Can... check before changing anything, so a rejected call returns silently without
 * saying why. Machines are located by scanning the project's machine-and-monitoring-device pairs
 * for a matching machine id. A successful delete raises AbnormalConditionDeleted, and adding a
 * definition to a machine whose device is not a K7dd resets every definition's model type to none.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.Application.Properties;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using System;
using System.Collections.Generic;
using System.Linq;
using DDTool.Domain.Common;

namespace DDTool.Application.Machine
{
    public class MachineService : IMachineService, IApplicationService
    {
        private readonly IProjectService projectService;
        public MachineService(IProjectService projectService) => this.projectService = projectService;

        public event EventHandler? AbnormalConditionDeleted;
        /// <summary>
        /// Scans every pair and every definition in order, returning the owning machine's id for
        /// the first match, or Guid.Empty when no machine has the definition.
        /// </summary>
        System.Guid IMachineService.GetMachineId(Guid abnormalId)
        {
            foreach (MachineAndMonitoringDevice machineAndMonitoringDevice in projectService.Project.MachineAndMonitoringDevices.Items)
            {
                foreach (AbnormalCondition abnormalCondition in machineAndMonitoringDevice.Machine.AbnormalConditions.Items)
                {
                    if (abnormalCondition.Id == abnormalId)
                    {
                        return machineAndMonitoringDevice.Machine.Id;
                    }
                }
            }

            return Guid.Empty;
        }

        bool IMachineService.CanChangeMachineName(System.Guid machineId, string newName)
        {
            return CanChangeMachineName(machineId, newName);
        }
        void IMachineService.ChangeMachineName(System.Guid machineId, string newName)
        {
            if (!CanChangeMachineName(machineId, newName))
            {
                return;
            }

            // The name check does not look up the machine, so an unknown id passes validation and
            // is then ignored here.
            MachineAndMonitoringDevice? target = projectService.Project.MachineAndMonitoringDevices.Items.FirstOrDefault(item => item.Machine.Id == machineId);
            if (target is not null)
            {
                target.Machine.Name = newName;
            }
        }

        bool IMachineService.CanAddAbnormalCondition(System.Guid machineId, string partsName, string abnormalName)
        {
            return CanAddAbnormalCondition(machineId, partsName, abnormalName);
        }

        void IMachineService.AddDefaultAbnormalCondition(System.Guid machineId)
        {
            // The default names come from resource strings; if the machine already has a
            // definition with exactly those names, nothing is added.
            AddAbnormalCondition(machineId, Resources.PartsName, Resources.AbnormalName);
        }
        void IMachineService.AddAbnormalCondition(System.Guid machineId, string partsName, string abnormalName)
        {
            AddAbnormalCondition(machineId, partsName, abnormalName);
        }

        void IMachineService.RenameAbnormalCondition(System.Guid machineId, Guid abnormalConditionId, string newPartsName, string newAbnormalName)
        {
            // Uses the add check, so the new pair must be non-blank and unused on the machine;
            // renaming a definition to its own current names is therefore refused.
            if (!CanAddAbnormalCondition(machineId, newPartsName, newAbnormalName))
            {
                return;
            }
            // The null-conditional chain yields null when either the machine or the definition is
            // missing, and then nothing changes.
            AbnormalCondition? target = projectService.Project.MachineAndMonitoringDevices.Items.FirstOrDefault(item => item.Machine.Id == machineId)?.Machine?.AbnormalConditions.ItemsSource.FirstOrDefault(a => a.Id == abnormalConditionId);
            if (target is not null)
            {
                target.PartsName = newPartsName;
                target.AbnormalName = newAbnormalName;
            }
        }

        
        bool IMachineService.CanDeleteAbnormalCondition(Guid machineId, System.Guid abnormalConditionId)
        {
            return CanDeleteAbnormalCondition(machineId, abnormalConditionId);
        }
        void IMachineService.DeleteAbnormalCondition(Guid machineId, Guid abnormalConditionId)
        {
            if (!CanDeleteAbnormalCondition(machineId, abnormalConditionId))
            {
                return;
            }

            // Takes the mutable backing list, not the read-only view, so the removal changes the
            // stored collection.
            List<AbnormalCondition>? abnormalConditions =
                projectService.Project.MachineAndMonitoringDevices.Items.FirstOrDefault(item => item.Machine.Id == machineId)?.Machine?.AbnormalConditions.ItemsSource;
            AbnormalCondition? target = abnormalConditions?.FirstOrDefault(a => a.Id == abnormalConditionId);
            if (abnormalConditions is not null && target is not null)
            {
                abnormalConditions.Remove(target);

                // The ids travel as the event's sender, not in its arguments, so handlers must
                // cast the sender to Tuple<Guid, Guid> to learn which machine and definition were
                // removed.
                Tuple<Guid, Guid> deletedInfo = new Tuple<Guid, Guid>(machineId, abnormalConditionId);
                //削除を通知
                AbnormalConditionDeleted?.Invoke(deletedInfo, EventArgs.Empty);
            }
        }

        #region  システム内部で使用
        bool IApplicationService.CanOperate => CanOperate();


        /// <summary>
        /// Every Can... check starts with this gate; as written it returns true, so the remaining
        /// conditions in each check decide the result.
        /// </summary>
        private bool CanOperate()
        {
            return true;
        }

        /// <summary>
        /// 機械名変更が可能か
        /// </summary>
        private bool CanChangeMachineName(System.Guid machineId, string newName)
        {
            if (!CanOperate())
            {
                return false;
            }

            // The name must not be null or whitespace, and ExistsSameNameMachine must report no
            // match for it; the machine's own id is not consulted, so a name already in use is
            // refused even if the target machine is the one holding it.
            if (newName == string.Empty ||
                string.IsNullOrWhiteSpace(newName) ||
                projectService.Project.MachineAndMonitoringDevices.ExistsSameNameMachine(newName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 異常定義を追加
        /// </summary>
        private void AddAbnormalCondition(System.Guid machineId, string partsName, string abnormalName)
        {
            if (!CanAddAbnormalCondition(machineId, partsName, abnormalName))
            {
                return;
            }

            MachineAndMonitoringDevice? target = projectService.Project.MachineAndMonitoringDevices.Items.FirstOrDefault(item => item.Machine.Id == machineId);
            if(target is not null)
            {
                target.Machine.AbnormalConditions.ItemsSource.Add(new AbnormalCondition(partsName, abnormalName));
            }
            
            //K7DD以外のラベルの変更
            if (target is not null && target.MonitoringDevice is not K7dd)
            {
                foreach (AbnormalCondition abnormal in target.Machine.AbnormalConditions.Items)
                {
                    abnormal.ModelsType = Models.NONE;
                }
            }
        }
        private bool CanAddAbnormalCondition(Guid machineId, string partsName, string abnormalName)
        {
            if (!CanOperate())
            {
                return false;
            }

            // The add is refused when no pair in the project holds a machine with this id.
            MachineAndMonitoringDevice? mmd = projectService.Project.MachineAndMonitoringDevices.Items.FirstOrDefault(item => item.Machine.Id == machineId);
            //対象の機械が存在しないなら
            if (mmd is null)
            {
                return false;
            }

            // Rejects blank names and any pair that exactly matches an existing definition on this
            // machine.
            if (string.IsNullOrWhiteSpace(partsName) ||
                string.IsNullOrWhiteSpace(abnormalName) ||
                mmd.Machine.ExistsSameNameAbnormalCondition(partsName, abnormalName))
            {
                return false;
            }

            return true;
        }


        private bool CanDeleteAbnormalCondition(Guid machineId, Guid abnomalConditionId)
        {
            // Only the general gate is consulted; the ids are not checked here, and
            // DeleteAbnormalCondition does nothing when the machine or definition is missing.
            return CanOperate();
        }
        #endregion
    }
}
