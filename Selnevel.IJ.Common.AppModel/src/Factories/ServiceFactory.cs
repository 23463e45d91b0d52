/*
 * Creates service objects by reflection, each with its own newly built list of DLL wrappers.
 * CreateInstance checks the type, looks up the wrapper types mapped to it, has DllWrapperFactory
 * build one wrapper per type, and passes that list to the service's constructor. CreateServiceList
 * repeats this for each type in a list, and UseCaseFactory uses it to supply a use case's
 * services.
 */
using System;
using System.Collections.Generic;
using Selnevel.IJ.Common.Core.ModelBase;

namespace Selnevel.IJ.Common.AppModel.Factories
{
    /// <summary>
    /// <see cref="ServiceBase"/>を継承するクラスのファクトリです
    /// </summary>
    internal class ServiceFactory
    {
        //サービスが使用するDLLラッパー型リストを格納するディクショナリ
        private readonly IReadOnlyDictionary<Type, IEnumerable<Type>> serviceDllWrapperTypeDictionary;

        /// <summary>
        /// このクラスのコンストラクタです
        /// </summary>
        /// <param name="serviceDllWrapperTypeDictionary">
        /// サービスが使用するDLLラッパー型リストを格納するディクショナリ
        /// </param>
        internal ServiceFactory(IReadOnlyDictionary<Type, IEnumerable<Type>> serviceDllWrapperTypeDictionary)
        {
            // This map is the only source of wrapper types, so every service type that will be
            // created must be a key here.
            this.serviceDllWrapperTypeDictionary = serviceDllWrapperTypeDictionary;
        }

        /// <summary>
        /// <see cref="ServiceBase"/>を継承するクラスのインスタンスを生成するメソッドです
        /// </summary>
        /// <param name="serviceType">生成する<see cref="ServiceBase"/>の型</param>
        /// <returns>生成した<see cref="ServiceBase"/>インスタンス</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="serviceType"/>がnull
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="serviceType"/>が<see cref="ServiceBase"/>の派生クラスと異なる
        /// </exception>
        internal object CreateInstance(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException(nameof(serviceType));
            }

            if (!typeof(ServiceBase).IsAssignableFrom(serviceType))
            {
                throw new ArgumentOutOfRangeException(nameof(serviceType));
            }

            // Wrappers are built first, so a missing map entry or a failing wrapper constructor
            // throws before any service object exists.
            IEnumerable<object> dllWrapperList = CreateDllWrapperList(serviceType);

            // The list goes in as one argument, so each service type needs a public constructor
            // with a single parameter that accepts IEnumerable<object>.
            return Activator.CreateInstance(serviceType, new[] { dllWrapperList });
        }

        /// <summary>
        /// <see cref="ServiceBase"/>を継承するクラス型リスト内の各型に
        /// 対応する<see cref="ServiceBase"/>インスタンスのリストを生成するメソッドです
        /// </summary>
        /// <param name="serviceTypeList"><see cref="ServiceBase"/>派生クラス型リスト</param>
        /// <returns><see cref="ServiceBase"/>インスタンスのリスト</returns>
        internal IEnumerable<object> CreateServiceList(IEnumerable<Type> serviceTypeList)
        {
            List<object> serviceList = new List<object>();

            // A null type list yields an empty list rather than an exception.
            if (serviceTypeList == null)
            {
                return serviceList;
            }

            foreach (Type serviceType in serviceTypeList)
            {
                // Each call builds new objects, so two services mapped to the same wrapper type
                // get separate wrapper instances.
                object serviceInstance = CreateInstance(serviceType);
                serviceList?.Add(serviceInstance);
            }

            return serviceList;
        }

        /// <summary>
        /// <see cref="ServiceBase"/>を継承するクラスが使用すべき
        /// <see cref="DllWrapperBase"/>を継承するクラスのインスタンスのリストを生成するメソッドです
        /// </summary>
        /// <param name="serviceType">生成する<see cref="ServiceBase"/>の型</param>
        /// <returns>
        /// <see cref="ServiceBase"/>を継承するクラスが使用すべき
        /// <see cref="DllWrapperBase"/>を継承するクラスのインスタンスのリスト
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="serviceType"/>がnull
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="serviceType"/>に対応する<see cref="DllWrapperBase"/>が
        /// <see cref="serviceDllWrapperTypeDictionary"/>に登録されていない
        /// </exception>
        private IEnumerable<object> CreateDllWrapperList(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException(nameof(serviceType));
            }

            // An empty wrapper type list is valid and gives the service an empty list; only a
            // missing key throws ArgumentOutOfRangeException.
            if (this.serviceDllWrapperTypeDictionary.TryGetValue(serviceType, out var wrapperTypeList))
            {
                return DllWrapperFactory.CreateDllWrapperList(wrapperTypeList);
            }

            throw new ArgumentOutOfRangeException(nameof(serviceType));
        }
    }
}
