/*
 * Holds one process-wide pair of log handler and proxy factory, set by Initialize, and serves it
 * to the rest of the library. GetLogger returns the handler that CrossModelHandler.TraceLog writes
 * through, and CreateAutoLogger wraps objects with the proxy factory. Before Initialize runs, both
 * return fallbacks: null for the logger and the unwrapped object for proxies.
 */
using Selnevel.IJ.Common.Utility.ICrossModel;

namespace Selnevel.IJ.Common.Utility
{
    /// <summary>
    /// LoggerFactoryクラス
    /// </summary>
    public class LoggerFactory
    {
        private static LoggerFactory loggerFactory;

        private readonly IAutoLogProxyFactory autoLogProxyFactory;

        private readonly ILogHandler logger;

        private LoggerFactory(ILogHandler logger, IAutoLogProxyFactory autoLogProxyFactory)
        {
            this.logger = logger;
            this.autoLogProxyFactory = autoLogProxyFactory;
        }

        /// <summary>
        /// Setupブロックローダ 初期化メソッド
        /// </summary>
        /// <param name="logger">ロガーインスタンス</param>
        /// <param name="autoLogProxyFactory">クラスの自動ロガー出力対応を有効にするためのマークを付けた属性を検出して、対象クラスを拡張するインスタンス</param>
        public static void Initialize(
            ILogHandler logger, IAutoLogProxyFactory autoLogProxyFactory)
        {
            // Each call replaces the earlier instance. Null arguments are stored as given and
            // later act as absent.
            loggerFactory = new LoggerFactory(logger, autoLogProxyFactory);
        }

        /// <summary>
        /// 指定したインスタンスが拡張対象であれば拡張したインスタンスを
        /// そうでなければ指定したインスタンスを返却する
        /// </summary>
        /// <typeparam name="T">拡張対象のクラス</typeparam>
        /// <param name="originalInstance">拡張対象のインスタンス</param>
        /// <returns>拡張対象のインスタンス or 拡張済みのインスタンス</returns>
        public static T CreateAutoLogger<T>(T originalInstance)
            where T : class
        {
            // Falls back to originalInstance when Initialize has not run, no proxy factory was
            // given, or the factory returns null.
            T newInstance = loggerFactory?.CreateAutoLogProxy(originalInstance) ?? default(T);

            return newInstance ?? originalInstance;
        }

        /// <summary>
        /// ILoggerクラスを取得
        /// </summary>
        /// <returns>ILoggerクラス(存在しないならnull)</returns>
        public static ILogHandler GetLogger()
        {
            return loggerFactory?.logger;
        }

        /// <summary>
        /// クラスの拡張対応を行うファクトリメソッドを呼び出す
        /// </summary>
        /// <typeparam name="T">拡張対象のクラス</typeparam>
        /// <param name="originalInstance">拡張対象のインスタンス</param>
        /// <returns>拡張対象のインスタンス or 拡張済みのインスタンス</returns>
        private T CreateAutoLogProxy<T>(T originalInstance)
            where T : class
        {
            // The stored logger is handed to the proxy factory together with the instance.
            return autoLogProxyFactory?.CreateAutoLogProxy(originalInstance, logger) ?? default(T);
        }
    }
}
