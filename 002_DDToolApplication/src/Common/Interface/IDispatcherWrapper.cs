namespace DDTool.Application.Common.Interface
{
    /// <summary>
    /// DispatcherのInvokeラッパークラスのインタフェース
    /// </summary>
    public interface IDispatcherWrapper
    {
        /// <summary>
        /// UIスレッドで指定のデリゲートを実行する
        /// </summary>
        /// <param name="callback">実行するデリゲート</param>
        void Invoke(Action callback);
    }
}
