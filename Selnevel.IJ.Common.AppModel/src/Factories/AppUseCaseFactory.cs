/*
 * Builds application use-case objects on request and shares one instance per type. The constructor
 * chains three type maps into factories: ServiceFactory maps services to DLL wrapper types,
 * UseCaseFactory maps use cases to service types, and the remaining map links each application
 * use-case type to its use-case type. GetSharedInstance resolves a type through these maps,
 * returns a cached instance from AppUseCaseList, or builds the use case with its services and
 * wrappers and wraps it. Cleanup terminates and forgets every cached instance.
 */
using System;
using System.Collections.Generic;
using Selnevel.IJ.Common.AppModel.Base;
using Selnevel.IJ.Common.ViewModel.FactoryInterfaces;
using Selnevel.IJ.Common.Core.ModelBase;

namespace Selnevel.IJ.Common.AppModel.Factories
{
    /// <summary>
    /// アプリケーション利用のユースケースを保有するファクトリの基底クラスです
    /// </summary>
    public abstract class AppUseCaseFactory : IAppUseCaseFactory
    {
        //アプリケーション利用のユースケース型リストを格納するディクショナリ
        private readonly IReadOnlyDictionary<Type, Type> useCaseTypeDictionary;

        //アプリケーション利用のユースケース集合
        protected List<object> AppUseCaseList { get; set; } = new List<object>();

        //ユースケースのファクトリ
        protected UseCaseFactory UseCaseFactory { get; }

        /// <summary>
        /// このクラスのコンストラクタです
        /// </summary>
        public AppUseCaseFactory(
            IReadOnlyDictionary<Type, Type> useCaseTypeDictionary,
            IReadOnlyDictionary<Type, IEnumerable<Type>> useCaseServiceTypeDictionary,
            IReadOnlyDictionary<Type, IEnumerable<Type>> serviceDllWrapperTypeDictionary)
        {
            this.useCaseTypeDictionary = useCaseTypeDictionary;

            ServiceFactory serviceFactory
                = new ServiceFactory(serviceDllWrapperTypeDictionary);

            this.UseCaseFactory = new UseCaseFactory(useCaseServiceTypeDictionary, serviceFactory);
        }

        /// <summary>
        /// DLLラッパーの引数リストを指定するこのクラスのコンストラクタです
        /// </summary>
        public AppUseCaseFactory(
            IReadOnlyDictionary<Type, Type> useCaseTypeDictionary,
            IReadOnlyDictionary<Type, IEnumerable<Type>> useCaseServiceTypeDictionary,
            IReadOnlyDictionary<Type, IEnumerable<Type>> serviceDllWrapperTypeDictionary,
            IReadOnlyDictionary<Type, IEnumerable<object>> dllWrapperArgsDictionary)
            : this(
                useCaseTypeDictionary,
                useCaseServiceTypeDictionary,
                serviceDllWrapperTypeDictionary)
        {
            // This is a static property, so the argument map applies to every wrapper that
            // DllWrapperFactory creates, including wrappers for other factories; no wrapper is
            // built during construction, so setting it after the chained constructor is early
            // enough.
            DllWrapperFactory.DllWrapperArgsDictionary = dllWrapperArgsDictionary;
        }

        /// <summary>
        /// <see cref="AppUseCaseBase"/>を継承するクラス型リスト内の各型に
        /// 対応する<see cref="AppUseCaseBase"/>インスタンスのリストを生成します
        /// </summary>
        /// <param name="appUseCaseTypeList">
        /// <see cref="AppUseCaseBase"/>派生クラス型のリスト
        /// </param>
        /// <returns><see cref="AppUseCaseBase"/>インスタンスのリスト</returns>
        public IEnumerable<object> CreateAppUseCaseList(IEnumerable<Type> appUseCaseTypeList)
        {
            List<object> appUseCaseList = new List<object>();

            // A null type list yields an empty result rather than an exception.
            if (appUseCaseTypeList == null)
            {
                return appUseCaseList;
            }

            foreach (Type appUseCaseType in appUseCaseTypeList)
            {
                // Types requested earlier return the cached object, so a list naming one type
                // twice gets the same instance twice; a null type adds a null entry.
                object appUseCaseInstance = GetSharedInstance(appUseCaseType);
                appUseCaseList?.Add(appUseCaseInstance);
            }
            return appUseCaseList;
        }

        /// <summary>
        /// クリーンアップするメソッドです
        /// </summary>
        public virtual void Cleanup()
        {
            // Only cached objects deriving from AppUseCaseBase are terminated; the list is then
            // cleared, so later requests build fresh instances.
            foreach (object appUseCase in AppUseCaseList)
            {
                (appUseCase as AppUseCaseBase)?.Terminate();
            }
            AppUseCaseList.Clear();
        }

        /// <summary>
        /// <see cref="appUseCaseType"/>の型のインスタンスを
        /// <see cref="AppUseCaseList"/>から検索して取得し、
        /// <see cref="AppUseCaseList"/>に登録されていなければ新たに生成し、
        /// 生成したインスタンスを<see cref="AppUseCaseList"/>に登録した後に取得するメソッドです
        /// </summary>
        /// <param name="appUseCaseType">
        /// <see cref="AppUseCaseBase"/>派生クラス型
        /// </param>
        /// <returns>共有で使用するユースケースインスタンス</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="appUseCaseType"/>が
        /// <see cref="AppUseCaseBase"/>派生クラス型ではない
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="appUseCaseType"/>に対応する
        /// <see cref="UseCaseBase"/>派生クラス型の
        /// インスタンス生成用の型が<see cref="useCaseTypeDictionary"/>
        /// に登録されていない
        /// </exception>
        internal virtual object GetSharedInstance(Type appUseCaseType)
        {
            // Returning null here lets CreateAppUseCaseList pass over null types instead of
            // failing.
            if (appUseCaseType == null)
            {
                return null;
            }

            // Both checks throw ArgumentOutOfRangeException, so a type that is not an
            // AppUseCaseBase and a type missing from the map cannot be told apart by exception
            // type.
            if (!typeof(AppUseCaseBase).IsAssignableFrom(appUseCaseType))
            {
                throw new ArgumentOutOfRangeException(nameof(appUseCaseType));
            }

            if (!useCaseTypeDictionary.TryGetValue(appUseCaseType, out var useCaseType))
            {
                throw new ArgumentOutOfRangeException(nameof(appUseCaseType));
            }

            // Matching is on the exact runtime type, so a cached instance of a derived type is not
            // returned for a request for its base type.
            object instance = AppUseCaseList?.Find(x => appUseCaseType == x.GetType());

            if (instance == null)
            {
                // The use case, its services and their wrappers are built before the cache is
                // touched, so any failure there leaves AppUseCaseList unchanged.
                object useCaseInstance = UseCaseFactory.CreateInstance(useCaseType);
                instance = CreateInstance(appUseCaseType, useCaseInstance);
                AppUseCaseList.Add(instance);
            }

            return instance;
        }

        /// <summary>
        /// <see cref="appUseCaseType"/>型と<see cref="useCase"/>から、
        /// <see cref="AppUseCaseBase"/>派生クラスのインスタンスを生成するメソッドです
        /// </summary>
        /// <param name="appUseCaseType">生成する<see cref="AppUseCaseBase"/>型</param>
        /// <param name="useCase">生成する<see cref="AppUseCaseBase"/>に保有させる<see cref="UseCaseBase"/></param>
        /// <returns>生成した<see cref="AppUseCaseBase"/>プレゼンター</returns>
        public virtual object CreateInstance(Type appUseCaseType, object useCase)
        {
            // The type needs a public constructor taking one argument that accepts the use case;
            // otherwise Activator throws MissingMethodException.
            return Activator.CreateInstance(appUseCaseType, new[] { useCase });
        }
    }
}
