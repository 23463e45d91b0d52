/*
 * Builds a popup dialog frame in code: a white rounded border with a soft shadow, holding a dock
 * panel with a header (title, red line, description), a footer (sub and main buttons) and a centre
 * grid that receives the Layout content. The constructor creates each inner control once. It binds
 * the title, description and button labels to this control's own properties. Most other dependency
 * properties share OnDependencyPropertyChanged, which copies each newly set value onto the
 * matching inner control. The plain int and bool settings are read later, in the Loaded handler,
 * which sizes the text areas, evens out the button widths, chooses the default button and sets
 * keyboard focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Selnevel.IJ.Common.ViewModel.Base;

namespace Selnevel.IJ.Common.View.Views
{
    /// <summary>
    /// Content written inside the element in XAML goes to Layout, so it lands in the centre area
    /// and does not replace the frame built in the constructor.
    /// </summary>
    [ContentProperty("Layout")]
    public class CommonPopupLayout : DirectionFocusUserControl
    {
        // タイトル設定
        private readonly AreaSpecificationTextBlock uiTitle =
            new AreaSpecificationTextBlock { };

        /// <summary>
        /// These plain properties are read only in the Loaded handler, so set them before the
        /// control loads; a later change takes effect only on the next Loaded.
        /// </summary>
        public int PopupTitleAreaLineNum { get; set; } = 1;
        /// <summary>
        /// Applied in SetTitleSetting as the title's bottom margin. It is the gap between the title
        /// and the red line or description below it.
        /// </summary>
        public int PopupTitleButtomMargin { get; set; } = 20;

        /// <summary>
        /// Registered with OnDependencyPropertyChanged, which copies the value onto the inner
        /// control. WPF does not call it for the registered default, so an inner control keeps its
        /// own initial state until a value is set.
        /// </summary>
        public static readonly DependencyProperty MainButtonBackgroundProperty =
            RegisterDependency<Brush>(nameof(MainButtonBackground));
        /// <summary>
        /// Setting IsPriorityMode to false later overwrites uiMainButton.Background with the sub
        /// button's background, but this property keeps its own value, so its getter can then
        /// differ from what the button shows.
        /// </summary>
        public Brush MainButtonBackground
        {
            get => (Brush)GetValue(MainButtonBackgroundProperty);
            set => SetValue(MainButtonBackgroundProperty, value);
        }

        /// <summary>
        /// Applied to uiMainButton.Foreground, and the label takes it through the binding made in
        /// MainButtonSetting. Only the main button has brush and template properties here; the sub
        /// button keeps its default look.
        /// </summary>
        public static readonly DependencyProperty MainButtonForegroundProperty =
            RegisterDependency<Brush>(nameof(MainButtonForeground));
        public Brush MainButtonForeground
        {
            get => (Brush)GetValue(MainButtonForegroundProperty);
            set => SetValue(MainButtonForegroundProperty, value);
        }

        /// <summary>
        /// Registered under the wrapper's name, MainButtonBorderBrush, not the field's name.
        /// OnDependencyPropertyChanged matches on that registered name.
        /// </summary>
        public static readonly DependencyProperty MainButtonBorderBlushProperty =
            RegisterDependency<Brush>(nameof(MainButtonBorderBrush));
        public Brush MainButtonBorderBrush
        {
            get => (Brush)GetValue(MainButtonBorderBlushProperty);
            set => SetValue(MainButtonBorderBlushProperty, value);
        }

        /// <summary>
        /// Replaces the main button's whole template. The label is the button's Content, so the
        /// template must contain a ContentPresenter for the text to appear.
        /// </summary>
        public static readonly DependencyProperty MainButtonTempleteProperty =
            RegisterDependency<ControlTemplate>(nameof(MainButtonTemplete));
        public ControlTemplate MainButtonTemplete
        {
            get => (ControlTemplate)GetValue(MainButtonTempleteProperty);
            set => SetValue(MainButtonTempleteProperty, value);
        }

        /// <summary>
        /// Title, Description and both button texts have no change callback because the inner text
        /// blocks bind to them instead. Until set, they show their registered default ★.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            RegisterDependency<string>(nameof(Title));
        /// <summary>
        /// TitleSetting's binding uses this control as its source, so a value or binding set on
        /// Title from outside reaches uiTitle without any callback.
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Registered with default false, which only hides the line because RedLineSetting also
        /// collapses it.
        /// </summary>
        public static readonly DependencyProperty IsRedLineVisibleProperty =
            RegisterDependency<bool>(nameof(IsRedLineVisible));
        public bool IsRedLineVisible
        {
            get => (bool)GetValue(IsRedLineVisibleProperty);
            set => SetValue(IsRedLineVisibleProperty, value);
        }
        /// <summary>
        /// Collapsed in RedLineSetting because IsRedLineVisible's default false never reaches the
        /// callback.
        /// </summary>
        private readonly Grid uiRedLine = new Grid { };

        /// <summary>
        /// Like Title, this reaches uiDescription only through the binding made in
        /// DescriptionSetting.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
            RegisterDependency<string>(nameof(Description));
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);

            set => SetValue(DescriptionProperty, value);
        }
        /// <summary>
        /// Its font size, bottom margin and three line counts come from the plain PopupDescription
        /// and PopupDiscripntion properties, copied across in SetDescriptionSetting on Loaded.
        /// </summary>
        private readonly AreaSpecificationTextBlock uiDescription =
            new AreaSpecificationTextBlock { };
        /// <summary>
        /// Passed unchanged to uiDescription.TextAreaLineNum. The min and max line counts below
        /// start at 0 and are passed the same way.
        /// </summary>
        public int PopupDescriptionAreaLineNum { get; set; } = 3;
        public int PopupDescriptionAreaMinLineNum { get; set; }
        public int PopupDescriptionAreaMaxLineNum { get; set; }
        public int PopupDescriptionButtomMargin { get; set; } = 20;
        /// <summary>
        /// Only the description's font size is configurable. The title's size is fixed at 24 in
        /// TitleSetting.
        /// </summary>
        public int PopupDiscripntionFontSize { get; set; } = 18;

        /// <summary>
        /// The label's text width, plus its 12 margin on each side, gives the main button the
        /// ActualWidth that SetButtonSetting compares on Loaded.
        /// </summary>
        public static readonly DependencyProperty MainButtonTextProperty =
            RegisterDependency<string>(nameof(MainButtonText));
        public string MainButtonText
        {
            get => (string)GetValue(MainButtonTextProperty);
            set => SetValue(MainButtonTextProperty, value);
        }

        /// <summary>
        /// Bound to uiSubButtonText in SubButtonSetting. Like the main text, it feeds the width
        /// check in SetButtonSetting.
        /// </summary>
        public static readonly DependencyProperty SubButtonTextProperty =
            RegisterDependency<string>(nameof(SubButtonText));
        public string SubButtonText
        {
            get => (string)GetValue(SubButtonTextProperty);
            set => SetValue(SubButtonTextProperty, value);
        }

        /// <summary>
        /// Registered default true never reaches the callback. The button starts visible only
        /// because a new Button is Visible anyway.
        /// </summary>
        public static readonly DependencyProperty IsMainButtonVisibleProperty =
            RegisterDependency<bool>(nameof(IsMainButtonVisible));
        public bool IsMainButtonVisible
        {
            get => (bool)GetValue(IsMainButtonVisibleProperty);
            set => SetValue(IsMainButtonVisibleProperty, value);
        }
        /// <summary>
        /// Created with the instance and never replaced. The callback writes visibility, enabled
        /// state, command, brushes and template onto this same object.
        /// </summary>
        private readonly Button uiMainButton = new Button { };
        private readonly TextBlock uiMainButtonText = new TextBlock { };

        /// <summary>
        /// Same pattern as IsMainButtonVisible. A collapsed button takes no space in the centred
        /// footer, so the other button is centred alone.
        /// </summary>
        public static readonly DependencyProperty IsSubButtonVisibleProperty =
            RegisterDependency<bool>(nameof(IsSubButtonVisible));
        public bool IsSubButtonVisible
        {
            get => (bool)GetValue(IsSubButtonVisibleProperty);
            set => SetValue(IsSubButtonVisibleProperty, value);
        }

        /// <summary>
        /// Shares visibility, enabled state and command handling with the main button, but has no
        /// brush or template properties of its own.
        /// </summary>
        private readonly Button uiSubButton = new Button { };
        private readonly TextBlock uiSubButtonText = new TextBlock { };

        /// <summary>
        /// Assigned straight to uiMainButton.Command. When a command is set, the button is enabled
        /// only if both IsEnabled and the command's CanExecute allow it. With null, the button has
        /// no command.
        /// </summary>
        public static readonly DependencyProperty MainButtonCommandProperty =
            RegisterDependency<CommandExecutor>(nameof(MainButtonCommand));
        public CommandExecutor MainButtonCommand
        {
            get => (CommandExecutor)GetValue(MainButtonCommandProperty);
            set => SetValue(MainButtonCommandProperty, value);
        }

        /// <summary>
        /// Same as MainButtonCommand, but for uiSubButton.
        /// </summary>
        public static readonly DependencyProperty SubButtonCommandProperty =
            RegisterDependency<CommandExecutor>(nameof(SubButtonCommand));
        public CommandExecutor SubButtonCommand
        {
            get => (CommandExecutor)GetValue(SubButtonCommandProperty);
            set => SetValue(SubButtonCommandProperty, value);
        }

        /// <summary>
        /// Writes uiMainButton.IsEnabled directly. IsCheckingPassword writes the same property.
        /// </summary>
        public static readonly DependencyProperty IsMainButtonEnableProperty =
            RegisterDependency<bool>(nameof(IsMainButtonEnable));
        public bool IsMainButtonEnable
        {
            get => (bool)GetValue(IsMainButtonEnableProperty);
            set => SetValue(IsMainButtonEnableProperty, value);
        }

        /// <summary>
        /// Writes uiSubButton.IsEnabled directly, sharing it with IsCheckingPassword in the same
        /// way.
        /// </summary>
        public static readonly DependencyProperty IsSubButtonEnableProperty =
            RegisterDependency<bool>(nameof(IsSubButtonEnable));
        public bool IsSubButtonEnable
        {
            get => (bool)GetValue(IsSubButtonEnableProperty);
            set => SetValue(IsSubButtonEnableProperty, value);
        }

        /// <summary>
        /// Registered default true never reaches the callback, so the main button keeps its
        /// background until IsPriorityMode is set to false.
        /// </summary>
        public static readonly DependencyProperty IsPriorityModeProperty =
            RegisterDependency<bool>(nameof(IsPriorityMode));
        public bool IsPriorityMode
        {
            get => (bool)GetValue(IsPriorityModeProperty);
            set => SetValue(IsPriorityModeProperty, value);
        }
        /// <summary>
        /// Enter activates whichever button has IsDefault. These are applied only on Loaded.
        /// </summary>
        public bool IsMainButtonDefault { get; set; } = true;
        /// <summary>
        /// Copied to uiSubButton.IsDefault in SetButtonSetting. Set both properties false to leave
        /// Enter with no default button.
        /// </summary>
        public bool IsSubButtonDefault { get; set; }

        // タイトルview
        private readonly Viewbox uiTitleViewBox = new Viewbox { };

        /// <summary>
        /// The centre grid. It holds the current Layout element, which the callback swaps, and
        /// CreateLayout gives it a 20 bottom margin above the footer.
        /// </summary>
        private readonly Grid uiLayout = new Grid { };

        /// <summary>
        /// Changes are handled in the callback, so the centre content can be replaced after load,
        /// unlike the plain settings.
        /// </summary>
        public static readonly DependencyProperty LayoutProperty =
            RegisterDependency<UIElement>(nameof(Layout));
        /// <summary>
        /// ダイアログの中央部にのレイアウトを設定する
        /// </summary>
        public UIElement Layout
        {
            // Returns the element placed in uiLayout, or null when the centre is empty.
            get => (UIElement)GetValue(LayoutProperty);
            set => SetValue(LayoutProperty, value);
        }

        /// <summary>
        /// True disables both buttons and false enables both. Each write sets IsEnabled directly,
        /// so for each button, whichever of this, IsMainButtonEnable or IsSubButtonEnable changed
        /// last decides its state.
        /// </summary>
        public static readonly DependencyProperty IsCheckingPasswordProperty =
            RegisterDependency<bool>(nameof(IsCheckingPassword));
        public bool IsCheckingPassword
        {
            get => (bool)GetValue(IsCheckingPasswordProperty);
            set => SetValue(IsCheckingPasswordProperty, value);
        }
        /// <summary>
        /// If both are true, main wins. IsDefaultFocusOnMain defaults to true, so clear it to start
        /// focus on the sub button.
        /// </summary>
        public bool IsDefaultFocusOnSub { get; set; }
        /// <summary>
        /// Both focus flags are read only in SetFocusSetting on Loaded.
        /// </summary>
        public bool IsDefaultFocusOnMain { get; set; } = true;

        public CommonPopupLayout()
        {
            // The helpers fill the shared ui fields. CreateLayout runs last because it places the
            // header and footer built before it.
            var popupBase = CreatePopupBase();
            // A WPF element can have only one parent. The shared fields are added to panels here,
            // so running these helpers a second time on the same instance would throw.
            var header = CreateHeader();
            var footer = CreateFooter();
            var dockPanel = CreateLayout(popupBase, header, footer);
            // UserControl.AddChild sets Content, so the framed border becomes the whole visible
            // content.
            AddChild(dockPanel);
            // Loaded can fire again when the control is removed from a visual tree and added back.
            // The whole setup in the handler then runs again.
            Loaded += CommonPopupLayout_Loaded;
        }

        /// <summary>
        /// The outermost element. CreateLayout later makes the dock panel its single Child.
        /// </summary>
        private Border CreatePopupBase()
        {
            // Popup基礎部設定
            var border = new Border
            {
                CornerRadius = new CornerRadius(8),
                Background = new SolidColorBrush(Colors.White)
            };
            // A black shadow at 0.16 opacity and a 12 blur, drawn around the rounded white border.
            var dropShadowEffect =
                new DropShadowEffect
                {
                    BlurRadius = 12,
                    Color = Colors.Black,
                    Opacity = 0.16
                };
            border.Effect = dropShadowEffect;
            return border;
        }
        // タイトルview

        private void TitleSetting()
        {
            // タイトルtextboxの設定
            var uiTitleBinding = new Binding(nameof(Title))
            {
                Source = this
            };
            uiTitle.SetBinding(TextBox.TextProperty, uiTitleBinding);
            // The size is fixed here. The Viewbox below can only shrink it, never enlarge it.
            uiTitle.FontSize = 24;
            uiTitle.FontWeight = FontWeights.Bold;
            // タイトル領域のView設定
            uiTitleViewBox.Child = uiTitle;
            // A long title is scaled down to fit the width; a short one is never enlarged beyond
            // its 24 size.
            uiTitleViewBox.StretchDirection = StretchDirection.DownOnly;
            // Top-left alignment keeps a scaled-down title at the left edge instead of centring
            // it.
            uiTitleViewBox.HorizontalAlignment = HorizontalAlignment.Left;
            uiTitleViewBox.VerticalAlignment = VerticalAlignment.Top;
        }

        private void RedLineSetting()
        {
            // タイトルと説明の間にある赤線の設定
            uiRedLine.Height = 2;
            // Parsed once per instance through BrushConverter into a SolidColorBrush for the
            // 2-high line.
            const string colorCode = "#D20000";
            uiRedLine.Background =
                (SolidColorBrush)
                new BrushConverter().ConvertFrom(colorCode);
            uiRedLine.Visibility =
                Visibility.Collapsed;
            // 20 below the line separates it from the description.
            uiRedLine.Margin =
                new Thickness(0, 0, 0, 20);
        }

        private void DescriptionSetting()
        {
            // Componentの説明の設定
            var uiDescriptionBinding = new Binding(nameof(Description))
            {
                Source = this
            };
            // Same binding source as the title. Description changes flow in without a callback.
            uiDescription.SetBinding(TextBox.TextProperty, uiDescriptionBinding);
        }

        private StackPanel CreateHeader()
        {
            // popupのHeader部の設定
            var header = new StackPanel();
            // Docked at the top. Its height is whatever the title, line and description need.
            DockPanel.SetDock(header, Dock.Top);
            // Tab order is header 1, centre 2, footer 3. It does not depend on the order the
            // panels are added to the dock panel.
            KeyboardNavigation.SetTabIndex(header, 1);
            TitleSetting();
            RedLineSetting();
            DescriptionSetting();
            // 項目の追加
            header.Children.Add(uiTitleViewBox);
            header.Children.Add(uiRedLine);
            header.Children.Add(uiDescription);
            return header;
        }
        private void SubButtonSetting()
        {
            // サブボタンテキストの設定
            var uiSubButtonBinding = new Binding(nameof(SubButtonText))
            {
                Source = this
            };
            uiSubButtonText.SetBinding(
                TextBlock.TextProperty,
                uiSubButtonBinding);
            // The 12 margins on each side count toward the button's ActualWidth in
            // SetButtonSetting.
            uiSubButtonText.Margin = new Thickness(12, 0, 12, 0);
            uiSubButton.Content = uiSubButtonText;
            // Up and Down move focus sideways between the two buttons, as mapped in
            // DirectionFocusHorizontal.
            uiSubButton.PreviewKeyDown += DirectionFocusHorizontal;
        }

        /// <summary>
        /// Unlike the sub button, this label also follows the button's Foreground.
        /// </summary>
        private void MainButtonSetting()
        {
            // メインボタンの設定
            uiMainButton.Content = uiMainButtonText;
            var uiMainButtonBinding = new Binding(nameof(MainButtonText))
            {
                Source = this
            };
            uiMainButtonText.SetBinding(
                TextBlock.TextProperty,
                uiMainButtonBinding);
            // The label follows the button's Foreground, so MainButtonForeground, which is applied
            // to the button, recolours the text too.
            var uiMainButtonForegroundBinding =
                new Binding(nameof(Foreground))
                {
                    Source = uiMainButton
                };
            uiMainButtonText.SetBinding(
                TextBlock.ForegroundProperty,
                uiMainButtonForegroundBinding);
            uiMainButtonText.Margin = new Thickness(12, 0, 12, 0);
            // The left margin of 20 is the gap after the sub button. The sub button has no margin
            // of its own.
            uiMainButton.Margin = new Thickness(20, 0, 0, 0);
            // Both buttons share one handler, so arrow-key behaviour is the same whichever button
            // has focus.
            uiMainButton.PreviewKeyDown += DirectionFocusHorizontal;
        }

        private StackPanel CreateFooter()
        {
            // popupのFooter部の設定
            var footer = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // Docked at the bottom so it stays under the centre area, whatever the centre
            // content's size.
            DockPanel.SetDock(footer, Dock.Bottom);
            KeyboardNavigation.SetTabIndex(footer, 3);
            SubButtonSetting();
            MainButtonSetting();
            // 項目の追加
            footer.Children.Add(uiSubButton);
            // Sub is added first, so the main button sits on its right, 20 away by its own left
            // margin.
            footer.Children.Add(uiMainButton);
            //FOOTERパネル内でしかカーソルが移動しない
            KeyboardNavigation.SetDirectionalNavigation
                (footer, KeyboardNavigationMode.Contained);
            // Returned to the constructor, which passes it on to CreateLayout.
            return footer;
        }

        private Border CreateLayout(
            Border popupBase, StackPanel header, StackPanel footer)
        {
            // Layout部の設定
            const int stackpanelMargin = 20;
            // Tab index 2 places the centre between the header (1) and the footer (3).
            KeyboardNavigation.SetTabIndex(uiLayout, 2);
            // Uses the local constant 20 for the gap between the centre and the footer.
            uiLayout.Margin = new Thickness(
                    0, 0, 0, stackpanelMargin);
            // ダイアログ部品の配置を縦に一つのドックパネルに持つ
            var uiDockPanel = new DockPanel
            {
                Margin = new Thickness(80, 32, 80, 32)
            };
            // Header and footer must be added before uiLayout. The DockPanel fills only its last
            // child with the space that remains.
            uiDockPanel.Children.Add(header);  // 項目の追加
            uiDockPanel.Children.Add(footer);  // 項目の追加
            // Added last so that the DockPanel's last-child fill gives the centre area all the
            // space left between the header and the footer.
            uiDockPanel.Children.Add(uiLayout);  // 項目の追加
            // 表示設定
            popupBase.Child = uiDockPanel;
            // The same border object CreatePopupBase made, now holding the whole dialog tree.
            return popupBase;
        }

        /// <summary>
        /// 依存プロパティを登録する
        /// </summary>
        private static DependencyProperty RegisterDependency<T>(
            string propertyName) => propertyName switch
            {
                nameof(MainButtonBackground) 
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            default(T),
                            OnDependencyPropertyChanged)),
                nameof(MainButtonForeground)
                    => DependencyProperty.Register(
                        propertyName,
                        typeof(T),
                        typeof(CommonPopupLayout),
                        new FrameworkPropertyMetadata(
                            default(T),
                            OnDependencyPropertyChanged)),
                nameof(MainButtonBorderBrush) 
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout),
                        new FrameworkPropertyMetadata(
                            default(T), 
                            OnDependencyPropertyChanged)),
                nameof(MainButtonTemplete) 
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout),
                        new FrameworkPropertyMetadata(
                            default(T), 
                            OnDependencyPropertyChanged)),
                nameof(Title)
                    => DependencyProperty.Register(
                        propertyName,
                        typeof(T),
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata("★")),
                nameof(IsRedLineVisible)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout),
                        new FrameworkPropertyMetadata(
                            false,
                            OnDependencyPropertyChanged)),
                nameof(Description)
                    => DependencyProperty.Register(
                        propertyName,
                        typeof(T), 
                        typeof(CommonPopupLayout),
                        new FrameworkPropertyMetadata("★")),
                nameof(Layout)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            default(T),
                            OnDependencyPropertyChanged)),
                nameof(MainButtonText)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata("★")),
                nameof(SubButtonText)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata("★")),
                nameof(IsMainButtonVisible)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            true,
                            OnDependencyPropertyChanged)),
                nameof(IsSubButtonVisible)
                    => DependencyProperty.Register(
                        propertyName,
                        typeof(T),
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            true,
                            OnDependencyPropertyChanged)),
                nameof(MainButtonCommand)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            default(T),
                            OnDependencyPropertyChanged)),
                nameof(SubButtonCommand)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            default(T),
                            OnDependencyPropertyChanged)),
                nameof(IsMainButtonEnable)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            true,
                            OnDependencyPropertyChanged)),
                nameof(IsSubButtonEnable)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            true,
                            OnDependencyPropertyChanged)),
                nameof(IsPriorityMode)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            true,
                            OnDependencyPropertyChanged)),
                nameof(IsCheckingPassword)
                    => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            false,
                            OnDependencyPropertyChanged)),
                _ => DependencyProperty.Register(
                        propertyName, 
                        typeof(T), 
                        typeof(CommonPopupLayout), 
                        new FrameworkPropertyMetadata(
                            default(T))),
            };

        /// <summary>
        /// Dispatches by e.Property.Name, which RegisterDependency sets from nameof of each
        /// wrapper. A new property needs a switch case that passes this callback and a branch here.
        /// </summary>
        private static void OnDependencyPropertyChanged(
            DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by every instance. obj is the instance whose value
            // changed.
            if (obj is CommonPopupLayout popupLayout)
            {
                // Each branch reads the new value back through the wrapper instead of e.NewValue.
                // The value is already stored when the callback runs, so the result is the same.
                // The branches are independent checks, and only the one matching the name acts.
                if (e.Property.Name == nameof(MainButtonBackground))
                {
                    popupLayout.uiMainButton.Background =
                        popupLayout.MainButtonBackground;
                }
                // The label follows this through its binding to the button's Foreground.
                if (e.Property.Name == nameof(MainButtonForeground))
                {
                    popupLayout.uiMainButton.Foreground =
                        popupLayout.MainButtonForeground;
                }
                if (e.Property.Name == nameof(MainButtonBorderBrush))
                {
                    popupLayout.uiMainButton.BorderBrush =
                        popupLayout.MainButtonBorderBrush;
                }
                // A null template leaves the button with no template, so it is not drawn.
                if (e.Property.Name == nameof(MainButtonTemplete))
                {
                    popupLayout.uiMainButton.Template =
                        popupLayout.MainButtonTemplete;
                }
                // Visible or Collapsed only. The collapsed line takes no space, and its 20 bottom
                // margin disappears with it.
                if (e.Property.Name == nameof(IsRedLineVisible))
                {
                    popupLayout.uiRedLine.Visibility =
                        popupLayout.IsRedLineVisible
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                }
                if (e.Property.Name == nameof(Layout))
                {
                    // The centre content becomes a child of uiLayout, the grid filling the middle
                    // of the dock panel, in place of any earlier one.
                    if (e.OldValue is UIElement oldLayout) { popupLayout.uiLayout.Children.Remove(oldLayout); }
                    // Setting Layout to null removes the old element and adds nothing, leaving the
                    // centre empty. The element must not already have a parent, or adding it
                    // throws.
                    if (popupLayout.Layout != null) { popupLayout.uiLayout.Children.Add(popupLayout.Layout); }
                }
                // Collapsed rather than Hidden, so the footer re-centres on the remaining button
                // and SetButtonSetting measures this one as 0.
                if (e.Property.Name == nameof(IsMainButtonVisible))
                {
                    popupLayout.uiMainButton.Visibility =
                        popupLayout.IsMainButtonVisible
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                }
                if (e.Property.Name == nameof(IsSubButtonVisible))
                {
                    popupLayout.uiSubButton.Visibility =
                        popupLayout.IsSubButtonVisible
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                }
                // The command replaces any earlier one. Null removes it.
                if (e.Property.Name == nameof(MainButtonCommand))
                {
                    popupLayout.uiMainButton.Command =
                        popupLayout.MainButtonCommand;
                }
                if (e.Property.Name == nameof(SubButtonCommand))
                {
                    popupLayout.uiSubButton.Command =
                        popupLayout.SubButtonCommand;
                }
                // Overwrites whatever IsCheckingPassword last wrote, and the reverse is also true.
                if (e.Property.Name == nameof(IsMainButtonEnable))
                {
                    popupLayout.uiMainButton.IsEnabled =
                        popupLayout.IsMainButtonEnable;
                }
                if (e.Property.Name == nameof(IsSubButtonEnable))
                {
                    popupLayout.uiSubButton.IsEnabled =
                        popupLayout.IsSubButtonEnable;
                }
                // When false, the main button takes the sub button's current background. When
                // true, it keeps the background it already has.
                if (e.Property.Name == nameof(IsPriorityMode))
                {
                    // Setting it back to true keeps the copied sub background. The earlier main
                    // background is not restored.
                    popupLayout.uiMainButton.Background =
                        popupLayout.IsPriorityMode
                            ? popupLayout.uiMainButton.Background
                            : popupLayout.uiSubButton.Background;
                }
                if (e.Property.Name == nameof(IsCheckingPassword))
                {
                    // Example: with IsMainButtonEnable false, setting this true and then false
                    // leaves the main button enabled, while IsMainButtonEnable still reads false.
                    if (popupLayout.IsCheckingPassword)
                    {
                        popupLayout.uiMainButton.IsEnabled = false;
                        popupLayout.uiSubButton.IsEnabled = false;
                    }
                    else
                    {
                        popupLayout.uiMainButton.IsEnabled = true;
                        popupLayout.uiSubButton.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs each time the control loads, reading the plain properties as they are at that
        /// moment.
        /// </summary>
        private void CommonPopupLayout_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded so that settings assigned in XAML are in place and the buttons
            // already have an ActualWidth.
            SetTitleSetting();
            // Title and description sizing come first. They touch only the header, not the buttons
            // measured next.
            SetDescriptionSetting();
            SetButtonSetting();
            // Focus is set last, after IsDefault has been applied to both buttons.
            SetFocusSetting();
        }

        private void SetTitleSetting()
        {
            // Passed as is to the text block's own line-count property.
            uiTitle.TextAreaLineNum = PopupTitleAreaLineNum;
            uiTitle.Margin = new Thickness(0, 0, 0, PopupTitleButtomMargin);
        }

        private void SetDescriptionSetting()
        {
            uiDescription.FontSize = PopupDiscripntionFontSize;
            uiDescription.Margin = new Thickness(0, 0, 0, PopupDescriptionButtomMargin);
            // Copied across without checks. Any limits on the counts are left to the text block.
            uiDescription.TextAreaLineNum = PopupDescriptionAreaLineNum;
            uiDescription.TextAreaMinLineNum = PopupDescriptionAreaMinLineNum;
            uiDescription.TextAreaMaxLineNum = PopupDescriptionAreaMaxLineNum;
        }

        private void SetButtonSetting()
        {
            // Once either button is over 159 wide, both end up the same width. Over 239, the
            // narrower takes the wider's width: sub 300 and main 200 give main 300. Between those
            // limits both become 239: sub 180 and main 120 give 239 each. At 159 or less both keep
            // their natural width. A collapsed button measures 0.
            if (uiSubButton.ActualWidth > 239 || uiMainButton.ActualWidth > 239)
            {
                if (uiSubButton.ActualWidth > uiMainButton.ActualWidth)
                {
                    // Setting Width fixes the size, so a later Loaded measures this fixed width
                    // and not the label's natural width.
                    uiMainButton.Width = uiSubButton.ActualWidth;
                }
                else
                {
                    // Equal widths over 239 land here. The sub button takes the main button's
                    // width, which leaves both unchanged.
                    uiSubButton.Width = uiMainButton.ActualWidth;
                }
            }
            else if(uiSubButton.ActualWidth > 159 || uiMainButton.ActualWidth > 159)
            {
                uiSubButton.Width = 239;
                uiMainButton.Width = 239;
            }
            // Applied on every Loaded from the plain properties. Changes made between loads take
            // effect only then.
            uiMainButton.IsDefault = IsMainButtonDefault;
            uiSubButton.IsDefault = IsSubButtonDefault;
        }

        /// <summary>
        /// A collapsed or disabled button cannot take focus. Keyboard focus then stays where it
        /// was, and nothing here tries the other button.
        /// </summary>
        private void SetFocusSetting()
        {
            if (IsDefaultFocusOnMain)
            {
                Keyboard.Focus(uiMainButton);
                return;
            }

            // Reached only when IsDefaultFocusOnMain is false. If both flags are false, no button
            // is focused here.
            if (IsDefaultFocusOnSub)
            {
                Keyboard.Focus(uiSubButton);
            }
        }
    }

}
