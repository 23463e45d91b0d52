namespace Selnevel.IJ.Common.AppModel.Properties
{
    /// <summary>
    /// Common.AppModelにて共通的に使用する設定の契約を定義する契約クラスです
    /// </summary>
    /// <remarks>
    /// 各アプリケーションが持つ設定はこのクラスを継承し、実装します。
    /// 継承し、実装したクラスを<see cref="CommonAppModelSettings"/>を用いて反映させます。
    /// 例えば、AppModuleプロジェクトのAppSettingsクラスにて反映させます。
    /// agpドラッグ挿入を行うと、自動でAppSettingsが生成されます。
    /// </remarks>
    public interface ICommonAppModelSettings
    {
        /// <summary>
        /// アプリケーションの言語設定用LCID
        /// </summary>
        string ExeLangID { get; set; }
    }
}
