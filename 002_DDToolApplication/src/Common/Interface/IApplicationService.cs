namespace DDTool.Application.Common.Interface
{
    /// <summary>
    /// アプリケーションサービスのインタフェース
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// 上位層がアプリケーションサービスを操作できるかどうか
        /// </summary>
        bool CanOperate { get; }
    }
}
