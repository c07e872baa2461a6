/*
 * Defines a logging feature type for K6CM devices that adds a numeric Id to the shared Features
 * base, plus a factory that builds the feature list for one device model across its channels.
 * GetAllLoggingFeatures walks channels 1 through maximumChannel and appends a fixed set of
 * features for each one, chosen by model: nine for CI2, twelve for VB and seven for IS. Each
 * feature pairs a display name from FeaturesResources with a FeatureSymbol built from the matching
 * K6cmFeaturesSource constant and the channel number.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.Properties;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K6CM;

/// <summary>
/// Registers this type and the Features base as known types for the data contract serializer.
/// </summary>
[DataContract]
[KnownType(typeof(K6cmFeatures))]
[KnownType(typeof(Features))]
public class K6cmFeatures : Features
{
    /// <summary>
    /// Id is a data member with a private setter, so outside code cannot change it; only the
    /// constructor or the serializer sets it.
    /// </summary>
    [DataMember]
    public int Id { get; private set; }

    /// <summary>
    /// Name and symbol go to the Features base; the subclass only stores the id.
    /// </summary>
    public K6cmFeatures(string name, FeatureSymbol symbol, int id) : base(name, symbol)
    {
        Id = id;
    }
}

/// <summary>
/// String keys passed as the first FeatureSymbol argument. The CI2_, VB_ and IS_ prefixes match the
/// K6cmModels cases in GetAllLoggingFeatures.
/// </summary>
public static class K6cmFeaturesSource
{
    public const string MesCpuVer = "MesCpuVer";
    public const string MainCpuVer = "MainCpuVer";
    public const string EipCpuVer = "EipCpuVer";
    public const string RunTime = "RunTime";
    public const string NumOfTriggers = "NumOfTriggers";

    public const string CI2_CurrentPV = "CI2_CurrentPV";
    public const string CI2_CurrentMin = "CI2_CurrentMin";
    public const string CI2_CurrentMax = "CI2_CurrentMax";
    public const string CI2_DegLv1PV = "CI2_DegLv1PV";
    public const string CI2_DegLv1Min = "CI2_DegLv1Min";
    public const string CI2_DegLv1Max = "CI2_DegLv1Max";
    public const string CI2_DegLv2PV = "CI2_DegLv2PV";
    public const string CI2_DegLv2Min = "CI2_DegLv2Min";
    public const string CI2_DegLv2Max = "CI2_DegLv2Max";

    public const string VB_AccPV = "VB_AccPV";
    public const string VB_AccMin = "VB_AccMin";
    public const string VB_AccMax = "VB_AccMax";
    public const string VB_VelPV = "VB_VelPV";
    public const string VB_VelMin = "VB_VelMin";
    public const string VB_VelMax = "VB_VelMax";
    public const string VB_MotTempPV = "VB_MotTempPV";
    public const string VB_MotTempMin = "VB_MotTempMin";
    public const string VB_MotTempMax = "VB_MotTempMax";
    public const string VB_TempGapPV = "VB_TempGapPV";
    public const string VB_TempGapMin = "VB_TempGapMin";
    public const string VB_TempGapMax = "VB_TempGapMax";

    public const string IS_InsResPV = "IS_InsResPV";
    public const string IS_InsResMin = "IS_InsResMin";
    public const string IS_InsResMax = "IS_InsResMax";
    public const string IS_I0rPV = "IS_I0rPV";
    public const string IS_I0rMin = "IS_I0rMin";
    public const string IS_I0rMax = "IS_I0rMax";
    public const string IS_I0cPV = "IS_I0cPV";

    /// <summary>
    /// Returns a new list on every call, ordered by channel: all of channel 1's entries, then
    /// channel 2's, and so on. For example, VB with maximumChannel = 2 yields 24 entries: the
    /// twelve VB features for channel 1, followed by the same twelve for channel 2. If
    /// maximumChannel is 0 or less, the loop never runs and the list is empty.
    /// </summary>
    public static List<K6cmFeatures> GetAllLoggingFeatures(K6cmModels k6CmModels, int maximumChannel = 1)
    {
        var features = new List<K6cmFeatures>();

        // Channels are numbered from 1 and the upper bound is inclusive. ch, passed as the last
        // FeatureSymbol argument, is the only value that differs between two channels' copies of
        // the same feature.
        for (int ch = 1; ch <= maximumChannel; ch++)
        {
            // Any model value outside these three cases adds nothing, so the result is empty for
            // it.
            switch (k6CmModels)
            {
                case K6cmModels.CI2:
                    // Ids are fixed per feature and repeat on every channel: 7 to 9 for the first
                    // group, then 11 to 13 and 15 to 17, leaving out 10 and 14.
                    features.Add(new K6cmFeatures(FeaturesResources.CI2_CurrentPV, new FeatureSymbol(K6cmFeaturesSource.CI2_CurrentPV, "", "", ch), 7));
                    features.Add(new K6cmFeatures(FeaturesResources.CI2_CurrentMin, new FeatureSymbol(K6cmFeaturesSource.CI2_CurrentMin, "", "", ch), 8));
                    features.Add(new K6cmFeatures(FeaturesResources.CI2_CurrentMax, new FeatureSymbol(K6cmFeaturesSource.CI2_CurrentMax, "", "", ch), 9));
                    features.Add(new K6cmFeatures(FeaturesResources.CI2_DegLv1PV, new FeatureSymbol(K6cmFeaturesSource.CI2_DegLv1PV, "", "", ch), 11));
                    features.Add(new K6cmFeatures(FeaturesResources.CI2_DegLv1Min, new FeatureSymbol(K6cmFeaturesSource.CI2_DegLv1Min, "", "", ch), 12));
                    features.Add(new K6cmFeatures(FeaturesResources.CI2_DegLv1Max, new FeatureSymbol(K6cmFeaturesSource.CI2_DegLv1Max, "", "", ch), 13));
                    features.Add(new K6cmFeatures(FeaturesResources.CI2_DegLv2PV, new FeatureSymbol(K6cmFeaturesSource.CI2_DegLv2PV, "", "", ch), 15));
                    features.Add(new K6cmFeatures(FeaturesResources.CI2_DegLv2Min, new FeatureSymbol(K6cmFeaturesSource.CI2_DegLv2Min, "", "", ch), 16));
                    features.Add(new K6cmFeatures(FeaturesResources.CI2_DegLv2Max, new FeatureSymbol(K6cmFeaturesSource.CI2_DegLv2Max, "", "", ch), 17));
                    break;
                case K6cmModels.VB:
                    // VB follows the same id pattern and adds a fourth group, 19 to 21, leaving
                    // out 18.
                    features.Add(new K6cmFeatures(FeaturesResources.VB_AccPV, new FeatureSymbol(K6cmFeaturesSource.VB_AccPV, "", "", ch), 7));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_AccMin, new FeatureSymbol(K6cmFeaturesSource.VB_AccMin, "", "", ch), 8));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_AccMax, new FeatureSymbol(K6cmFeaturesSource.VB_AccMax, "", "", ch), 9));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_VelPV, new FeatureSymbol(K6cmFeaturesSource.VB_VelPV, "", "", ch), 11));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_VelMin, new FeatureSymbol(K6cmFeaturesSource.VB_VelMin, "", "", ch), 12));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_VelMax, new FeatureSymbol(K6cmFeaturesSource.VB_VelMax, "", "", ch), 13));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_MotTempPV, new FeatureSymbol(K6cmFeaturesSource.VB_MotTempPV, "", "", ch), 15));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_MotTempMin, new FeatureSymbol(K6cmFeaturesSource.VB_MotTempMin, "", "", ch), 16));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_MotTempMax, new FeatureSymbol(K6cmFeaturesSource.VB_MotTempMax, "", "", ch), 17));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_TempGapPV, new FeatureSymbol(K6cmFeaturesSource.VB_TempGapPV, "", "", ch), 19));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_TempGapMin, new FeatureSymbol(K6cmFeaturesSource.VB_TempGapMin, "", "", ch), 20));
                    features.Add(new K6cmFeatures(FeaturesResources.VB_TempGapMax, new FeatureSymbol(K6cmFeaturesSource.VB_TempGapMax, "", "", ch), 21));
                    break;
                case K6cmModels.IS:
                    // IS uses ids 7 to 9 and 11 to 13 for its first two groups but only id 15 for
                    // the third, which has a present-value entry and no min or max.
                    features.Add(new K6cmFeatures(FeaturesResources.IS_InsResPV, new FeatureSymbol(K6cmFeaturesSource.IS_InsResPV, "", "", ch), 7));
                    features.Add(new K6cmFeatures(FeaturesResources.IS_InsResMin, new FeatureSymbol(K6cmFeaturesSource.IS_InsResMin, "", "", ch), 8));
                    features.Add(new K6cmFeatures(FeaturesResources.IS_InsResMax, new FeatureSymbol(K6cmFeaturesSource.IS_InsResMax, "", "", ch), 9));
                    features.Add(new K6cmFeatures(FeaturesResources.IS_I0rPV, new FeatureSymbol(K6cmFeaturesSource.IS_I0rPV, "", "", ch), 11));
                    features.Add(new K6cmFeatures(FeaturesResources.IS_I0rMin, new FeatureSymbol(K6cmFeaturesSource.IS_I0rMin, "", "", ch), 12));
                    features.Add(new K6cmFeatures(FeaturesResources.IS_I0rMax, new FeatureSymbol(K6cmFeaturesSource.IS_I0rMax, "", "", ch), 13));
                    features.Add(new K6cmFeatures(FeaturesResources.IS_I0cPV, new FeatureSymbol(K6cmFeaturesSource.IS_I0cPV, "", "", ch), 15));
                    break;
            }
        }

        return features;
    }
}
