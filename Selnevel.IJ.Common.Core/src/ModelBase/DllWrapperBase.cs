namespace Selnevel.IJ.Common.Core.ModelBase
{
    /// <summary>
    /// Class representing the dll wrapper base.
    /// </summary>
    public abstract class DllWrapperBase
    {
        /// <summary>
        /// Terminates the specified instance.
        /// </summary>
        public virtual void Terminate()
        {
        }
    }
}
