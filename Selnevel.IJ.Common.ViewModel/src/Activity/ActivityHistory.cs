/*
 * Keeps one process-wide, ordered record of screen activities in a static observable collection
 * that every instance and static member shares. Entries are appended only through the internal
 * Add, under a lock, and every query reads that same collection, either directly or through a
 * ReadOnlyCollection wrapper that exposes the stored ViewActivity objects themselves. The Last…
 * properties chain from the newest entry down to its newest process, command or state, and yield
 * null when the history or the chosen list is empty. Subscribing to CollectionChanged on any
 * instance attaches the handler to the shared collection, so it hears additions made from
 * anywhere.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Selnevel.IJ.Common.ViewModel.Activity
{
    /// <summary>
    ///     ViewModelに対する操作、UI対する操作などの、
    ///     ViewModelの振る舞いを
    ///     保持するための履歴集合です。
    /// </summary>
    public class ActivityHistory : INotifyCollectionChanged
    {
        /// <summary>
        /// Static, so every view model's registrant writes to and reads from this one list. Its
        /// order is insertion order, which ActivityRegistrant relies on when it treats the last
        /// entry as the screen now shown.
        /// </summary>
        private static readonly ObservableCollection<ViewActivity> History
            = new ObservableCollection<ViewActivity>();

        private static readonly object SyncObject = new object();

        /// <summary>
        /// Handlers added through any instance are attached to the static collection, so they
        /// remain attached for the life of the process unless removed through this event.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => History.CollectionChanged += value;
            remove => History.CollectionChanged -= value;
        }

        /// <summary>
        ///     孫オブジェクトまでを含めたクローンを返します。
        /// </summary>
        public static ViewActivity LastAsClone => ListAllAsReadOnly().LastOrDefault();

        /// <summary>
        ///     孫オブジェクトまでを含めたクローンを返します。
        /// </summary>
        public static System.Collections.Generic.IEnumerable<ViewProcess> LastProcessListAsClone
            => LastAsClone?.ExecutedProcessList;

        /// <summary>
        ///     孫オブジェクトまでを含めたクローンを返します。
        /// </summary>
        public static System.Collections.Generic.IEnumerable<ViewCommand> LastCommandListAsClone
            => LastAsClone?.ExecutedCommandList;

        /// <summary>
        ///     孫オブジェクトまでを含めたクローンを返します。
        /// </summary>
        public static System.Collections.Generic.IEnumerable<ViewState> LastStateListAsClone
            => LastAsClone?.ViewStateList;

        /// <summary>
        ///     孫オブジェクトまでを含めたクローンを返します。
        /// </summary>
        public static ViewProcess LastProcessAsClone => LastProcessListAsClone?.LastOrDefault();

        /// <summary>
        ///     孫オブジェクトまでを含めたクローンを返します。
        /// </summary>
        public static ViewCommand LastCommandAsClone => LastCommandListAsClone?.LastOrDefault();

        /// <summary>
        ///     孫オブジェクトまでを含めたクローンを返します。
        /// </summary>
        public static ViewState LastStateAsClone => LastStateListAsClone?.LastOrDefault();

        /// <summary>
        ///     これまでに追加された全てのアクティビティの一覧を返します。
        /// </summary>
        public static ReadOnlyCollection<ViewActivity> ListAllAsReadOnly()
        {
            // The wrapper is built over History on each call, so it reflects later additions, and
            // its items are the stored objects, so changes made through them show up in the
            // history.
            return new ReadOnlyCollection<ViewActivity>(History);
        }

        /// <summary>
        ///     画面遷移のために遷移元画面もしくは遷移先画面に登録された
        ///     未処理のアクティビティから最後のアクティビティを返します。
        /// </summary>
        public static ViewActivity LastOrDefault()
        {
            return History?.LastOrDefault();
        }


        public static ViewActivity Find(Predicate<ViewActivity> match)
        {
            // ToList takes a snapshot before searching. Find returns the earliest match and
            // FindLast the latest, and each returns null when nothing matches.
            return ListAllAsReadOnly().ToList().Find(match);
        }

        public static ViewActivity FindLast(Predicate<ViewActivity> match)
        {
            return ListAllAsReadOnly().ToList().FindLast(match);
        }

        public static bool Exists(Predicate<ViewActivity> match)
        {
            return ListAllAsReadOnly().ToList().Exists(match);
        }

        /// <summary>
        ///     行動履歴のViewModel名をViewModel基底クラス名を一時的に入れ替えることにより、
        ///     プロセスシミュレーターに渡すモデルではViewModelの基底クラス名をViewModelの名前として
        ///     扱うようにするための処理です。
        /// </summary>
        /// <param name="action">
        ///     プロセスシミュレーターに渡すモデルのアクション
        /// </param>
        public static void ConvertAllActivityVmNameToBaseVmNameTemp(Action action)
        {
            // The names are swapped before the action and swapped back after it, even when it
            // throws, so they end up as they were. Entries with no BaseViewModelName keep their
            // name throughout.
            foreach (var viewActivity in History)
            {
                // Each swap exchanges the two names, so doing it twice restores them. For example,
                // an entry named A with base name B reads B while the action runs and A again
                // afterwards.
                viewActivity.SwapBaseVmNameForVmName();
            }

            try
            {
                action?.Invoke();
            }
            finally
            {
                foreach (var viewActivity in History)
                {
                    viewActivity.SwapBaseVmNameForVmName();
                }
            }
        }

        /// <summary>
        ///     登録された行動履歴集合に指定したアクティビティを追加します。
        /// </summary>
        /// <param name="viewActivity">
        ///     指定する<see cref="ViewActivity" />オブジェクトを指定します。
        /// </param>
        internal static void Add(ViewActivity viewActivity)
        {
            // Concurrent Add calls are serialized on SyncObject.
            lock (SyncObject)
            {
                History?.Add(viewActivity);
            }
        }
    }
}
