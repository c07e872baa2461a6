/*
 * Turns a status name chosen by the caller into a chart-ready pair of integer sequences taken from
 * stored status records. Records are held in one list of device-wide statuses and eight
 * per-channel lists of measurement statuses, all empty when the object is created and filled by
 * the caller through the property setters. GetValues compares the requested name first against
 * fixed resource names for device-wide flags, then against per-channel names built by
 * GetChannelExpression from a "CHn" prefix and a resource name. Each boolean flag becomes 1 or 0
 * in list order, and channel results also carry each record's time stamp index. Unknown or null
 * names yield two empty sequences instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K7GE
{
    /// <summary>
    /// K7Geステータスリスト
    /// </summary>
    public class K7geStatuses
    {
        /// <summary>
        /// チャンネルによる式を取得する
        /// </summary>
        /// <param name="statusDetailName"></param>
        /// <param name="channelNumber"></param>
        /// <returns></returns>
        public static string GetChannelExpression(string statusDetailName, int channelNumber)
        {
            // Starts empty so that a channel number outside 1 to 8 (zero, negative or above 8)
            // leaves no prefix rather than failing.
            string channel = string.Empty;

            // Only one of these eight checks can match, so their order does not affect the result;
            // each maps a channel number to the prefix stored in the static fields below.
            if (channelNumber == 1) channel = channel1Text;
            if (channelNumber == 2) channel = channel2Text;
            if (channelNumber == 3) channel = channel3Text;
            if (channelNumber == 4) channel = channel4Text;
            if (channelNumber == 5) channel = channel5Text;
            if (channelNumber == 6) channel = channel6Text;
            if (channelNumber == 7) channel = channel7Text;
            if (channelNumber == 8) channel = channel8Text;

            // For a name N and channel 3 the result is "CH3 N", and for channel 9 it is " N", with
            // a leading space. A null name is treated by string concatenation as empty, giving
            // "CH3 ".
            return channel + " " + statusDetailName;
        }

        /// <summary>
        /// ステータスリスト
        /// </summary>
        public List<DeviceStatus> DeviceStatuses { get; set; } = new();
        /// <summary>
        /// チャンネル1のステータスリスト
        /// </summary>
        public List<MeasureStatus> CH1MeasureStatuses { get; set; } = new();
        /// <summary>
        /// チャンネル2のステータスリスト
        /// </summary>
        public List<MeasureStatus> CH2MeasureStatuses { get; set; } = new();
        /// <summary>
        /// チャンネル3のステータスリスト
        /// </summary>
        public List<MeasureStatus> CH3MeasureStatuses { get; set; } = new();
        /// <summary>
        /// チャンネル4のステータスリスト
        /// </summary>
        public List<MeasureStatus> CH4MeasureStatuses { get; set; } = new();
        /// <summary>
        /// チャンネル5のステータスリスト
        /// </summary>
        public List<MeasureStatus> CH5MeasureStatuses { get; set; } = new();
        /// <summary>
        /// チャンネル6のステータスリスト
        /// </summary>
        public List<MeasureStatus> CH6MeasureStatuses { get; set; } = new();
        /// <summary>
        /// チャンネル7のステータスリスト
        /// </summary>
        public List<MeasureStatus> CH7MeasureStatuses { get; set; } = new();
        /// <summary>
        /// チャンネル8のステータスリスト
        /// </summary>
        public List<MeasureStatus> CH8MeasureStatuses { get; set; } = new();

        /// <summary>
        /// 値を取得する
        /// </summary>
        /// <param name="statusDetailName"></param>
        /// <returns></returns>
        public (IEnumerable<int> values, IEnumerable<int> timeStampIndexes) GetValues(string statusDetailName)
        {
            // A null name is caught before any comparison and gets the same pair of empty lists as
            // an unmatched name, so callers never have to handle null.
            if (statusDetailName == null)
            {
                return (new List<int>(), new List<int>());
            }
            else if (statusDetailName == Resources.ComprehensiveAlarm1)
            {
                // Device-wide flags have no per-record time stamp index, so the second sequence is
                // always empty here. Select is deferred: the list is read when the caller
                // enumerates the result, not now, so records added to DeviceStatuses before
                // enumeration are included.
                return (DeviceStatuses.Select(s => s.ComprehensiveAlarm1 ? 1 : 0), new List<int>());
            }
            else if (statusDetailName == Resources.ComprehensiveAlarm2)
            {
                // Each device-wide branch has the same shape and differs only in the flag read.
                // Strings are compared with ==, which is ordinal and case-sensitive, so the name
                // must match the resource text exactly.
                return (DeviceStatuses.Select(s => s.ComprehensiveAlarm2 ? 1 : 0), new List<int>());
            }
            else if (statusDetailName == Resources.OperationLevel)
            {
                return (DeviceStatuses.Select(s => s.OperationLevel ? 1 : 0), new List<int>());
            }
            else if (statusDetailName == Resources.AutomaticMeasurementInProgress)
            {
                return (DeviceStatuses.Select(s => s.AutomaticMeasurementInProgress ? 1 : 0), new List<int>());
            }
            else if (statusDetailName == Resources.ManualMeasurement)
            {
                // Device-wide names are tested before any channel name, so if a resource text ever
                // equals a built channel expression, the device-wide branch wins.
                return (DeviceStatuses.Select(s => s.ManualMeasurement ? 1 : 0), new List<int>());
            }
            else if (statusDetailName == Resources.RunningTime)
            {
                return (DeviceStatuses.Select(s => s.RunningTime ? 1 : 0), new List<int>());
            }
            else if (statusDetailName == Resources.TriggerInputContacts)
            {
                // This is the last device-wide flag tested. Any other name, including an empty
                // string, falls through to the channel search below.
                return (DeviceStatuses.Select(s => s.TriggerInputContacts ? 1 : 0), new List<int>());
            }
            else
            {
                // Walks channels 1 to 8 and, in each pass, runs only the block whose channel
                // number equals i. A name that matches nothing therefore builds and compares 40
                // channel expressions (5 per channel) before reaching the final empty return.
                for (int i = 1; i <= 8; i++)
                {
                    if (i == 1)
                    {
                        // Channel names are rebuilt on every comparison from the same
                        // GetChannelExpression used elsewhere. A name only matches if it was
                        // produced with an identical prefix, a single space and the same resource
                        // text.
                        if (statusDetailName == GetChannelExpression(Resources.Alarm1, i))
                        {
                            // Both sequences are projected from the same list, so they always have
                            // the same length and line up by position. For example, records with
                            // CHAlarm1 true, false, true and TimeStampIndex 4, 5, 6 give values 1,
                            // 0, 1 and indexes 4, 5, 6.
                            return (CH1MeasureStatuses.Select(s => s.CHAlarm1 ? 1 : 0), CH1MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.Alarm2, i))
                        {
                            return (CH1MeasureStatuses.Select(s => s.CHAlarm2 ? 1 : 0), CH1MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurement, i))
                        {
                            // Automatic measurement and automatic measurement stopped are separate
                            // flags on each record, so each is read independently with no check
                            // that they agree.
                            return (CH1MeasureStatuses.Select(s => s.CHAutomaticMeasurement ? 1 : 0), CH1MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.MeasurementFailed, i))
                        {
                            return (CH1MeasureStatuses.Select(s => s.CHMeasurementFailed ? 1 : 0), CH1MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurementStopped, i))
                        {
                            // When none of the five channel 1 names match, control continues to
                            // the next loop pass instead of returning, letting later channels be
                            // tried.
                            return (CH1MeasureStatuses.Select(s => s.CHAutomaticMeasurementStopped ? 1 : 0), CH1MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                    }

                    // The channel 2 block repeats channel 1's five comparisons but reads
                    // CH2MeasureStatuses. A new flag or channel has to be added to every such
                    // block, and to the channel prefix fields, to be reachable.
                    if (i == 2)
                    {
                        if (statusDetailName == GetChannelExpression(Resources.Alarm1, i))
                        {
                            // As with every channel branch, the value sequence and the time stamp
                            // sequence are deferred, so both enumerate CH2MeasureStatuses when the
                            // caller reads them.
                            return (CH2MeasureStatuses.Select(s => s.CHAlarm1 ? 1 : 0), CH2MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.Alarm2, i))
                        {
                            return (CH2MeasureStatuses.Select(s => s.CHAlarm2 ? 1 : 0), CH2MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurement, i))
                        {
                            return (CH2MeasureStatuses.Select(s => s.CHAutomaticMeasurement ? 1 : 0), CH2MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.MeasurementFailed, i))
                        {
                            return (CH2MeasureStatuses.Select(s => s.CHMeasurementFailed ? 1 : 0), CH2MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurementStopped, i))
                        {
                            return (CH2MeasureStatuses.Select(s => s.CHAutomaticMeasurementStopped ? 1 : 0), CH2MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                    }

                    // The channel 3 block follows the same pattern; only the list it reads
                    // changes.
                    if (i == 3)
                    {
                        if (statusDetailName == GetChannelExpression(Resources.Alarm1, i))
                        {
                            return (CH3MeasureStatuses.Select(s => s.CHAlarm1 ? 1 : 0), CH3MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.Alarm2, i))
                        {
                            return (CH3MeasureStatuses.Select(s => s.CHAlarm2 ? 1 : 0), CH3MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurement, i))
                        {
                            // An empty CH3MeasureStatuses list still counts as a match here: the
                            // name is recognised and the method returns two empty sequences.
                            return (CH3MeasureStatuses.Select(s => s.CHAutomaticMeasurement ? 1 : 0), CH3MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.MeasurementFailed, i))
                        {
                            return (CH3MeasureStatuses.Select(s => s.CHMeasurementFailed ? 1 : 0), CH3MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurementStopped, i))
                        {
                            return (CH3MeasureStatuses.Select(s => s.CHAutomaticMeasurementStopped ? 1 : 0), CH3MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                    }

                    // The channel 4 block follows the same pattern, reading CH4MeasureStatuses.
                    if (i == 4)
                    {
                        if (statusDetailName == GetChannelExpression(Resources.Alarm1, i))
                        {
                            return (CH4MeasureStatuses.Select(s => s.CHAlarm1 ? 1 : 0), CH4MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.Alarm2, i))
                        {
                            return (CH4MeasureStatuses.Select(s => s.CHAlarm2 ? 1 : 0), CH4MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurement, i))
                        {
                            return (CH4MeasureStatuses.Select(s => s.CHAutomaticMeasurement ? 1 : 0), CH4MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.MeasurementFailed, i))
                        {
                            // A failed measurement is reported as 1 per record in order. Records
                            // are not filtered, so successful measurements appear as 0 at their
                            // own time stamp index.
                            return (CH4MeasureStatuses.Select(s => s.CHMeasurementFailed ? 1 : 0), CH4MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurementStopped, i))
                        {
                            return (CH4MeasureStatuses.Select(s => s.CHAutomaticMeasurementStopped ? 1 : 0), CH4MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                    }

                    // The channel 5 block follows the same pattern, reading CH5MeasureStatuses.
                    if (i == 5)
                    {
                        if (statusDetailName == GetChannelExpression(Resources.Alarm1, i))
                        {
                            return (CH5MeasureStatuses.Select(s => s.CHAlarm1 ? 1 : 0), CH5MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.Alarm2, i))
                        {
                            return (CH5MeasureStatuses.Select(s => s.CHAlarm2 ? 1 : 0), CH5MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurement, i))
                        {
                            return (CH5MeasureStatuses.Select(s => s.CHAutomaticMeasurement ? 1 : 0), CH5MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.MeasurementFailed, i))
                        {
                            return (CH5MeasureStatuses.Select(s => s.CHMeasurementFailed ? 1 : 0), CH5MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurementStopped, i))
                        {
                            return (CH5MeasureStatuses.Select(s => s.CHAutomaticMeasurementStopped ? 1 : 0), CH5MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                    }

                    // The channel 6 block follows the same pattern, reading CH6MeasureStatuses.
                    if (i == 6)
                    {
                        if (statusDetailName == GetChannelExpression(Resources.Alarm1, i))
                        {
                            return (CH6MeasureStatuses.Select(s => s.CHAlarm1 ? 1 : 0), CH6MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.Alarm2, i))
                        {
                            return (CH6MeasureStatuses.Select(s => s.CHAlarm2 ? 1 : 0), CH6MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurement, i))
                        {
                            return (CH6MeasureStatuses.Select(s => s.CHAutomaticMeasurement ? 1 : 0), CH6MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.MeasurementFailed, i))
                        {
                            return (CH6MeasureStatuses.Select(s => s.CHMeasurementFailed ? 1 : 0), CH6MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurementStopped, i))
                        {
                            return (CH6MeasureStatuses.Select(s => s.CHAutomaticMeasurementStopped ? 1 : 0), CH6MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                    }

                    // The channel 7 block follows the same pattern, reading CH7MeasureStatuses.
                    if (i == 7)
                    {
                        if (statusDetailName == GetChannelExpression(Resources.Alarm1, i))
                        {
                            return (CH7MeasureStatuses.Select(s => s.CHAlarm1 ? 1 : 0), CH7MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.Alarm2, i))
                        {
                            return (CH7MeasureStatuses.Select(s => s.CHAlarm2 ? 1 : 0), CH7MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurement, i))
                        {
                            return (CH7MeasureStatuses.Select(s => s.CHAutomaticMeasurement ? 1 : 0), CH7MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.MeasurementFailed, i))
                        {
                            return (CH7MeasureStatuses.Select(s => s.CHMeasurementFailed ? 1 : 0), CH7MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurementStopped, i))
                        {
                            return (CH7MeasureStatuses.Select(s => s.CHAutomaticMeasurementStopped ? 1 : 0), CH7MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                    }

                    // Channel 8 is the last pass of the loop. If nothing matches here, the loop
                    // ends and the method falls through to the empty result.
                    if (i == 8)
                    {
                        if (statusDetailName == GetChannelExpression(Resources.Alarm1, i))
                        {
                            return (CH8MeasureStatuses.Select(s => s.CHAlarm1 ? 1 : 0), CH8MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.Alarm2, i))
                        {
                            return (CH8MeasureStatuses.Select(s => s.CHAlarm2 ? 1 : 0), CH8MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurement, i))
                        {
                            return (CH8MeasureStatuses.Select(s => s.CHAutomaticMeasurement ? 1 : 0), CH8MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.MeasurementFailed, i))
                        {
                            return (CH8MeasureStatuses.Select(s => s.CHMeasurementFailed ? 1 : 0), CH8MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                        else if (statusDetailName == GetChannelExpression(Resources.AutomaticMeasurementStopped, i))
                        {
                            // This is the final channel comparison; a name reaching past it
                            // matches neither a device-wide flag nor any of the 40 channel names.
                            return (CH8MeasureStatuses.Select(s => s.CHAutomaticMeasurementStopped ? 1 : 0), CH8MeasureStatuses.Select(s => s.TimeStampIndex));
                        }
                    }
                }

                // An unknown name gets two empty lists, identical to the null case, so callers
                // cannot tell "unknown name" apart from "known name with no records".
                return (new List<int>(), new List<int>());
            }
        }

        /// <summary>
        /// These prefixes are the only channel labels GetChannelExpression can produce. Editing one
        /// changes both the names it hands out and the names GetValues accepts for that channel.
        /// </summary>
        private static readonly string channel1Text = "CH1";
        private static readonly string channel2Text = "CH2";
        private static readonly string channel3Text = "CH3";
        private static readonly string channel4Text = "CH4";
        private static readonly string channel5Text = "CH5";
        private static readonly string channel6Text = "CH6";
        private static readonly string channel7Text = "CH7";
        /// <summary>
        /// Channel 8 is the highest prefix. Channel numbers above it get no prefix in
        /// GetChannelExpression and are never tried by GetValues.
        /// </summary>
        private static readonly string channel8Text = "CH8";
    }
}
