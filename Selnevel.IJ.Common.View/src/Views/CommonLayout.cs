using System.Windows;
using System.Windows.Controls;

namespace Selnevel.IJ.Common.View.Views
{
    /// <summary>
    /// Class CommonLayout.
    /// </summary>
    /// <seealso cref="Selnevel.IJ.Common.View.Views.CommonControlBase" />
    [System.Windows.Markup.ContentProperty("Layout")]
    public class CommonLayout : CommonControlBase
    {
        /// <summary>
        /// The description property
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = RegisterDependency<string>("Description");

        /// <summary>
        /// The layout property
        /// </summary>
        public static readonly DependencyProperty LayoutProperty = RegisterDependency<UIElement>("Layout");

        /// <summary>
        /// The dock panel
        /// </summary>
        private readonly DockPanel dockPanel = new DockPanel();

        /// <summary>
        /// The AreaSpecificationTextBlock
        /// </summary>
        private readonly AreaSpecificationTextBlock textBox = new AreaSpecificationTextBlock();

        /// <summary>
        /// The grid
        /// </summary>
        private readonly Grid grid = new Grid();

        /// <summary>
        /// Binds the target text.
        /// </summary>
        /// <value>The binds the target text.</value>
        public string BindTargetText { get; set; } = string.Empty;

        /// <summary>
        /// Binds the name of the property.
        /// </summary>
        /// <value>The name of the bind property.</value>
        public string BindPropertyName { get; set; } = string.Empty;

        /// <summary>
        /// Subs the name of the bind property.
        /// </summary>
        /// <value>The name of the sub bind property.</value>
        public string SubBindPropertyName { get; set; } = string.Empty;

        ///<summary>
        ///説明文エリアの行数
        ///</summary>
        public int DescriptionAreaLineNum { get; set; } = 3;

        /// <summary>
        /// 説明文行数最低制限。RemarksTextとDescriptionTextが制限以上の場合Scrollができる
        /// </summary>
        public int DescriptionAreaMinLineNum { get; set; } = 0;

        /// <summary>
        /// 説明文行数最大制限。RemarksTextとDescriptionTextが制限以上の場合入力制限が働く
        /// </summary>
        public int DescriptionAreaMaxLineNum { get; set; } = 0;

        ///<summary>
        ///説明文エリアの下余白
        ///</summary>
        public int DescriptionBottomMargin { get; set; } = 40;

        ///<summary>
        ///説明文のFontSize
        ///</summary>
        public int DescriptionFontSize { get; set; } = 18;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonLayout" /> class.
        /// </summary>
        public CommonLayout()
        {
            // Keeps 100 on both sides and 20 below, so the description and the page content sit
            // inset from the control edges.
            dockPanel.Margin = new Thickness(100, 0, 100, 20);
            AddChild(dockPanel);
            // The description is docked to the top and added first. The grid is added last with no
            // dock set, so it takes the remaining space, since DockPanel fills with its last child
            // by default.
            DockPanel.SetDock(textBox, Dock.Top);
            dockPanel.Children.Add(textBox);
            dockPanel.Children.Add(grid);
            // The size, line and binding properties are plain properties read only on Loaded.
            // Values set after loading take effect only when Loaded runs again.
            this.Loaded += CommonLayout_Loaded;
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        /// <summary>
        /// Gets or sets the layout.
        /// </summary>
        /// <value>The layout.</value>
        public UIElement Layout
        {
            get => (UIElement)GetValue(LayoutProperty);
            set => SetValue(LayoutProperty, value);
        }

        /// <summary>
        /// 説明文にバインディングされるPropertyを設定してください。
        /// </summary>
        /// <param name="propertyName">変更通知が行われるPropertyの名前</param>
        /// <param name="subPropertyName">互換性のため引数のみ残します。現在未使用です</param>
        public void SetDescriptionBinding(string propertyName, string subPropertyName)
        {
            textBox.SetTextBinding(propertyName, subPropertyName);
        }

        /// <summary>
        /// 説明文バインド設定を行う前の状態に戻します
        /// </summary>
        public void ClearDescriptionSetting()
        {
            textBox.ClearTextBinding();
            // Null reaches textBox.Text through the change handler only when Description held a
            // value.
            Description = null;
        }

        /// <summary>
        /// propertyNameに対応する変更通知を行うDependencyPropertyを登録します
        /// </summary>
        /// <typeparam name="T">propertyNameに対応するPropertyの型を指定して下さい</typeparam>
        /// <param name="propertyName">propertyNameに対応するProperty名指定して下さい</param>
        /// <returns>propertyNameに対応するDependencyProperty</returns>
        private static DependencyProperty RegisterDependency<T>(string propertyName)
        {
            // The default is null for both string and UIElement, so the handler does not run until
            // a value is first set.
            return DependencyProperty.Register(propertyName, typeof(T),
                typeof(CommonLayout),
                new FrameworkPropertyMetadata(default(T), OnDependencyPropertyChanged));
        }

        /// <summary>
        /// Dependency Propertyの値変更通知のイベントハンドラ
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnDependencyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // One shared handler serves both registered properties, so the property name decides
            // the branch.
            if (obj is CommonLayout layout)
            {
                if (e.Property.Name == "Description")
                {
                    layout.textBox.Text = layout.Description;
                }

                if (e.Property.Name == "Layout")
                {
                    // Content written inside the element in XAML arrives here through the
                    // ContentProperty attribute and becomes a child of the grid below the
                    // description, in place of any earlier one.
                    if (e.OldValue is UIElement oldLayout) { layout.grid.Children.Remove(oldLayout); }
                    if (layout.Layout != null) { layout.grid.Children.Add(layout.Layout); }
                }
            }
        }

        /// <summary>
        /// Commons the layout loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CommonLayout_Loaded(object sender, RoutedEventArgs e)
        {
            textBox.FontSize = DescriptionFontSize;
            // Only the bottom margin is set, giving the gap between the description and the page
            // content, 40 by default.
            textBox.Margin = new Thickness(0, 0, 0, DescriptionBottomMargin);
            textBox.TextAreaLineNum = DescriptionAreaLineNum;
            // Line count and limits are passed through unchanged with no range check here, so a
            // minimum above the maximum reaches the text block as it is.
            textBox.TextAreaMinLineNum = DescriptionAreaMinLineNum;
            textBox.TextAreaMaxLineNum = DescriptionAreaMaxLineNum;
            textBox.BindTargetText = BindTargetText;
            textBox.BindStringPropertyName = BindPropertyName;
            textBox.SubBindStringPropertyName = SubBindPropertyName;
        }
    }
}
