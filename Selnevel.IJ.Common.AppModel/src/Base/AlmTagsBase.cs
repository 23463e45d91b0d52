using System;
using Selnevel.IJ.Common.Utility;
using Selnevel.IJ.Common.Utility.ICrossModel;

namespace Selnevel.IJ.Common.AppModel.Base
{
    /// <summary>
    /// 共通の<see cref="IAlmUsageInfo"/>, <see cref="UsageInfo"/>, <see cref="MessageInfo"/>派生クラスの情報の集約を行うクラスです
    /// </summary>
    public abstract class AlmTagsBase
    {
        /// <summary> ALMに値として登録する"NONE"文字列 </summary>
        protected const string NoneStr = "NONE";

        /// <summary>ALMに登録する未知のエラーの場合の"Error!"文字列</summary>
        protected const string UnexpectedError = "Error!";

        /// <summary>
        /// <see cref="UsageInfoCollector"/>を用いて、収集済みのALM収集用情報から
        /// 特定の<see cref="IAlmUsageInfo.TagName"/>に合致する<see cref="UsageInfo.Value"/>を取得します
        /// </summary>
        /// <param name="almTagName">ALMに送信する<see cref="IAlmUsageInfo.TagName"/></param>
        /// <returns><see cref="UsageInfo.Value"/></returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="almTagName"/>がnull
        /// </exception>
        protected static object ExtractAlmUsageInfoValue(string almTagName)
        {
            // Only entries that implement IAlmUsageInfo count. The first match in collection order
            // wins, and a missing tag returns null.
            if (almTagName == null) throw new ArgumentNullException(nameof(almTagName));

            return UsageInfoCollector.CollectedValues.Find(a => a.TagName == almTagName && a is IAlmUsageInfo)?.Value;
        }

        /// <summary>
        /// <see cref="UsageInfoCollector"/>を用いて、収集済みのALM収集用情報から
        /// 特定の<see cref="IAlmUsageInfo.TagName"/>に合致する<see cref="UsageInfo.ValueStr"/>を取得します
        /// </summary>
        /// <returns>
        /// <paramref name="initialValueStr"/>, "Error!", <see cref="UsageInfo.ValueStr"/>のどちらか
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="almTagName"/>がnull
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="initialValueStr"/>がnull
        /// </exception>
        protected static string ExtractAlmUsageInfoValueStr(string almTagName, string initialValueStr)
        {
            if (almTagName == null) throw new ArgumentNullException(nameof(almTagName));
            if (initialValueStr == null) throw new ArgumentNullException(nameof(initialValueStr));

            // Both null and empty ValueStr fall back to initialValueStr. For example, a matching
            // entry with "" returns the supplied default.
            string result = UsageInfoCollector.CollectedValues.Find(a => a.TagName == almTagName && a is IAlmUsageInfo)?.ValueStr;
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // The method itself never returns "Error!". Only the default or a non-empty value
            // comes back.
            return initialValueStr;
        }

        /// <summary>
        /// <see cref="UsageInfoCollector"/>を用いて、収集済みのメッセージボックスログ出力用情報から
        /// 特定の<see cref="UsageInfo.TagName"/>に合致する<see cref="UsageInfo.Value"/>を取得します
        /// </summary>
        /// <returns>
        /// null, <see cref="UsageInfo.Value"/>のどちらか
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="propertyName"/>がnull
        /// </exception>
        protected static object ExtractUsageInfoValue(string propertyName)
        {
            // Unlike the ALM variants, this matches any collected entry type with the same tag
            // name.
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));

            return UsageInfoCollector.CollectedValues.Find(u => u.TagName == propertyName)?.Value;
        }

        /// <summary>
        /// <see cref="UsageInfoCollector"/>を用いて、収集済みのメッセージボックスログ出力用情報から
        /// 特定の<see cref="UsageInfo.TagName"/>に合致する<see cref="UsageInfo.ValueStr"/>を取得します
        /// </summary>
        /// <returns>
        /// <paramref name="initialValueStr"/>, <see cref="UsageInfo.ValueStr"/>のどちらか
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="propertyName"/>がnull
        /// </exception>
        protected static string ExtractUsageInfoValueStr(string propertyName, string initialValueStr)
        {
            // initialValueStr is not null-checked here, so null may be returned when nothing
            // matches.
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));

            string result = UsageInfoCollector.CollectedValues.Find(u => u.TagName == propertyName)?.ValueStr;
            if (string.IsNullOrEmpty(result)) return initialValueStr;

            return result;
        }
    }
}
