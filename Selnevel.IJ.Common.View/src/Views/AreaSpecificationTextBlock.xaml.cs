/*
 * Shows text built from one or two bound values and a format string, and can size its height in
 * whole lines. On Loaded, the configured property names are bound from the DataContext to two
 * dependency properties. A change to either property rebuilds Text from BindTargetText, whose %s,
 * %1 and %2 markers were turned into string.Format items when it was set. If no Height, MinHeight
 * or MaxHeight was given, SetTextFormat derives a per-line height from the current layout and
 * turns the line-count settings into height limits or a fixed height.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Selnevel.IJ.Common.Utility;

namespace Selnevel.IJ.Common.View.Views
{
    /// <summary>表示する高さを行数で指定できるTextBox </summary>
    public partial class AreaSpecificationTextBlock
    {
        #region "静的フィールド"
        /// <summary>メソッド文字列の置き換え対象を保持する依存関係プロパティを定義します。</summary>
        public static readonly DependencyProperty InnerBindReplaceTextProperty = RegisterDependency<string>(nameof(InnerBindReplaceText));

        /// <summary>サブメソッド文字列の置き換え対象を保持する依存関係プロパティを定義します。</summary>
        public static readonly DependencyProperty InnerSubBindReplaceTextProperty = RegisterDependency<string>(nameof(InnerSubBindReplaceText));
        #endregion

        /// <summary>置き換え対象が格納されているmethodとして使用するプロパティ文字列を取得または設定します。</summary>
        public string BindStringPropertyName { get; set; } = string.Empty;

        /// <summary>置き換え対象が格納されているsubMethodとして使用するプロパティ文字列を取得または設定します。</summary>
        public string SubBindStringPropertyName { get; set; } = string.Empty;

        /// <summary>テキスト表示する行数を指定します。</summary>
        public int TextAreaLineNum { get; set; } = 1;

        /// <summary>新しいインスタンスを初期化します。</summary>
        public AreaSpecificationTextBlock()
        {
            InitializeComponent();
            IsHitTestVisible = true;
            Cursor = Cursors.Arrow;
            BorderThickness = new Thickness(0, 0, 0, 0);
            TextWrapping = TextWrapping.Wrap;
            // Without keyboard focus or a context menu the control only displays text, while hit
            // testing stays on so mouse input such as scrolling still reaches it.
            Focusable = false;
            Background = new SolidColorBrush(Colors.Transparent);
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            ContextMenu = null;
            // Binding and sizing run on every Loaded, not only the first.
            Loaded += AreaSpecificationTextBlock_Loaded;
        }

        /// <summary>置き換えたメソッド文字列の格納先を取得または設定します。</summary>
        public string InnerBindReplaceText
        {
            get => (string)GetValue(InnerBindReplaceTextProperty);
            // The private setter leaves the bindings made by SetTextBinding as the only outside
            // source of values.
            private set => SetValue(InnerBindReplaceTextProperty, value);
        }

        /// <summary>置き換えたサブメソッド文字列の格納先を取得または設定します。</summary>
        public string InnerSubBindReplaceText
        {
            get => (string)GetValue(InnerSubBindReplaceTextProperty);
            private set => SetValue(InnerSubBindReplaceTextProperty, value);
        }

        private string bindTargetText = string.Empty;
        /// <summary>各文字列の置き換え対象を含んだ文字列フォーマットを取得または設定します。</summary>
        /// <remarks>
        /// %1もしくは%sがメソッド文字列置き換え対象。%2がサブメソッド文字列置き換え対象。
        /// %it%などXamlでは%記号はエラーとなるためフォーマット値では%記号の代わりに%sを用いることが出来る。%sは%と同等の位置として処理される。
        /// </remarks>
        public string BindTargetText
        {
            get
            {
                return bindTargetText;
            }
            set
            {
               // Replacements run in order: "%s" and "%1" become {0} and "%2" becomes {1}, so "%1
               // of %2" is stored as "{0} of {1}". The getter returns this converted form. A null
               // value is stored as null, which makes the change handler show the main value
               // alone.
               bindTargetText = value?.Replace("%s", "{0}").Replace("%1", "{0}").Replace("%2", "{1}");
            }
        }

        /// <summary>テキスト表示する最小の行数を指定します。</summary>
        public int TextAreaMinLineNum { get; set; }

        /// <summary>テキスト表示する最大の行数を指定します。</summary>
        public int TextAreaMaxLineNum { get; set; }

        /// <summary>テキストバインドするプロパティの設定を行います。</summary>
        /// <param name="mainStringProperty">メソッドプロパティ名を指定します。</param>
        /// <param name="subStringProperty">サブメソッドプロパティ名を指定します。</param>
        public void SetTextBinding(string mainStringProperty, string subStringProperty)
        {
            if (!string.IsNullOrEmpty(mainStringProperty))
            {
                // The string overload binds to that path on the DataContext. The sub value is
                // bound only when a main name is given; with an empty main name neither binding is
                // made and Text is left unchanged.
                SetBinding(InnerBindReplaceTextProperty, mainStringProperty);
                if (!string.IsNullOrEmpty(subStringProperty))
                {
                    SetBinding(InnerSubBindReplaceTextProperty, subStringProperty);
                }
            }
        }

        /// <summary>テキストバインドするプロパティのバインド情報をクリアします。</summary>
        public void ClearTextBinding()
        {
            // Clearing returns each property to its empty-string default; if the bound value was
            // non-empty, that triggers the change handler and Text is rebuilt from empty values.
            BindingOperations.ClearBinding(this, InnerBindReplaceTextProperty);
            BindingOperations.ClearBinding(this, InnerSubBindReplaceTextProperty);
        }

        /// <summary>
        /// 依存関係プロパティを定義を登録します。
        /// </summary>
        /// <typeparam name="T">依存関係プロパティの型制約を指定します。</typeparam>
        /// <param name="propertyName">依存関係プロパティの文字列名を指定します。</param>
        private static DependencyProperty RegisterDependency<T>(string propertyName)
        {
            // Both named properties get the same metadata, an empty-string default plus the
            // text-rebuilding callback; any other name gets default(T) and no callback.
            switch (propertyName)
            {
                case nameof(InnerBindReplaceText):
                    return DependencyProperty.Register(propertyName, typeof(T), typeof(AreaSpecificationTextBlock), new FrameworkPropertyMetadata(string.Empty, OnDependencyPropertyChanged));
                case nameof(InnerSubBindReplaceText):
                    return DependencyProperty.Register(propertyName, typeof(T), typeof(AreaSpecificationTextBlock), new FrameworkPropertyMetadata(string.Empty, OnDependencyPropertyChanged));
                default:
                    return DependencyProperty.Register(propertyName, typeof(T), typeof(AreaSpecificationTextBlock), new FrameworkPropertyMetadata(default(T)));
            }
        }

        /// <summary>依存プロパティの値が変更された時に発生するイベントです。</summary>
        /// <param name="obj">依存プロパティに変更を加えたオブジェクトを取得します。</param>
        /// <param name="args">依存プロパティの値が変更された時に発生するイべントの引数情報を取得します。</param>
        private static void OnDependencyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is AreaSpecificationTextBlock senderObject)
            {
                // The callback is shared, so the property name decides whether Text is rebuilt.
                if ((args.Property.Name == nameof(InnerBindReplaceText)) || (args.Property.Name == nameof(InnerSubBindReplaceText)))
                {
                    // With no format, only the main value is shown and the sub value is ignored.
                    if (string.IsNullOrEmpty(senderObject.BindTargetText))
                    {
                        senderObject.Text = GeneralPurposeOperator.AddStringLRM(senderObject.InnerBindReplaceText);
                    }
                    else
                    {
                        // Both values pass through AddStringLRM before formatting. A format using
                        // only {0} drops the sub value, and an index above {1} makes string.Format
                        // throw.
                        senderObject.Text = string.Format(CultureInfo.CurrentCulture, senderObject.BindTargetText, GeneralPurposeOperator.AddStringLRM(senderObject.InnerBindReplaceText), GeneralPurposeOperator.AddStringLRM(senderObject.InnerSubBindReplaceText));
                    }
                }
            }
        }

        /// <summary>テキスト表示エリアの設定を行います。</summary>
        private void AreaSpecificationTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // SetBinding replaces any earlier binding on the same property, so repeated loads do
            // not stack bindings.
            SetTextBinding(BindStringPropertyName, SubBindStringPropertyName);
            // Line-based sizing runs only while the height is unconstrained: NaN Height, zero
            // MinHeight and infinite MaxHeight. Once SetTextFormat sets one of these, later loads
            // skip sizing.
            if (double.IsNaN(Height) && (MinHeight == 0) && (MaxHeight == double.PositiveInfinity))
            {
                SetTextFormat();
            }
        }

        /// <summary>テキスト表示エリアの表示設定を行います。</summary>
        private void SetTextFormat()
        {
            // LineCount and ViewportHeight come from the layout computed before Loaded, so the
            // result follows the text as currently wrapped. A 40-unit viewport holding 2 lines
            // gives 20 per line.
            var lineCount = LineCount;
            var lineHeight = ViewportHeight / lineCount;
            // 表示領域以外の高さ（枠など）を補正値として加える
            var heightAdjustment = 0d;
            if (ActualHeight != ViewportHeight)
            {
                // The difference is the space outside the viewport: ActualHeight 46 against a 40
                // viewport adds 6 to each height below.
                heightAdjustment = ActualHeight - ViewportHeight;
            }
            // 最小行指定時はMinHeightを指定
            if (TextAreaMinLineNum != 0)
            {
                // With 20 per line and 6 extra, TextAreaMinLineNum 3 gives MinHeight 66; min and
                // max are set independently.
                MinHeight = (lineHeight * TextAreaMinLineNum) + heightAdjustment;
            }
            // 最大行指定時はMaxHeightを指定
            if (TextAreaMaxLineNum != 0)
            {
                MaxHeight = (lineHeight * TextAreaMaxLineNum) + heightAdjustment;
            }

            // A fixed Height is set only when neither limit is given; with either one set, the
            // height stays free within the limits.
            if (TextAreaMinLineNum.Equals(0) && TextAreaMaxLineNum.Equals(0))
            {
                // 最小・最大行の指定が無い場合は行数から高さを設定
                if (!TextAreaLineNum.Equals(0))
                {
                    // With the default TextAreaLineNum of 1 and the example numbers, Height
                    // becomes 26.
                    Height = (lineHeight * TextAreaLineNum) + heightAdjustment;
                }
                else
                {
                    // 行数の指定もない場合は高さを0とする
                    Height = 0;
                }
            }
        }
    }
}
