/*
 * Base view for the dispose pattern: both Dispose and the finalizer go through Dispose(bool),
 * which holds a lock, releases managed resources only on explicit disposal, releases unmanaged
 * ones in either case, and then records that disposal is done.
 */
using System;
using System.Windows.Controls;

namespace Selnevel.IJ.Common.View.Views
{
    /// <summary>
    /// 各デザインで継承されることを前提にしたクラスで
    /// ビューのリソース解放を行う基礎クラスです
    /// ユーザーコントロールから継承しています
    /// </summary>
    public abstract class DisposableViewBase : UserControl, IDisposable
    {
        // 二重廃棄をチェックするフラグ
        private bool disposed;
        private readonly object syncObject = new object();

        /// <summary>
        /// ファイナライザー
        /// </summary>
        ~DisposableViewBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// ディスポーザブル・パターンの実装
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already released everything, so letting the finalizer run would
            // only repeat the unmanaged cleanup.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// ディスポーザブル・パターンの実装
        /// </summary>
        /// <param name="disposing">falseの場合はファイナライザーから呼ばれた</param>
        protected virtual void Dispose(bool disposing)
        {
            lock (syncObject)
            {
                if (disposed)
                {
                    return;
                }
                if (disposing)
                {
                    // 管理リソースを開放
                    DisposeManagedResources();
                }
                // 非管理リソースを開放
                DisposeUnmanagedResources();
                // This is set only after both release steps return, so if one of them throws, a
                // later call runs them again.
                disposed = true;
            }
        }

        protected abstract void DisposeManagedResources();

        protected abstract void DisposeUnmanagedResources();
    }
}
