/*
 * Contract for starting and stopping packet capture.
 */
namespace Selnevel.IJ.Common.Utility.ICrossModel
{
    public interface IPacketLogger
    {
        void CaptureStart();

        void CaptureStop();
    }
}
