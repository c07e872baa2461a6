/*
 * Records one abnormal condition of a machine under parts and abnormal names, with a creation time
 * and a new entity id. The data behind it is held in one of three forms, chosen by
 * AbnormalDataClassification: captured machine condition data, min/max value lists, or
 * setting-file data with feature ids. IsAbnormalDataRegistered checks only the form that the
 * classification selects, so data held in another form does not count. MinValues, MaxValues and
 * the two computed flags carry no DataMember attribute, so data-contract serialization does not
 * write them.
 */
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.MachineConditionData;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice;
using System.Runtime.Serialization;

namespace DDTool.Application.Machine;

[DataContract(Namespace = "")]
public class AbnormalCondition : Entity
{
    public bool IsAbnormalDataRegistered { get => GetIsAbnormalDataRegistered(); }
    public bool IsAbnormalMachineConditionDataRegistered
    {
        // True only when Data exists and its inner Data collection has at least one entry. A Data
        // object with an empty collection gives false here, while IsAbnormalDataRegistered still
        // gives true for it under MachineConditionData.
        get => null != Data && Data.Data.Any();
    }
    [DataMember]
    public DateTime CreateDateTime { get; private set; }
    [DataMember]
    public string? PartsName { get; internal set; }
    [DataMember]
    public string? AbnormalName { get; internal set; }
    [DataMember]
    public AbnormalDataClassifications AbnormalDataClassification { get; set; }
    [DataMember]
    public MachineConditionData.MachineConditionData? Data { get; internal set; }
    [DataMember]
    public ApplicationSettingFileData? ApplicationSettingFileData { get; internal set; }
    [DataMember]
    public Models ModelsType { get; set; } = Models.All;
    public List<double> MinValues { get; internal set; } = [];
    public List<double> MaxValues { get; internal set; } = [];
    [DataMember]
    public FeaturesAnalysisResults FeaturesAnalysisResults { get; private set; } = new();

    internal AbnormalCondition(string? partsName, string? abnromalName) : base(Guid.NewGuid())
    {
        CreateDateTime = DateTime.Now;
        this.PartsName = partsName;
        this.AbnormalName = abnromalName;
    }

    private bool GetIsAbnormalDataRegistered()
    {
        switch (AbnormalDataClassification)
        {
            case AbnormalDataClassifications.MachineConditionData:
                return Data is not null;
            case AbnormalDataClassifications.ValuesMemorizedInMonitoringDevice:
                // Both lists must be non-empty; for example, MaxValues holding one value with
                // MinValues empty gives false.
                return null != MaxValues && MaxValues.Any()
                    && null != MinValues && MinValues.Any();
            case AbnormalDataClassifications.ApplicationSettingFile:
                return ApplicationSettingFileData is not null
                    && ApplicationSettingFileData.FeaturesIds.Any();
            default:
                return false;
        }
    }
}
