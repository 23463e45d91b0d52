namespace Selnevel.IJ.Common.Core.ModelBase
{
    using System.Collections.Generic;

    /// <summary>
    /// Class representing service base.
    /// </summary>
    public abstract class ServiceBase
    {
        /// <summary>
        /// Holder of isTerminated.
        /// </summary>
        private bool isTerminated;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceBase" /> class.
        /// </summary>
        /// <param name="dllWrapperList">The dll wrapper list.</param>
        public ServiceBase(IEnumerable<object> dllWrapperList)
        {
            this.DllWrapperList = dllWrapperList;
        }

        /// <summary>
        /// Gets the dllWrapperList.
        /// </summary>
        /// <value>The dll wrapper list.</value>
        public IEnumerable<object> DllWrapperList { get; }

        /// <summary>
        /// Terminates the specified has data cleanup.
        /// </summary>
        public virtual void Terminate()
        {
            // Guards against terminating wrappers twice; not thread-safe, so concurrent calls can
            // both pass.
            if (!this.isTerminated)
            {
                // Entries that are not DllWrapperBase are skipped silently because of the
                // null-conditional call.
                foreach (var dllWrapper in this.DllWrapperList)
                {
                    (dllWrapper as DllWrapperBase)?.Terminate();
                }

                // Set last, so an exception from one wrapper leaves the service able to retry all
                // wrappers.
                this.isTerminated = true;
            }
        }
    }
}
