/*
 * Holds one screen visit in the activity history: the view model name, navigation direction, the
 * states, commands and process results recorded for it, a GUID-based ID, and the IDs linking to
 * the entries before and after it. NavigateTime is set at construction, and Navigated later turns
 * the time elapsed since then into the display duration. BaseViewModelName can be swapped with
 * ViewModelName for temporary renaming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selnevel.IJ.Common.ViewModel.Properties;

namespace Selnevel.IJ.Common.ViewModel.Activity
{
    /// <summary>
    ///     行動履歴に実行される処理を保持するためのクラスです。
    /// </summary>
    [Serializable]
    public sealed class ViewActivity
    {
        /// <summary>
        /// The ID is a fresh GUID string, so IDtoBack and IDtoNext links identify entries uniquely
        /// even when the same view model appears many times.
        /// </summary>
        internal ViewActivity(
            string viewModelName,
            bool isSkipOnBack,
            NavigateState navigateState,
            string iDtoBack)
        {
            ViewModelName = viewModelName;
            IsSkipOnBack = isSkipOnBack;
            NavigateState = navigateState;
            ViewStateList = new List<ViewState>();
            ExecutedCommandList = new List<ViewCommand>();
            ExecutedProcessList = new List<ViewProcess>();
            ID = Guid.NewGuid().ToString();
            IDtoBack = iDtoBack;
            NavigateTime = DateTime.Now;
        }

        /// <summary>
        /// The chained constructor first creates an empty state list, which is then replaced by the
        /// given one. A null source leaves ViewStateList null.
        /// </summary>
        internal ViewActivity(
            string viewModelName,
            bool isSkipOnBack,
            NavigateState navigateState,
            List<ViewState> sourceViewStateList,
            string iDtoBack)
            : this(viewModelName, isSkipOnBack, navigateState, iDtoBack)
        {
            ViewStateList = sourceViewStateList;
        }

        /// <summary>
        ///     画面表示時間を計算するために呼び出してください。
        /// </summary>
        internal void Navigated()
        {
            // For example, if NavigateTime is 10:00:00.000 and this runs at 10:00:02.750, the
            // result is 2750. DisplayTimeSeconds then gives 2, because integer division truncates.
            DisplayTimeMilliSeconds = (int)(DateTime.Now - NavigateTime).TotalMilliseconds;
        }

        /// <summary>
        ///     <see cref="ViewModelBase" />クラスの名前を取得します。
        /// </summary>
        public string ViewModelName { get; private set; }

        /// <summary>
        ///     NavigationStateの状態を取得します。
        /// </summary>
        /// <remarks>
        ///     画面戻る処理、
        ///     画面進む処理をしているかどうかを提供します。
        /// </remarks>
        public NavigateState NavigateState { get; }

        /// <summary>
        ///     実行されたコマンドを取得します。
        /// </summary>
        public List<ViewCommand> ExecutedCommandList { get; }

        /// <summary>
        ///     実行された処理を取得します。
        /// </summary>
        public List<ViewProcess> ExecutedProcessList { get; }

        /// <summary>
        ///     実行された状態を取得します。
        /// </summary>
        public List<ViewState> ViewStateList { get; }

        /// <summary>
        ///     画面戻るをしたときにスキップする場合はtrue、
        ///     しない場合はfalseを取得します。
        /// </summary>
        public bool IsSkipOnBack { get; }

        public string ID { get; }

        public string IDtoBack { get; }

        /// <summary>
        /// Set by ActivityRegistrant when the following entry is registered, and null while this is
        /// the newest entry.
        /// </summary>
        public string IDtoNext { get; set; }

        /// <summary>
        ///     NavigateTimeを取得します。
        /// </summary>
        public DateTime NavigateTime { get; }

        /// <summary>
        ///     DisplayTimeMilliSecondを取得します。
        /// </summary>
        public int DisplayTimeMilliSeconds { get; private set; }

        /// <summary>
        ///     DisplayTimeSecondを取得します。
        /// </summary>
        public int DisplayTimeSeconds => DisplayTimeMilliSeconds / 1000;

        public string BaseViewModelName { get; set; }

        /// <summary>
        ///     文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現。</returns>
        public override string ToString()
        {
            // When a list is empty, LastOrDefault gives null, which string.Format renders as empty
            // text, leaving a trailing comma.
            return string.Format(
                "{0},{1},{2},{3}",
                ViewModelName,
                NavigateState,
                ExecutedCommandList?.LastOrDefault(),
                ViewStateList?.LastOrDefault());
        }

        /// <summary>
        /// This does nothing when BaseViewModelName is null or empty. Otherwise it exchanges the
        /// two names, so two calls restore the original pair.
        /// </summary>
        internal void SwapBaseVmNameForVmName()
        {
            if (!string.IsNullOrEmpty(BaseViewModelName))
            {
                var tmp = ViewModelName;
                ViewModelName = BaseViewModelName;
                BaseViewModelName = tmp;
            }
        }
    }
}
