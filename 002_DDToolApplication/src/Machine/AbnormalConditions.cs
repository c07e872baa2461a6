/*
 * Holds one machine's abnormal-condition definitions in a serialized backing list, exposed as a
 * read-only view for finding a definition by id and for checking whether a parts-name and
 * abnormal-name pair already exists.
 */
using DDTool.Application.MachineConditionData;
using System.Runtime.Serialization;

namespace DDTool.Application.Machine
{
    [DataContract(Namespace = "")]
    public class AbnormalConditions
    {
        public IReadOnlyList<AbnormalCondition> Items => ItemsSource;

        /// <summary>
        /// Only this list is serialized; Items wraps this same list, so adds and removes made
        /// through ItemsSource show up in Items.
        /// </summary>
        [DataMember]
        internal List<AbnormalCondition> ItemsSource { get; private set; } = new();

        internal AbnormalConditions()
        { }


        /// <summary>
        /// Returns null when no definition has the given id.
        /// </summary>
        public AbnormalCondition? GetItem(System.Guid abnromalConditionId)
        {
            return Items.FirstOrDefault(item => item.Id == abnromalConditionId);
        }


        #region 内部使用メソッド
        /// <summary>
        /// 機械内で既に存在する部位名と異常名であるか
        /// </summary>
        public bool ExistsSameAbnormalCondition(string? partsName,string? abnormalName)
        {
            return Items.Any(a => a.PartsName == partsName && a.AbnormalName == abnormalName);
        }
        #endregion
    }
}
