/*
 * Represents one machine as a serializable entity with a new Guid and local creation time, holding
 * its name, optional normal-condition data, current condition data, abnormal-condition definitions
 * and maintenance logs. Services mutate the internal and private-set members, and check for
 * duplicate parts/abnormal name pairs here before adding a definition.
 */
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Domain.Common;
using System;
using System.Runtime.Serialization;

namespace DDTool.Application.Machine
{
    [DataContract(Namespace = "")]
    public class Machine: Entity
    {
        /// <summary>
        /// 通常データが登録済みであるか
        /// </summary>
        public bool IsNormalDataRegistered => NormalMachineConditionData != null;
        /// <summary>
        /// 作成日時
        /// </summary>
        [DataMember]
        public DateTime CreateDateTime { get; private set; }
        /// <summary>
        /// 機械名
        /// </summary>
        [DataMember]
        public string? Name { get; internal set; }
        /// <summary>
        /// 正常データ(CSVファイル参照型)
        /// </summary>
        [DataMember]
        public MachineConditionData.MachineConditionData? NormalMachineConditionData { get; internal set; } = null;
        /// <summary>
        /// 異常定義
        /// </summary>
        [DataMember]
        public AbnormalConditions AbnormalConditions { get; private set; } = new AbnormalConditions();
        /// <summary>
        /// 現在の機械状態(CSVファイル参照型)
        /// </summary>
        [DataMember]
        public List<MachineConditionData.MachineConditionData> CurrentMachineConditionData { get; set; } = new();
        /// <summary>
        /// DM記録
        /// </summary>
        [DataMember]
        public DigitalMaintenanceLogs DigitalMaintenanceLogs { get; private set; } = new DigitalMaintenanceLogs();

        public Machine(string machineName) : base(System.Guid.NewGuid())
        {
            // DateTime.Now gives local time, so the stored creation time depends on the machine's
            // time zone.
            CreateDateTime = DateTime.Now;
            Name = machineName;
        }
        /// <summary>
        /// 規定の機械名
        /// </summary>
        public static readonly string DefaultName = "NewMachine";

        /// <summary>
        /// 機械内で既に存在する部位名と異常名であるか
        /// </summary>
        public bool ExistsSameNameAbnormalCondition(string? partsName, string? abnormalName)
        {
            // String == is an ordinal, case-sensitive comparison, so names that differ only by
            // case count as different pairs, and a null name matches only a null name.
            return this.AbnormalConditions.Items.Any(item => item.PartsName == partsName && item.AbnormalName == abnormalName);
        }
    }
}
