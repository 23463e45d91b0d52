/*
 * Contract for wrapping an object in a logging proxy tied to a log handler.
 */
namespace Selnevel.IJ.Common.Utility.ICrossModel
{
    public interface IAutoLogProxyFactory
    {
        T CreateAutoLogProxy<T>(T originalInstance, ILogHandler logger) where T : class;
    }
}
