/*
 * Shows a title in the TitleText child element and keeps it in step with the Title dependency
 * property. Each new Title value goes through the shared static change callback into
 * TitleText.Text. SetTitleBinding passes a binding setup on to TitleText, and ClearTitleSetting
 * undoes it and resets Title to null. Font size and the bound property name are applied to
 * TitleText from the Loaded handler.
 */
using System;
using System.Windows;

namespace Selnevel.IJ.Common.View.Views
{
    /// <summary>
    /// CommonHeader.xaml の相互作用ロジック
    /// </summary>
    public partial class CommonHeader : CommonControlBase
    {
        /// <summary>
        /// Registered through RegisterDependency with a null default, so a header shows no title
        /// text until Title is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = RegisterDependency<string>("Title");

        ///<summary>
        ///タイトル文言のバインド先Property名
        ///</summary>
        public String TitleBindStrPropertyName { get; set; } = string.Empty;

        ///<summary>
        ///タイトル文言のFontSize
        ///</summary>
        public int TitleFontSize { get; set; } = 24;

        /// <summary>
        /// Constructor
        /// </summary>
        public CommonHeader()
        {
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(this.CommonHeader_Loaded);
        }

        public String Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        /// <summary>
        /// 文言にバインディングされるPropertyを設定してください
        /// </summary>
        /// <param name="propertyName">変更通知が行われるPropertyの名前</param>
        /// <param name="subPropertyName">互換性のため引数のみ残します。現在未使用です</param>
        public void SetTitleBinding(string propertyName, string subPropertyName)
        {
            TitleText.SetTextBinding(propertyName, subPropertyName);
        }

        /// <summary>
        /// 文言バインド設定を行う前の状態に戻します
        /// </summary>
        public void ClearTitleSetting()
        {
            TitleText.ClearTextBinding();
            // Setting null runs the change callback, which writes null into TitleText.Text; WPF
            // skips the callback when Title is already null.
            Title = null;
        }

        /// <summary>
        /// propertyNameに対応する変更通知を行うDependencyPropertyを登録します
        /// </summary>
        /// <typeparam name="T">propertyNameに対応するPropertyの型を指定して下さい</typeparam>
        /// <param name="propertyName">propertyNameに対応するProperty名指定して下さい</param>
        /// <returns>propertyNameに対応するDependencyProperty</returns>
        private static DependencyProperty RegisterDependency<T>(string propertyName)
        {
            return DependencyProperty.Register(propertyName, typeof(T),
                typeof(CommonHeader),
                new FrameworkPropertyMetadata(default(T), OnDependencyPropertyChanged));
        }

        /// <summary>
        /// Dependency Propertyの値変更通知のイベントハンドラ
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnDependencyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The callback is shared by every property registered through RegisterDependency, so
            // it checks the property name; only Title is registered here.
            if (obj is CommonHeader header && e.Property.Name == "Title")
            {
                header.TitleText.Text = header.Title;
            }
        }

        private void CommonHeader_Loaded(object sender, RoutedEventArgs e)
        {
            // These plain properties are copied only when Loaded fires, so values set afterwards
            // take effect only on a later Loaded.
            TitleText.BindStringPropertyName = TitleBindStrPropertyName;
            TitleText.FontSize = TitleFontSize;
        }
    }
}
