/*
 * Holds a time series of device status samples: one list of main-unit entries plus, for each of 31
 * sensor slots keyed "01" to "31", one list of sensor status entries and one list of alarm status
 * entries. The constructor creates every slot key up front so that GetValues can index both
 * dictionaries without checking for a key. GetValues maps a status detail name, taken from the
 * resource strings, to the matching flag of every stored entry as 1 or 0. For sensor names it also
 * returns the time stamp index of each entry. The lists are filled outside this type, and
 * GetValues only builds lazy queries over them.
 */
using System.Linq;
using static DDTool.Domain.Properties.Resources;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// データモデル内に保持する、STSパケット情報を設定する。
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "")]
    public class K6pmStatuses
    {
        /// <summary>
        /// STSパケット 各ステータス 
        /// </summary>
        public System.Collections.Generic.List<MainUnitStatus> MainUnitStatuses { get; set; } = new System.Collections.Generic.List<MainUnitStatus>();

        /// <summary>
        /// 各センサステータス
        /// </summary>
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<StatusPerSensor>> SensorStatuses { get; set; } = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<StatusPerSensor>>();

        /// <summary>
        /// アラーム用 
        /// 各センサステータス
        /// </summary>
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<AlarmStatusPerSensor>> AlarmSensorStatuses { get; set; } = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<AlarmStatusPerSensor>>();


        /// <summary>
        /// DDTool.Domain.MonitoringDevice.K6PM.K6pmStatuses のインスタンスを初期化します。
        /// </summary>
        public K6pmStatuses()
        {
            // Runs for i = 1 to 31, giving 31 slots; this bound must stay in step with the 1 to 31
            // loop in GetValues, or the dictionary indexers there throw KeyNotFoundException for a
            // missing key.
            for (int i = 1; i < 32; i++)
            {
                // D2 pads to two digits, so i = 5 gives the key "05", the same form GetValues
                // builds; both dictionaries get the same keys, each with its own empty list.
                SensorStatuses.Add(i.ToString("D2"), []);
                AlarmSensorStatuses.Add(i.ToString("D2"), []);

            }
        }


        /// <summary>
        /// ステータスの詳細名を指定して、K6pmステータスからステータスの配列を取得します。
        /// </summary>
        /// <param name="statusDetailName">ステータス詳細名</param>
        /// <returns>ステータスの配列</returns>
        public (System.Collections.Generic.IEnumerable<int> values, System.Collections.Generic.IEnumerable<int> timeStampIndexes) GetValues(string statusDetailName)
        {
            // A null name yields two empty sequences, the same result as a name that matches
            // nothing at the end of the method.
            if (statusDetailName == null)
            {
                return ([], []);
            }

            // Main-unit names are compared first, against the plain resource strings with no slot
            // number; a hit yields one value per entry in MainUnitStatuses, in list order, and an
            // empty list in place of time stamp indexes.
            if (statusDetailName == MainUnitInternalError)
            {
                // The query is deferred: it runs when the caller enumerates it, so it reflects the
                // list contents at that time, e.g. three entries with InternalError true, false,
                // true give 1, 0, 1.
                return ((from s in MainUnitStatuses select s.InternalError ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            // Each further main-unit branch differs only in the flag it reads; these names are the
            // ones MainUnitStatus.GetStatusDetailNames returns.
            if (statusDetailName == SensorError)
            {
                return ((from s in MainUnitStatuses select s.SensorError ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == RunningTimeError)
            {
                return ((from s in MainUnitStatuses select s.RunningTimeError ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == RunningTimeReaches)
            {
                return ((from s in MainUnitStatuses select s.RunningTimeReaches ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == MonitoringMode)
            {
                return ((from s in MainUnitStatuses select s.MonitoringMode ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == SensorSearchMode)
            {
                return ((from s in MainUnitStatuses select s.SensorSearchMode ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == PositionAdjustmentMode)
            {
                return ((from s in MainUnitStatuses select s.PositionAdjustmentMode ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == InterruptionTemperatureMeasurement)
            {
                return ((from s in MainUnitStatuses select s.InterruptionTemperature ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == TemperatureAlarmThreshold1)
            {
                return ((from s in MainUnitStatuses select s.Threshold1Exceeded ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == TemperatureAlarmThreshold2)
            {
                return ((from s in MainUnitStatuses select s.Threshold2Exceeded ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == TransistorOutputState1)
            {
                return ((from s in MainUnitStatuses select s.Tr1OutputState ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == TransistorOutputState2)
            {
                return ((from s in MainUnitStatuses select s.Tr2OutputState ? 1 : 0), new System.Collections.Generic.List<int>());
            }
            if (statusDetailName == TransistorOutputState3)
            {
                return ((from s in MainUnitStatuses select s.Tr3OutputState ? 1 : 0), new System.Collections.Generic.List<int>());
            }

            // Sensor names contain the slot number, so each candidate is built by formatting a
            // resource pattern with the two-digit key and compared for an exact match. Slots are
            // tried from 1 to 31 and, within a slot, the 15 patterns in order, so a name that
            // matches nothing costs 465 formats before the empty result.
            for (int _index = 1; _index <= 31; _index++)
            {
                string index = _index.ToString("D2");
                // For slot 7 the pattern is formatted with "07", and the same string then indexes
                // the dictionary below.
                if (statusDetailName == string.Format(SensorMonitorTarget, index))
                {
                    // The five sensor flags come from SensorStatuses[index]; both queries walk the
                    // same list, so the n-th value pairs with the n-th TimeStampIndexes and both
                    // sequences have one element per entry.
                    return ((from s in SensorStatuses[index] select
                                s.MonitorTarget ? 1 : 0), (from s in SensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorType32x32, index))
                {
                    return ((from s in SensorStatuses[index] select
                                s.IsSensorType32x32 ? 1 : 0), (from s in SensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorCommunicationError, index))
                {
                    return ((from s in SensorStatuses[index] select
                                s.CommunicationError ? 1 : 0), (from s in SensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorAngleDeviation, index))
                {
                    return ((from s in SensorStatuses[index] select
                                s.AngleDeviation ? 1 : 0), (from s in SensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(TemperatureMeasurementRangeExceeded, index))
                {
                    return ((from s in SensorStatuses[index] select
                                s.TemperatureRangeExceeded ? 1 : 0), (from s in SensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                // From here the ten alarm threshold names read AlarmSensorStatuses[index] instead,
                // with the same pairing of values and time stamp indexes as the sensor flags
                // above.
                if (statusDetailName == string.Format(SensorInternalTemperatureThreshold1, index))
                {
                    return ((from s in AlarmSensorStatuses[index] select
                                s.InternalTemperatureThreshold1 ? 1 : 0), (from s in AlarmSensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorInternalTemperatureThreshold2, index))
                {
                    return ((from s in AlarmSensorStatuses[index] select
                                s.InternalTemperatureThreshold2 ? 1 : 0), (from s in AlarmSensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorCurrentTemperatureThreshold1, index))
                {
                    return ((from s in AlarmSensorStatuses[index] select
                                s.CurrentTemperatureThreshold1 ? 1 : 0), (from s in AlarmSensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorCurrentTemperatureThreshold2, index))
                {
                    return ((from s in AlarmSensorStatuses[index] select
                                s.CurrentTemperatureThreshold2 ? 1 : 0), (from s in AlarmSensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorDifferentialTemperatureThreshold1, index))
                {
                    return ((from s in AlarmSensorStatuses[index] select
                                s.DifferentialTemperatureThresHold1 ? 1 : 0), (from s in AlarmSensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorDifferentialTemperatureThreshold2, index))
                {
                    return ((from s in AlarmSensorStatuses[index] select
                                s.DifferentialTemperatureThresHold2 ? 1 : 0), (from s in AlarmSensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorInternalPredictedArrivalTemperatureThreshold1, index))
                {
                    return ((from s in AlarmSensorStatuses[index] select
                                s.InternalPredictedThreshold1 ? 1 : 0), (from s in AlarmSensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorInternalPredictedArrivalTemperatureThreshold2, index))
                {
                    return ((from s in AlarmSensorStatuses[index] select
                                s.InternalPredictedThreshold2 ? 1 : 0), (from s in AlarmSensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorPredictedArrivalTemperatureThreshold1, index))
                {
                    return ((from s in AlarmSensorStatuses[index] select
                                s.PredictedArrivalThreshold1 ? 1 : 0), (from s in AlarmSensorStatuses[index] select
                                s.TimeStampIndexes));
                }
                if (statusDetailName == string.Format(SensorPredictedArrivalTemperatureThreshold2, index))
                {
                    return ((from s in AlarmSensorStatuses[index] select
                                s.PredictedArrivalThreshold2 ? 1 : 0), (from s in AlarmSensorStatuses[index] select
                                s.TimeStampIndexes));
                }
            }
            // Reached when no main-unit or sensor name matches, including names for slots outside
            // 1 to 31; callers get two empty sequences rather than an exception.
            return ([], []);
        }
    }
}
