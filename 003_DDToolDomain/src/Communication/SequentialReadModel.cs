/*
 * Tracks the progress of a sequential read: how many reads there are in total, how many are done,
 * and an estimate of the time left. The estimate is based on the gap between the last two progress
 * updates. Read results are stored per integer key in Data.
 */
using System;
using System.Collections.Generic;

namespace DDTool.Domain.Communication
{
    public class SequentialReadModel
    {
        /// <summary>
        /// updateTime and rapTime are changed only by the DoneCount setter.
        /// </summary>
        private DateTime updateTime;
        private TimeSpan rapTime;
        private int doneCount;

        /// <summary>
        /// 全体の計測件数を保持するプロパティ
        /// </summary>
        /// <remarks>既定値は 1。SetTotalCount メソッドにて設定される。</remarks>
        public int TotalCount { get; internal set; } = 1;
        
        /// <summary>
        /// 計測データを保持する辞書
        /// </summary>
        public Dictionary<int, List<short>> Data { get; } = [];

        /// <summary>
        /// 処理済み件数を保持するプロパティ
        /// </summary>
        /// <remarks>既定値は 0。外部からは参照のみ可。内部では set;  可。</remarks>
        public int DoneCount
        {
            get => this.doneCount;
            internal set
            {
                this.doneCount = value;
                var now = DateTime.Now;
                // The first update, while updateTime is still default, gives a zero lap. Each
                // later update stores the time since the previous one, so RemainingTime = last lap
                // × (TotalCount − DoneCount); for example, a 2 s lap with 25 total and 20 done
                // gives 10 s.
                this.rapTime = this.updateTime == default ? TimeSpan.Zero : now - this.updateTime;
                this.updateTime = now;
            }
        }

        /// <summary>
        /// 計測残り時間の見込みを保持するプロパティ
        /// </summary>
        public TimeSpan RemainingTime => new(this.rapTime.Ticks * (this.TotalCount - this.DoneCount));

        /// <summary>
        /// 最大保存件数を保持するプロパティ
        /// </summary>
        internal int MaxRecordCount { get; set; }

        /// <summary>
        /// 計測方式のインデックスを保持するプロパティ
        /// </summary>
        internal int FeatureIndex { get; set; }

        /// <summary>
        /// レコードインデックス（何件目か）
        /// </summary>
        internal int RecordIndex { get; set; }
        
        /// <summary>
        /// チャンネルインデックス
        /// </summary>
        internal int ChannelIndex { get; set; } = 1;
        
        /// <summary>
        /// 計測方式ごとの、1回に取得しなければならないチャンネル数を保持する読み取り専用の Dictionary を保持するプロパティ
        /// </summary>
        /// <remarks>
        /// キーは計測方式を表す index。
        /// 値は １回に取得しなければならないチャンネル数。
        /// </remarks>
        public IReadOnlyDictionary<int, int> FeaturesChannelIndexes { get; } 

        public SequentialReadModel(IReadOnlyDictionary<int, int> featuresChannelIndexes)
        {
            // The map gives, for each feature index, the number of channels read per record;
            // SetTotalCount uses it.
            this.FeaturesChannelIndexes = featuresChannelIndexes;
        }

        internal void SetTotalCount(int maxRecordCount)
        {
            // Adds up the channels that each feature needs per record and multiplies by
            // maxRecordCount; for example, {0: 2, 1: 3} with 5 records gives (2 + 3) × 5 = 25.
            // Until this is called, TotalCount stays 1.
            int channelCount = 0;
            foreach (var featureChannelIndex in FeaturesChannelIndexes)
            {
                channelCount += featureChannelIndex.Value;
            }
            this.TotalCount = channelCount * maxRecordCount;
        }
    }
}
