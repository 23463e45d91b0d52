/*
 * Provides a base user control that, when a bound flag turns false, walks its logical tree to
 * remove focusability from input elements and data grid rows and to clear the default flag on
 * buttons, and when the flag turns true, puts those settings back. The constructor binds the flag
 * to a data context property, and the property's change callback runs the tree walk with the
 * control itself as the root. The disabling walk records what it changes in three instance fields,
 * and the enabling pass replays those records and then empties them, so anything is restored only
 * after a disable has run.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Selnevel.IJ.Common.View.Views
{
    /// <summary>
    /// 共通コントロールの基底クラス
    /// </summary>
    public class CommonControlBase : DirectionFocusUserControl
    {
        /// <summary>
        /// フォーカス制御と既定ボタンの制御を行うかのフラグに対するプロパティ
        /// </summary>
        public static readonly DependencyProperty IsEnableFocusAndDefaultProperty =
            RegisterDependency<bool>(nameof(IsEnableFocusAndDefault));

        /// <summary>
        /// フォーカスが変更されたコントロール一覧
        /// </summary>
        private readonly List<IInputElement> focusableChangedControls = new List<IInputElement>();

        /// <summary>
        /// フォーカスが変更されたデータグリッド一覧
        /// </summary>
        private readonly List<DataGrid> focusableChangedDataGrids = new List<DataGrid>();

        /// <summary>
        /// 元々IsDefaultがTrueに設定されていたボタン
        /// </summary>
        private Button restoreDefaultButton;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommonControlBase()
        {
            // フォーカス制御と既定ボタンの制御を行うかのフラグをバインディングする
            SetBinding(IsEnableFocusAndDefaultProperty, "IsEnableFocusAndDefaultInWindowContents");
        }

        /// <summary>
        /// フォーカス制御と既定ボタンの制御を行うかのフラグ
        /// </summary>
        public bool IsEnableFocusAndDefault
        {
            // Reads the effective value, which normally comes from the binding set in the
            // constructor.
            get => (bool)GetValue(IsEnableFocusAndDefaultProperty);
            // Assigning here sets a local value, which replaces the one-way binding made in the
            // constructor, so later data context changes stop reaching this property.
            set => SetValue(IsEnableFocusAndDefaultProperty, value);
        }

        /// <summary>
        /// 依存関係プロパティの登録
        /// </summary>
        /// <typeparam name="T">依存関係プロパティの設定する値の型</typeparam>
        /// <param name="propertyName"></param>
        /// <returns>DependencyProperty</returns>
        private static DependencyProperty RegisterDependency<T>(string propertyName)
        {
            // フォーカス制御と既定ボタンの制御を行うかのフラグが
            // 変更された場合の処理イベントを設定する
            if (propertyName == nameof(IsEnableFocusAndDefault))
            {
                // The default is false, so the callback fires only on real changes: a first bound
                // value of true runs the restore branch with nothing saved, and a later change to
                // false runs the disabling walk.
                return DependencyProperty.Register(propertyName,
                    typeof(T),
                    typeof(CommonControlBase),
                    new FrameworkPropertyMetadata(false,
                        OnDependencyPropertyChanged));
            }

            // PropertyChangedCallback処理を行わないプロパティ
            return DependencyProperty
                .Register(propertyName, typeof(T), typeof(CommonControlBase),
                    new FrameworkPropertyMetadata(default(T)));
        }

        /// <summary>
        /// 個別プロパティが変更された場合の処理
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnDependencyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared, so the instance is recovered from the sender
            // before its saved state can be used.
            if (obj is CommonControlBase v)
            {
                // Guards the dispatch so that only this flag starts the focus and default-button
                // handling.
                if (e.Property.Name == nameof(IsEnableFocusAndDefault))
                {
                    // フォーカスと既定ボタンの制御を行う
                    v.ChangeControlFocusAndDefault(v, v.IsEnableFocusAndDefault);
                }
            }
        }

        /// <summary>
        /// 変更したフォーカスとIsDefaultの情報のクリアを行う
        /// </summary>
        private void ClearSavedControlInfo()
        {
            // 変更した情報の破棄
            restoreDefaultButton = null;

            // フォーカスが有効なものとして保持していたものの情報をクリア
            focusableChangedControls.Clear();

            // データグリッドの入力禁止行動を行うために
            // 保存しておいたものの情報をクリア
            focusableChangedDataGrids.Clear();
        }

        /// <summary>
        /// 無効化が指定された場合は、既定ボタン(IsDefault)を無効にする(DependencyObject配下のものに対して再帰)
        /// 有効化が指定された場合は、無効化した既定ボタン(IsDefault)を有効にする(focusableChangedControlsに格納されているものに対して)
        /// 無効化が指定された場合は、DependencyObject配下にあるFocusable
        /// (DependencyObject配下のデータグリッドセルを選択可能にしているもの対して再帰)を無効に
        /// 有効化が指定された場合は、無効化したFocusable(focusableChangedControlsに格納されているものに対して)を有効にする
        /// - コントロールの中にコントロールがある場合は、LogicalTreeHelperではイベントが取れないので再起処理を行う
        /// - データグリッドのセルを選択可能にしている場合は、IsEnabledを制御しても有効にならない
        /// </summary>
        /// <param name="dp">操作可能状態を変更するDependencyObject</param>
        /// <param name="isToEnable">無効化するときはfalse、復元時はtrue</param>
        private void ChangeControlFocusAndDefault(DependencyObject dp, bool isToEnable)
        {
            // False walks the live tree and records changes; true ignores the tree and replays
            // only the saved records.
            if (isToEnable == false)
            {
                // Logical children can include non-visual content such as strings, so each child
                // is tested by type before it is touched.
                foreach (var ch in LogicalTreeHelper.GetChildren(dp))
                {
                    // One child can match several of the checks below, for example a button that
                    // is both an input element and a default button.
                    if (ch is IInputElement inputElement)
                    {
                        // Focusable をTrueにしていたものを対象に処理を行うように設定
                        if (inputElement.Focusable)
                        {
                            //---------------------------------------
                            // 無効後の復元のための情報を保持
                            // Only controls that were focusable are recorded, so restore never
                            // makes a control focusable that started out non-focusable.
                            focusableChangedControls.Add(inputElement);

                            // 無効化する場合の処理
                            inputElement.Focusable = isToEnable;
                        }
                    }

                    // 選択可能なセルを持つデータグリッドに対しては選択不可にする
                    if (ch is DataGrid dg)
                    {
                        //---------------------------------------
                        // 無効後の復元のための情報を保持
                        // Every DataGrid is recorded even if none of its rows were changed;
                        // restore re-reads the rows rather than relying on a saved list.
                        focusableChangedDataGrids.Add(dg);

                        // 無効化する場合の処理
                        for (var i = 0; i < dg.Items.Count; i++)
                        {
                            // The generator returns no container for rows that have not been
                            // generated, so those rows are skipped and left unchanged.
                            if (dg.ItemContainerGenerator?.ContainerFromIndex(i) is DataGridRow dgr)
                            {
                                // Here isToEnable is false, so each generated row becomes
                                // non-focusable.
                                dgr.Focusable = isToEnable;
                            }
                        }
                    }

                    // IsDefaultをTrue(既定ボタン)にしているButtonに対して処理を行う
                    if (ch is Button button)
                    {
                        // Each default button found overwrites the saved field, so it holds the
                        // last one visited in the walk.
                        if (button.IsDefault)
                        {
                            //---------------------------------------
                            // 無効後の復元のための情報を保持
                            // The saved records belong to this instance, so each control
                            // restores only what its own disabling changed.
                            restoreDefaultButton = button;

                            // 無効化する場合の処理
                            button.IsDefault = isToEnable;
                        }
                    }

                    // DependencyObjectを持っているコントロールは再帰処理を行う
                    if (ch is DependencyObject cdp)
                    {
                        // Recursion adds to the same instance lists, so nested controls are
                        // restored together with their parents.
                        ChangeControlFocusAndDefault(cdp, isToEnable);
                    }
                }
            }
            else
            {
                // 変更前にIsDefaultにTrueを設定していたコントロールを
                // 有効化する場合はここで行う
                if (restoreDefaultButton != null)
                {
                    // Set to true directly, matching the value the button had when it was saved.
                    restoreDefaultButton.IsDefault = true;
                }

                // フォーカス可能だったコントロールを有効化する場合はここで行う
                foreach (var inputElement in focusableChangedControls)
                {
                    // Only elements recorded by the disabling walk reach this loop.
                    inputElement.Focusable = true;
                }

                // データグリッドの選択可能アクションを復元
                foreach (var dg in focusableChangedDataGrids)
                {
                    // Rows are read again at restore time, so rows generated after disabling are
                    // also made focusable.
                    for (var i = 0; i < dg.Items.Count; i++)
                    {
                        if (dg.ItemContainerGenerator?.ContainerFromIndex(i) is DataGridRow dgr)
                        {
                            // Here isToEnable is true, so every generated row ends up focusable,
                            // whatever its state before disabling.
                            dgr.Focusable = isToEnable;
                        }
                    }
                }

                // Emptying the records keeps the next disable from adding to old entries and keeps
                // a second restore from reapplying them.
                ClearSavedControlInfo();
            }
        }
    }
}
