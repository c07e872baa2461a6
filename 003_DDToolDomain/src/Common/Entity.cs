using System.Runtime.Serialization;

namespace DDTool.Domain.Common
{
    /// <summary>
    /// エンティティ
    /// エンティティとは、ドメイン駆動設計ではIDを持ち、識別できるものを指す
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class Entity
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public System.Guid Id { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">ID</param>
        public Entity(System.Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// 指定されたオブジェクトがこのオブジェクトと等しいかどうかを確認
        /// </summary>
        /// <param name="other">指定オブジェクト</param>
        /// <returns>指定されたオブジェクトがこのオブジェクトと等しい場合は true。それ以外の場合は false。</returns>
        public bool EqualsAsEntity(Entity? other)
        {
            if (other == null)
            {
                return false;
            }

            return this.Id == other.Id;
        }

        /// <summary>
        /// 指定されたオブジェクトの文字列を取得
        /// </summary>
        /// <returns>指定されたオブジェクトを表す System.String</returns>
        override public string ToString()
        {
            return "" + this.Id.ToString("N").ToUpper();
        }
    }
}
