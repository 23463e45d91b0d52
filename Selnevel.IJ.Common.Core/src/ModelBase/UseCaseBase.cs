namespace Selnevel.IJ.Common.Core.ModelBase
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class representing UseCaseBase.
    /// </summary>
    public abstract class UseCaseBase : ContextBoundObject
    {
        #region Fields

        /// <summary>
        /// Holder for isTerminated.
        /// </summary>
        private bool isTerminated;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="UseCaseBase" /> class.
        /// </summary>
        /// <param name="serviceList">The services.</param>
        protected UseCaseBase(IEnumerable<object> serviceList)
        {
            // The sequence is kept as given, not copied, and is enumerated again on every
            // Terminate and ExtractService call.
            this.ServiceList = serviceList;
        }
        
        /// <summary>
        /// Terminates the specified is data cleanup.
        /// </summary>
        public virtual void Terminate()
        {
            // The flag is set only after every service finishes, so if one throws, the next call
            // repeats the services already terminated.
            if (!this.isTerminated)
            {
                // Every entry must be a ServiceBase; any other object makes the cast yield null
                // and the call throw.
                foreach (var service in this.ServiceList)
                {
                    (service as ServiceBase).Terminate();
                }

                this.isTerminated = true;
            }
        }

        /// <summary>
        /// Extracts the service.
        /// </summary>
        /// <param name="type">The service type.</param>
        /// <returns>The service.</returns>
        public object ExtractService(Type type)
        {
            // Returns the first service assignable to type, including subclasses and interfaces;
            // null when none fits.
            return this.ServiceList.FirstOrDefault(s => type.IsAssignableFrom(s.GetType()));
        }

        #region Properties

        /// <summary>
        /// Gets the service list.
        /// </summary>
        protected IEnumerable<object> ServiceList { get; }
        
        #endregion
    }
}
