namespace Selnevel.IJ.Common.AppModel.Properties
{
    /// <summary>
    /// 各DLLにて定義されている<see cref="ICommonAppModelSettings"/>を集約する静的クラスです
    /// </summary>
    /// <remarks>
    /// アプリケーション起動時などに、<see cref="Settings"/>プロパティにあらかじめ
    /// <see cref="ICommonAppModelSettings"/>を代入しておきます。
    /// 例えばAppModuleプロジェクトのAppSettingsクラスにて代入します。
    /// agpドラッグ挿入を行うと、自動でAppSettingsが生成されます。
    /// </remarks>
    public static class CommonAppModelSettings
    {
        /// <summary>
        /// 各DLLで実際に使用されているICommonAppModelSettings
        /// </summary>
        public static ICommonAppModelSettings Settings { get; set; }

        /// <summary>
        /// アプリケーションの言語設定用LCID
        /// </summary>
        public static string ExeLangID => Settings?.ExeLangID ?? "1033";
    }
}
