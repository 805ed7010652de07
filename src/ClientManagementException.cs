using System;
using System.Runtime.Serialization;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Describes an error returned by the client management API
    /// </summary>
    [Serializable()]
    public class ClientManagementException : ApplicationException
    {
        /// <summary>
        /// Creates the exception with the given message
        /// </summary>
        public ClientManagementException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor used for de-serialization
        /// </summary>
        /// <param name="info">The serialization information</param>
        /// <param name="context">The streaming context</param>
        protected ClientManagementException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Describes a host date that holds no value, such as the expiration date of a host without a license
    /// </summary>
    [Serializable()]
    public class NullDateException : ClientManagementException
    {
        /// <summary>
        /// Creates the exception with the given message
        /// </summary>
        public NullDateException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor used for de-serialization
        /// </summary>
        /// <param name="info">The serialization information</param>
        /// <param name="context">The streaming context</param>
        protected NullDateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Describes a request for remote stores on a client that is not licensed for them
    /// </summary>
    [Serializable()]
    public class GeoServerNotLicensedException : ClientManagementException
    {
        /// <summary>
        /// Creates the exception with the given message
        /// </summary>
        public GeoServerNotLicensedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor used for de-serialization
        /// </summary>
        /// <param name="info">The serialization information</param>
        /// <param name="context">The streaming context</param>
        protected GeoServerNotLicensedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Describes a request for a remote store that the client does not know
    /// </summary>
    [Serializable()]
    public class RemoteStoreNotFoundException : ClientManagementException
    {
        /// <summary>
        /// Creates the exception with the given message
        /// </summary>
        public RemoteStoreNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor used for de-serialization
        /// </summary>
        /// <param name="info">The serialization information</param>
        /// <param name="context">The streaming context</param>
        protected RemoteStoreNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
