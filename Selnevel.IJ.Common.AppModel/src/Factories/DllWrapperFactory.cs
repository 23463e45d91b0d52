/*
 * Creates DLL wrapper objects by reflection, either with no arguments or with an argument array
 * found for the type in a process-wide static map. ServiceFactory calls CreateDllWrapperList for
 * each service it builds, and nothing is cached here, so each service receives newly created
 * wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selnevel.IJ.Common.Core.ModelBase;

namespace Selnevel.IJ.Common.AppModel.Factories
{
    /// <summary>
    /// <see cref="DllWrapperBase"/>をインスタンス化するクラスです
    /// </summary>
    internal class DllWrapperFactory
    {
        /// <summary>
        /// DLLラッパークラスのインスタンス生成に使う、引数リストを格納するディクショナリを
        /// 取得・設定します
        /// </summary>
        /// <remarks>
        /// 引数が1つもない場合はnullを引数リストに格納してください
        /// </remarks>
        public static IReadOnlyDictionary<Type, IEnumerable<object>> DllWrapperArgsDictionary { get; set; }

        /// <summary>
        /// <see cref="DllWrapperBase"/>の各インスタンス生成メソッドです
        /// </summary>
        /// <param name="dllWrapperType">生成する<see cref="DllWrapperBase"/>の型</param>
        /// <returns>生成した<see cref="DllWrapperBase"/>インスタンス</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="dllWrapperType"/>がnull
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="dllWrapperType"/>が<see cref="DllWrapperBase"/>の派生クラスと異なる
        /// </exception>
        internal static object CreateInstance(Type dllWrapperType)
        {
            IEnumerable<object> dllWrapperArgs = null;

            // Null and non-wrapper types are rejected before the map is consulted.
            if (dllWrapperType == null)
            {
                throw new ArgumentNullException(nameof(dllWrapperType));
            }

            if (!typeof(DllWrapperBase).IsAssignableFrom(dllWrapperType))
            {
                throw new ArgumentOutOfRangeException(nameof(dllWrapperType));
            }

            //コントロール構造内でインスタンスを生成し、ArgumentExceptionが送出された場合は、
            //コントロール構造内のインスタンスを生成する引数リストを取得できていない。
            //引数リストを登録していないバグのため、例外送出によって検出する
            if (DllWrapperArgsDictionary?.TryGetValue(dllWrapperType, out dllWrapperArgs) ?? false)
            {
                // The stored arguments reach the constructor as a single object[] parameter:
                // stored arguments {"a", 1} arrive as one array of length 2, and a stored null
                // arrives as a null array.
                return Activator.CreateInstance(dllWrapperType, new[] { dllWrapperArgs?.ToArray() });
            }
            // Used when the map is unset or has no entry for the type, so such wrappers need a
            // public parameterless constructor.
            return Activator.CreateInstance(dllWrapperType);
        }

        /// <summary>
        /// <see cref="DllWrapperBase"/>派生クラス型リスト内の各型に
        /// 対応する<see cref="DllWrapperBase"/>インスタンスのリストを生成するメソッドです
        /// </summary>
        /// <param name="wrapperTypeList"><see cref="DllWrapperBase"/>派生クラス型リスト</param>
        /// <returns><see cref="DllWrapperBase"/>インスタンスのリスト</returns>
        internal static IEnumerable<object> CreateDllWrapperList(IEnumerable<Type> wrapperTypeList)
        {
            List<object> dllWrapperList = new List<object>();

            // A null type list gives an empty list; a null entry inside it throws
            // ArgumentNullException from CreateInstance.
            if (wrapperTypeList == null)
            {
                return dllWrapperList;
            }

            foreach (Type wrapperType in wrapperTypeList)
            {
                object instance = DllWrapperFactory.CreateInstance(wrapperType);
                dllWrapperList?.Add(instance);
            }
            return dllWrapperList;
        }
    }
}
