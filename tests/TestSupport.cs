/*
 * Supplies the shared test doubles and helpers: a logger that records trace messages, and a proxy
 * factory whose RealProxy runs calls on the wrapped object while reporting start, end and error to
 * a logger. It also holds a MarshalByRefObject class for that proxy to wrap, plus helpers that
 * poll a condition and make a unique temporary folder. The assembly attribute runs tests one at a
 * time, since the test classes set and reset static loggers and settings in their constructors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Selnevel.IJ.Common.Utility.ICrossModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Selnevel.IJ.Common.Tests
{
    /// <summary>An app's logger that keeps the messages it is given.</summary>
    internal sealed class RecordingLogger : ILogHandler
    {
        public List<string> Messages { get; } = new List<string>();

        public void TraceLog(string message, string callerName = null, string callerFilePath = null)
        {
            // Logging may come from threads other than the test's, so additions are locked.
            lock (Messages) { Messages.Add(message); }
        }

        public void TraceMethodStartLog(object methodCall) { }

        public void TraceMethodEndLog(object methodReturn) { }

        public void TraceErrorLog(object methodReturn) { }
    }

    /// <summary>An app's auto-log proxy factory: wraps MarshalByRefObjects in a logging RealProxy.</summary>
    internal sealed class AutoLogProxyFactory : IAutoLogProxyFactory
    {
        public T CreateAutoLogProxy<T>(T originalInstance, ILogHandler logger) where T : class
        {
            // Only a MarshalByRefObject can sit behind a RealProxy, so any other instance gets
            // null; the CreateAutoLogger test expects a null from a factory to leave the original
            // object in use.
            return originalInstance is MarshalByRefObject target
                ? (T)new AutoLogProxy(target, logger).GetTransparentProxy()
                : null;
        }

        private sealed class AutoLogProxy : RealProxy
        {
            private readonly MarshalByRefObject target;
            private readonly ILogHandler logger;

            public AutoLogProxy(MarshalByRefObject target, ILogHandler logger) : base(target.GetType())
            {
                this.target = target;
                this.logger = logger;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                logger.TraceMethodStartLog(call);
                try
                {
                    // Runs the real method on the wrapped object with the call's input arguments,
                    // and an exception thrown inside it arrives wrapped in
                    // TargetInvocationException.
                    var result = call.MethodBase.Invoke(target, call.InArgs);
                    var done = new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                    logger.TraceMethodEndLog(done);
                    return done;
                }
                catch (TargetInvocationException e)
                {
                    // Unwrapping the inner exception lets a caller of the transparent proxy see
                    // the exception the method threw, e.g. Fail's InvalidOperationException.
                    var failed = new ReturnMessage(e.InnerException, call);
                    logger.TraceErrorLog(failed);
                    return failed;
                }
            }
        }
    }

    /// <summary>A class an app's auto-log proxy wraps.</summary>
    public sealed class Calculator : MarshalByRefObject
    {
        public int Add(int a, int b) => a + b;

        public int Fail(string reason) => throw new InvalidOperationException(reason);
    }

    internal static class Wait
    {
        /// <summary>Polls the condition for up to ten seconds.</summary>
        public static bool Until(Func<bool> condition)
        {
            // At most 1000 checks 10 ms apart, about ten seconds of sleeping, stopping early once
            // the condition holds.
            for (var i = 0; i < 1000 && !condition(); i++)
            {
                Thread.Sleep(10);
            }

            return condition();
        }

        public static string NewFolder()
        {
            // The GUID in N format, 32 hex digits without dashes, keeps the folders of separate
            // tests apart.
            var path = Path.Combine(Path.GetTempPath(), "selnevel-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
