/*
 * A WPF TextBlock that binds its Text to the DataContext property named by BindStringPropertyName
 * once the control has loaded; callers can also set or clear that binding directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Selnevel.IJ.Common.View.Views
{
    /// <summary>ボタンの文言を表示し、DataContextのプロパティにバインドできるTextBlock </summary>
    public class DynamicTextBlock : TextBlock
    {
        /// <summary>文言として使用するプロパティ文字列を取得または設定します。</summary>
        public string BindStringPropertyName { get; set; } = string.Empty;

        /// <summary>新しいインスタンスを初期化します。</summary>
        public DynamicTextBlock()
        {
            // Binding waits for Loaded so that a name set in XAML after construction is used;
            // Loaded can fire again when the control re-enters the tree, and each time it rebinds.
            Loaded += DynamicTextBlock_Loaded;
        }

        /// <summary>テキストバインドするプロパティの設定を行います。</summary>
        /// <param name="propertyName">文言にバインドするプロパティ名を指定します。</param>
        /// <param name="subPropertyName">互換性のため引数のみ残します。現在未使用です</param>
        public void SetTextBinding(string propertyName, string subPropertyName)
        {
            // An empty or null name leaves any existing binding in place rather than clearing it.
            if (!string.IsNullOrEmpty(propertyName))
            {
                // The string overload builds a Binding whose path is the name, resolved against
                // the DataContext.
                SetBinding(TextProperty, propertyName);
            }
        }

        /// <summary>テキストバインドするプロパティのバインド情報をクリアします。</summary>
        public void ClearTextBinding()
        {
            BindingOperations.ClearBinding(this, TextProperty);
        }

        /// <summary>ロード時に指定されたプロパティをバインドします。</summary>
        private void DynamicTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // SetTextBinding ignores its second argument, so null is enough here.
            SetTextBinding(BindStringPropertyName, null);
        }
    }
}
