/*
 * Serializable record of one alarm settings screen: its kind, features grouped under a Guid key,
 * and merged alarm entries.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.MonitoringDevice.K7DD;
using System.Runtime.Serialization;

namespace DDTool.Application.AlarmSettings
{
    /// <summary>
    /// The feature lists are typed as IFeatures, so the serializer is told the concrete Features
    /// and K7ddFeatures types.
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(Features))]
    [KnownType(typeof(K7ddFeatures))]
    public class AlarmSettingsInfo
    {
        [DataMember]
        public AlarmSettingsTypes AlarmSettingsType { get; set; }

        [DataMember]
        public Dictionary<Guid, List<IFeatures>> MargeTargetFeaturesWithAbnormalId { get; set; } = new Dictionary<Guid, List<IFeatures>>();

        [DataMember]
        public List<AlarmInfo> MargedInfos { get; set; } = new List<AlarmInfo>();
    }
}
