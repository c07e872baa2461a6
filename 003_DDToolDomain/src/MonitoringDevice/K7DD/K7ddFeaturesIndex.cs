/*
 * Maps measured features to integer indexes in a feature pool and tells, per wiring method, which
 * indexes apply and how many channels each carries. A static constructor fills two index lists
 * once. GetFeaturesIndexes and GetFeaturesChannelIndexes build their results from those lists.
 * GetTriggerFeaturesChannelIndexes builds a fixed set by hand. GetFeaturesIndex turns a feature's
 * symbol body and name into one pool index, or -1 when nothing matches.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.Measurement;

namespace DDTool.Domain.MonitoringDevice.K7DD;

public static class K7ddFeaturesIndex
{
    /// <summary>
    /// Holds every pool index from 0 to 141 inclusive, 142 entries, filled by the static
    /// constructor.
    /// </summary>
    public static readonly List<int> AllFeaturesIndexes;

    /// <summary>
    /// Holds indexes 6 through 136 plus 141. The voltage indexes 0 to 5 and the power indexes 137
    /// to 140 are left out.
    /// </summary>
    public static readonly List<int> SinglePhaseFeaturesIndexes;

    static K7ddFeaturesIndex()
    {
        AllFeaturesIndexes = [];
        SinglePhaseFeaturesIndexes = [];

        // Range takes an inclusive end, so this adds 0..141 rather than stopping at 140.
        AllFeaturesIndexes.AddRange(Range(0, 141));

        SinglePhaseFeaturesIndexes.AddRange(Range(6, 136));
        SinglePhaseFeaturesIndexes.Add(141);
    }

    /// <summary>
    /// 根据接线方式获取特征池的索引
    /// </summary>
    /// <param name="wiringMethod"></param>
    /// <returns></returns>
    public static IReadOnlyList<int> GetFeaturesIndexes(WiringMethods wiringMethod)
    {
        // Hands back the static list instances themselves, not copies.
        if (wiringMethod == WiringMethods.SinglePaseCurrent)
            return SinglePhaseFeaturesIndexes;
        else
            return AllFeaturesIndexes;
    }

    /// <summary>
    /// Returns a new dictionary from pool index to channel count on each call. Single-phase wiring
    /// gives every listed index one channel. Any other wiring gives three channels by default and
    /// one for the aggregate features listed in the switch.
    /// </summary>
    public static IReadOnlyDictionary<int, int> GetFeaturesChannelIndexes(WiringMethods wiringMethod)
    {
        Dictionary<int, int> channelIndexes = [];
        if (wiringMethod == WiringMethods.SinglePaseCurrent)
        {
            foreach (var index in SinglePhaseFeaturesIndexes)
            {
                channelIndexes.Add(index, 1);
            }
        }
        else
        {
            foreach (var index in AllFeaturesIndexes)
            {
                switch (index)
                {
                    case 3:     //电压不平衡度
                    case 9:     //电流不平衡度
                    case 137:   //有功功率
                    case 138:   //无功功率
                    case 139:   //视在功率
                    case 140:   //功率因数
                    case 141:   //频率
                        channelIndexes.Add(index, 1);
                        break;
                    default:
                        channelIndexes.Add(index, 3);       //其余特征索引默认为3
                        break;
                }
            }
        }
        return channelIndexes;
    }

    /// <summary>
    /// Key -1 is always present with one channel, and 141 is always added last. For _3P3W2M or
    /// _3P4W the result is {-1:1, 0:3, 6:3, 137:1, 140:1, 141:1}. For single-phase current it is
    /// {-1:1, 6:1, 141:1}. Any other wiring gets only -1 and 141.
    /// </summary>
    public static IReadOnlyDictionary<int, int> GetTriggerFeaturesChannelIndexes(WiringMethods wiringMethod)
    {
        Dictionary<int, int> channelIndexes = new() { [-1] = 1 };
        if (wiringMethod is WiringMethods._3P3W2M or WiringMethods._3P4W)
        {
            channelIndexes.Add(0, 3);
        }
        if (wiringMethod is WiringMethods._3P3W2M or WiringMethods._3P4W)
        {
            channelIndexes.Add(6, 3);
        }
        else if (wiringMethod is WiringMethods.SinglePaseCurrent)
        {
            channelIndexes.Add(6, 1);
        }
        if (wiringMethod is WiringMethods._3P3W2M or WiringMethods._3P4W)
        {
            channelIndexes.Add(137, 1);
            channelIndexes.Add(140, 1);
        }
        channelIndexes.Add(141, 1);
        return channelIndexes;
    }

    /// <summary>
    /// 根据特征获取特征池的索引
    /// </summary>
    /// <param name="features"></param>
    /// <returns></returns>
    public static int GetFeaturesIndex(IFeatures features)
    {
        // A voltage feature whose name matches none of these falls past the current check into the
        // else branch below. There it is compared against the power and frequency names.
        if (features.Symbol.Body == K7ddFeaturesSource.Voltage)
        {
            if (features.Name == Properties.FeaturesResources.V_RMS)
            {
                return 0;
            }
            else if (features.Name == Properties.FeaturesResources.V_PeakPlus)
            {
                return 1;
            }
            else if (features.Name == Properties.FeaturesResources.V_PeakMinus)
            {
                return 2;
            }
            else if (features.Name == Properties.FeaturesResources.V_Unb)
            {
                return 3;
            }
            else if (features.Name == Properties.FeaturesResources.V_Fnd)
            {
                return 4;
            }
            else if (features.Name == Properties.FeaturesResources.V_THD)
            {
                return 5;
            }
        }
        if (features.Symbol.Body == K7ddFeaturesSource.Current)
        {
            if (features.Name == Properties.FeaturesResources.I_RMS)
            {
                return 6;
            }
            else if (features.Name == Properties.FeaturesResources.I_PeakPlus)
            {
                return 7;
            }
            else if (features.Name == Properties.FeaturesResources.I_PeakMinus)
            {
                return 8;
            }
            else if (features.Name == Properties.FeaturesResources.I_Unb)
            {
                return 9;
            }
            else if (features.Name == Properties.FeaturesResources.I_Fnd)
            {
                return 10;
            }
            else if (features.Name == Properties.FeaturesResources.I_2)
            {
                return 13;
            }
            else if (features.Name == Properties.FeaturesResources.I_3)
            {
                return 15;
            }
            else if (features.Name.Contains(Properties.FeaturesResources._Harmonic))
            {
                // Parse failure skips the return, so the method ends at -1.
                if (double.TryParse(features.Symbol.Subscript, out double harIndex))
                {
                    if (harIndex == 0.5)
                        return 11;  //临时措施，ET250目前无法分析0.5次谐波
                    // Each half-order step moves one slot. Order 2 gives 12+4-3=13 and order 3
                    // gives 15, matching the I_2 and I_3 cases above. Order 63 gives 12+126-3=135,
                    // just below the THD index 136.
                    return 12 + (int)(harIndex / 0.5) - 3;
                }
            }
            else if (features.Name == Properties.FeaturesResources.I_THD)
            {
                return 136;
            }
        }
        else
        {
            if (features.Name == Properties.FeaturesResources.P_Act)
            {
                return 137;
            }
            else if (features.Name == Properties.FeaturesResources.P_React)
            {
                return 138;
            }
            else if (features.Name == Properties.FeaturesResources.P_Aprnt)
            {
                return 139;
            }
            else if (features.Name == Properties.FeaturesResources.PF)
            {
                return 140;
            }
            else if (features.Name == Properties.FeaturesResources.FREQ)
            {
                return 141;
            }
        }
        // -1 means no pool index matched.
        return -1;
    }

    /// <summary>
    /// Converts an inclusive start..end pair into Enumerable.Range's start-and-count form, so the
    /// count is end-start+1.
    /// </summary>
    private static IEnumerable<int> Range(int start, int end)
        => Enumerable.Range(start, end - start + 1);
}
