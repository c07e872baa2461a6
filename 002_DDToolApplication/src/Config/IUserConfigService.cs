namespace DDTool.Application.Config
{
    /// <summary>
    /// ユーザー設定サービスのインタフェース
    /// </summary>
    public interface IUserConfigService
    {
        /// <summary>
        /// ユーザー設定を保持する内部クラスのオブジェクト
        /// </summary>
        UserConfig ConfigObject { get; }

        /// <summary>
        /// 保持しているユーザー設定を永続化する
        /// </summary>
        void Save();
    }
}
