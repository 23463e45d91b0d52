/*
 * Holds a use-case object and ends it at most once through this wrapper: Terminate calls the held
 * object's Terminate when it is a UseCaseBase and sets a flag, and the finalizer calls Terminate
 * only while that flag is unset.
 */
using System;
using Selnevel.IJ.Common.Core.ModelBase;

namespace Selnevel.IJ.Common.AppModel.Base
{
    /// <summary>
    /// アプリケーション利用のユースケースの基底クラスです
    /// </summary>
    public abstract class AppUseCaseBase : ContextBoundObject
    {
        //解放済みかを判定するフラグ
        private bool isTerminated;

        /// <summary>
        /// このクラスのコンストラクタです
        /// </summary>
        /// <param name="useCase">このクラスが保有するユースケース</param>
        protected AppUseCaseBase(object useCase)
        {
            UseCase = useCase;
        }

        /// <summary>
        /// デストラクタです
        /// </summary>
        ~AppUseCaseBase()
        {
            if (!isTerminated)
            { Terminate(); }
        }

        /// <summary>
        /// このクラスが保有するユースケースを取得・設定するプロパティです
        /// </summary>
        protected object UseCase { get; }

        /// <summary>
        /// 後始末を行います
        /// </summary>
        public virtual void Terminate()
        {
            (UseCase as UseCaseBase)?.Terminate();
            // Without this flag the finalizer would terminate an already terminated use case a
            // second time; an override that skips the base call leaves the flag unset.
            this.isTerminated = true;
        }
    }
}
