/*
 * Declares an assembly-internal exception type whose four constructors each pass their arguments
 * unchanged to the matching base Exception constructor, adding no fields or behaviour.
 */
using System;

namespace Lorbemex.LorvaRex.Provisioning
{
    internal class InitialCatalogMasterException : Exception
    {
        public InitialCatalogMasterException()
        {
        }

        public InitialCatalogMasterException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Runtime serialization calls this to rebuild the exception, restoring the base state from
        /// the serialized data.
        /// </summary>
        protected InitialCatalogMasterException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Keeps the underlying failure reachable through InnerException.
        /// </summary>
        public InitialCatalogMasterException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
