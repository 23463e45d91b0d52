/*
 * Keeps a process-wide list of usage entries keyed by tag name, filled by Collect and read back by
 * the Extract methods. UsageInfo's update methods and CrossModelHandler.CollectAlmTagValue feed
 * Collect. CrossModelHandler.ResetAlmOnSetupStart calls ResetOnSetupStart, which clears the values
 * of tags named in ResetOnSetupStartList.
 */
using Selnevel.IJ.Common.Utility.ICrossModel;
using System.Collections.Generic;
using System.Linq;

namespace Selnevel.IJ.Common.Utility
{
    /// <summary>
    /// 利用情報コレクタ
    /// </summary>
    public static class UsageInfoCollector
    {
        /// <summary>
        /// Gets or internal sets a 収集済みの利用情報リスト
        /// </summary>
        public static List<UsageInfo> CollectedValues { get; } = new List<UsageInfo>();

        /// <summary>
        /// Gets or internal sets a ・Setup起動開始時にリセットしたいのプロパティ名リスト(プロパティ名はtagNameを指定する)
        /// </summary>
        public static IReadOnlyList<string> ResetOnSetupStartList { get; internal set; }

        /// <summary>
        /// 利用情報収集
        /// </summary>
        /// <param name="usageInfo">収集する利用情報</param>
        public static void Collect(UsageInfo usageInfo)
        {
            if (usageInfo == null)
            {
                throw new System.ArgumentNullException(nameof(usageInfo));
            }

            // Entries are matched by exact, case-sensitive tag name.
            var found = CollectedValues.FirstOrDefault(a => a.TagName == usageInfo.TagName);
            if (found == null)
            {
                CollectedValues.Add(usageInfo);
                return;
            }

            var index = CollectedValues.FindIndex(info => info.TagName == usageInfo.TagName);
            // A repeated tag replaces the stored object at its old position. For example,
            // collecting A:1, B:2, then A:3 leaves [A:3, B:2].
            CollectedValues[index] = usageInfo;
        }

        /// <summary>
        /// 任意のPropertyから利用情報値抽出
        /// </summary>
        /// <param name="propertyName">Property名</param>
        /// <returns>Propertyと合致するUsageInfo.Value</returns>
        public static object ExtractUsageInfoValue(string propertyName)
        {
            if (propertyName == null)
            {
                throw new System.ArgumentNullException(nameof(propertyName));
            }

            // Find returns the first match, or null for a tag that was never collected, which
            // makes the result null.
            var usageInfo = CollectedValues.Find(u => u.TagName == propertyName);
            return usageInfo?.Value;
        }

        /// <summary>
        /// 任意のPropertyから利用情報値(文字列)抽出
        /// </summary>
        /// <param name="propertyName">Property名</param>
        /// <param name="initialValueStr">抽出する情報が空である場合に初期値を設定する</param>
        /// <returns>Propertyと合致するUsageInfo.ValueStr</returns>
        public static string ExtractUsageInfoValueStr(string propertyName, string initialValueStr)
        {
            if (propertyName == null)
            {
                throw new System.ArgumentNullException(nameof(propertyName));
            }

            var usageInfoStr = CollectedValues.Find(u => u.TagName == propertyName)?.ValueStr;
            // A missing tag, a null Value, and a Value whose string form is empty all return
            // initialValueStr.
            if (string.IsNullOrEmpty(usageInfoStr))
            {
                return initialValueStr;
            }

            return usageInfoStr;
        }

        /// <summary>
        /// Setup起動時に済みの利用情報リセット
        /// </summary>
        internal static void ResetOnSetupStart()
        {
            // Without a reset list, set through CrossModelHandler.InitializeAlmResetList, nothing
            // is reset.
            if (ResetOnSetupStartList == null)
            {
                return;
            }

            foreach (var item in CollectedValues)
            {
                if (ResetOnSetupStartList.Contains(item.TagName))
                {
                    // Reset nulls the value but keeps the entry, so ExtractUsageInfoValueStr then
                    // returns the caller's initial value for that tag.
                    item.Reset();
                }
            }
        }
    }
}
