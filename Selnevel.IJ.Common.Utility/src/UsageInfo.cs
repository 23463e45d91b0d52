using Selnevel.IJ.Common.Utility.ICrossModel;
using System;
using System.Runtime.CompilerServices;

namespace Selnevel.IJ.Common.Utility
{
    /// <summary>
    /// 利用情報クラス
    /// </summary>
    public class UsageInfo : IUsageInfo
    {
        /// <summary>
        /// Set once UpdateByFuncOnlyFirstTime has run; Reset does not clear it.
        /// </summary>
        private bool isFixedValue;

        /// <summary>
        /// 利用情報クラスコンストラクタ
        /// </summary>
        /// <param name="tagName">各利用情報へのngptタグ</param>
        /// <param name="value">情報として持っておきたい値</param>
        /// <param name="updateFunc">各種情報の最新値を取得し、Valueの値を更新する処理</param>
        public UsageInfo(string tagName, object value, Func<object, object> updateFunc)
        {
            // Tag names are required because the collector looks entries up by tag.
            if (string.IsNullOrEmpty(tagName))
            {
                throw new ArgumentException("'tagName' を null または空にすることはできません", nameof(tagName));
            }

            TagName = tagName;
            Value = value;
            UpdateFunc = updateFunc;
        }

        /// <summary>
        /// 利用情報クラスコンストラクタ tagName:関数名
        /// </summary>
        /// <param name="caller">呼び出し元の関数名(指定不要)</param>
        public UsageInfo([CallerMemberName] string caller = null)
            : this(caller, (object)null)
        {
        }

        /// <summary>
        /// 利用情報クラスコンストラクタ
        /// </summary>
        /// <param name="tagName">各利用情報へのngptタグ</param>
        /// <param name="value">情報として持っておきたい値</param>
        public UsageInfo(string tagName, object value)
            : this(tagName, value, null)
        {
        }

        /// <summary>
        /// 利用情報クラスコンストラクタ
        /// </summary>
        /// <param name="value">情報として持っておきたい値</param>
        /// <param name="caller">呼び出し元の関数名 (ngptタグが決まっている場合は指定不要)</param>
        public UsageInfo(object value, [CallerMemberName] string caller = null)
            : this(caller, value, null)
        {
        }

        /// <summary>
        /// 利用情報クラスコンストラクタ
        /// </summary>
        /// <param name="value">情報として持っておきたい値</param>
        /// <param name="updateFunc">各種情報の最新値を取得し、Valueの値を更新する処理</param>
        /// <param name="caller">呼び出し元の関数名 (ngptタグが決まっている場合は指定不要)</param>
        public UsageInfo(object value, Func<object, object> updateFunc, [CallerMemberName] string caller = null)
            : this(caller, value, updateFunc)
        {
        }

        /// <summary>
        /// 利用情報クラスコンストラクタ
        /// </summary>
        /// <param name="updateFunc">各種情報の最新値を取得し、Valueの値を更新する処理</param>
        public UsageInfo(Func<object, object> updateFunc, [CallerMemberName] string caller = null)
            : this(caller, null, updateFunc)
        {
        }

        /// <summary>
        /// Gets a 利用タグ名
        /// </summary>
        public string TagName { get; }

        /// <summary>
        /// Gets a 利用情報値
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Gets a 利用情報値文字列
        /// </summary>
        public string ValueStr
        {
            get
            {
                return Value?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets a 利用情報値更新処理
        /// </summary>
        public Func<object, object> UpdateFunc { get; private set; }

        /// <summary>
        /// 利用情報更新
        /// </summary>
        /// <param name="updateValue">利用情報更新値</param>
        public void UpdateByValue(object updateValue)
        {
            Value = updateValue;
            UsageInfoCollector.Collect(this);
        }

        /// <summary>
        /// 利用情報更新
        /// </summary>
        /// <param name="arg">利用情報更新時の引数</param>
        public void UpdateByFunc(object arg)
        {
            // A null function or a null result leaves the old value, so this path can never clear
            // Value.
            Value = UpdateFunc?.Invoke(arg) ?? Value;
            // Storing this object replaces any earlier entry with the same tag in the collector.
            UsageInfoCollector.Collect(this);
        }

        /// <summary>
        /// 利用情報更新(初回のみ)
        /// </summary>
        /// <param name="arg">利用情報更新時の引数</param>
        public void UpdateByFuncOnlyFirstTime(object arg)
        {
            // The flag is set after the update, so if UpdateByFunc throws, the next call tries
            // again.
            if (!isFixedValue)
            {
                UpdateByFunc(arg);
                isFixedValue = true;
            }
        }

        /// <summary>
        /// 利用情報(値)リセット
        /// </summary>
        internal void Reset()
        {
            // The stored value is cleared, but the update function and the first-time flag are
            // left as they are.
            Value = null;
        }

        /// <summary>
        /// 文字列表現
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            return TagName + ":" + ValueStr;
        }
    }
}
