namespace DDTool.Application.Communication
{
    internal enum WriteProcessResults
    {
        /// <summary>
        /// 正常終了
        /// </summary>
        Succeeded,

        /// <summary>
        /// 異常終了
        /// </summary>
        Failed,

        /// <summary>
        /// キャンセル
        /// </summary>
        Canceled
    }
}
