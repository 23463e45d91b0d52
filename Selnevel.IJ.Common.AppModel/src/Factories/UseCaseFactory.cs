using System;
using System.Collections.Generic;
using Selnevel.IJ.Common.Core.ModelBase;

namespace Selnevel.IJ.Common.AppModel.Factories
{
    /// <summary>
    /// <see cref="UseCaseBase"/>を継承するクラスのファクトリです
    /// </summary>
    public class UseCaseFactory
    {
        //ユースケースが使用するサービス型リストを格納するディクショナリ
        private readonly IReadOnlyDictionary<Type, IEnumerable<Type>> useCaseServiceTypeDictionary;

        //サービスのファクトリ
        private readonly ServiceFactory serviceFactory;

        /// <summary>
        /// このクラスのコンストラクタです
        /// </summary>
        /// <param name="useCaseServiceTypeDictionary">
        /// ユースケースが使用するサービス型リストを格納するディクショナリ
        /// </param>
        /// <param name="serviceFactory">サービスのファクトリ</param>
        internal UseCaseFactory(
            IReadOnlyDictionary<Type, IEnumerable<Type>> useCaseServiceTypeDictionary,
            ServiceFactory serviceFactory)
        {
            this.useCaseServiceTypeDictionary = useCaseServiceTypeDictionary;
            this.serviceFactory = serviceFactory;
        }

        /// <summary>
        /// <see cref="UseCaseBase"/>を継承するクラスのインスタンスを生成するメソッドです
        /// </summary>
        /// <param name="useCaseType">生成する<see cref="UseCaseBase"/>の型</param>
        /// <returns>生成した<see cref="UseCaseBase"/>インスタンス</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="useCaseType"/>がnull
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="useCaseType"/>が<see cref="UseCaseBase"/>の派生クラスと異なる
        /// </exception>
        public object CreateInstance(Type useCaseType)
        {
            if (useCaseType == null)
            {
                throw new ArgumentNullException(nameof(useCaseType));
            }

            // This rejects non-use-case types before the dictionary lookup. An unregistered use
            // case fails later, in CreateServiceList, with the same exception type.
            if (!typeof(UseCaseBase).IsAssignableFrom(useCaseType))
            {
                throw new ArgumentOutOfRangeException(nameof(useCaseType));
            }

            // Services are built before the use case itself, so an unregistered wrapper anywhere
            // below aborts the whole creation.
            IEnumerable<object> serviceList = CreateServiceList(useCaseType);

            // The use case constructor must take a single IEnumerable<object> holding the service
            // instances.
            return Activator.CreateInstance(useCaseType, new[] { serviceList });
        }

        /// <summary>
        /// <see cref="UseCaseBase"/>を継承するクラスが使用すべき
        /// <see cref="ServiceBase"/>を継承するクラスのインスタンスのリストを生成するメソッドです
        /// </summary>
        /// <param name="useCaseType">生成する<see cref="UseCaseBase"/>の型</param>
        /// <returns>
        /// <see cref="UseCaseBase"/>を継承するクラスが使用すべき
        /// <see cref="ServiceBase"/>を継承するクラスのインスタンスのリスト
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="useCaseType"/>がnull
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="useCaseType"/>に対応する<see cref="ServiceBase"/>が
        /// <see cref="useCaseServiceTypeDictionary"/>に登録されていない
        /// </exception>
        private IEnumerable<object> CreateServiceList(Type useCaseType)
        {
            if (useCaseType == null)
            {
                throw new ArgumentNullException(nameof(useCaseType));
            }

            // A registered null or empty service list is allowed and produces a use case with no
            // services.
            if (this.useCaseServiceTypeDictionary.TryGetValue(useCaseType, out var serviceTypeList))
            {
                return serviceFactory.CreateServiceList(serviceTypeList);
            }

            throw new ArgumentOutOfRangeException(nameof(useCaseType));
        }
    }
}
