using System;
using System.Collections.Generic;
using System.Linq;
using Selnevel.IJ.Common.Utility;
using ICrossModel = Selnevel.IJ.Common.Utility.ICrossModel;

namespace Selnevel.IJ.Common.AppModel.Base
{
    /// <summary>
    /// シナリオ実施報告書（ALM）収集用情報の基底クラスです
    /// </summary>
    public abstract class AlmUsageInfoBase : UsageInfo, ICrossModel.IAlmUsageInfo
    {
        //ALMタグ名の集合
        private readonly IReadOnlyList<string> allAlmTagNameList;

        /// <summary>
        /// インスタンスの初期化を行います
        /// </summary>
        /// <param name="almTagName">データ送信時に使用するALMタグ名</param>
        /// <param name="updateFunc">Value更新用Func</param>
        /// <param name="allAlmTagNameList">ALMタグ名の集合</param>
        /// <exception cref="ArgumentException">
        /// <paramref name="almTagName"/>
        /// が<paramref name="allAlmTagNameList"/>に含まれていない
        /// </exception>
        public AlmUsageInfoBase(string almTagName, Func<object, object> updateFunc,IReadOnlyList<string> allAlmTagNameList) 
            : base(almTagName, null, updateFunc)
        {
            // The list must be assigned before IsAlmTagName runs, since that check reads it.
            this.allAlmTagNameList = allAlmTagNameList;

            // A null list throws ArgumentNullException from Contains, not the ArgumentException
            // below.
            if (!this.IsAlmTagName())
            {
                throw new ArgumentException("'almTagName' は ALMタグ名として定義されていません", nameof(almTagName));
            }
        }

        /// <summary>
        /// <see cref="ICrossModel.IUsageInfo.TagName"/>がALMタグ名であるか示す値を返すメソッドです
        /// </summary>
        /// <returns>
        /// true: <see cref="ICrossModel.IUsageInfo.TagName"/>がALMタグ名である
        /// false: <see cref="ICrossModel.IUsageInfo.TagName"/>がALMタグ名でない
        /// </returns>
        public bool IsAlmTagName()
        {
            return this.allAlmTagNameList.Contains(base.TagName);
        }
    }
}
