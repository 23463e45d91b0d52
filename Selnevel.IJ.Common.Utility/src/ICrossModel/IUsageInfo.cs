/*
 * Contract for updating a usage value directly, through a function, or only once.
 */
namespace Selnevel.IJ.Common.Utility.ICrossModel
{
    /// <summary>
    /// 利用情報のインターフェイス
    /// </summary>
    public interface IUsageInfo
    {
        void UpdateByValue(object updateValue);

        void UpdateByFunc(object arg);

        void UpdateByFuncOnlyFirstTime(object arg);
    }
}
