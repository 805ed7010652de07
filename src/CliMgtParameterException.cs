using System;
using System.Runtime.Serialization;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Describes an exception caused by a bad client management parameter
    /// </summary>
    [Serializable()]
    public class CliMgtParameterException : ClientManagementException
    {
        private BadParameterErrorValues _badParameter;

        /// <summary>
        /// Creates the exception for the given bad parameter
        /// </summary>
        public CliMgtParameterException(BadParameterErrorValues parameter)
            : base(StringResources.ERR_INVALID_HOST_PARAMETERS + ": " + parameter.ToString() + " - " + StringResources.GetString(parameter.ToString() + "_TEXT"))
        {
            // The message looks up a resource named after the enum member plus "_TEXT", so each
            // BadParameterErrorValues member needs a matching string resource.
            _badParameter = parameter;
        }
        
        /// <summary>
        /// Constructor used for de-serialization
        /// </summary>
        /// <param name="info">The serialization information</param>
        /// <param name="context">The streaming context</param>
        protected CliMgtParameterException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Read back as an int under "badParameter"; the key and type must match what
            // GetObjectData writes or deserialization fails.
            _badParameter = (BadParameterErrorValues)info.GetInt32("badParameter");
        }
        
        /// <summary>
        /// Gets the object data for serialization
        /// </summary>
        /// <param name="info">The serialization information</param>
        /// <param name="context">The streaming context</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Written as an int so the deserialization constructor can read it with GetInt32.
            info.AddValue("badParameter", (int)_badParameter);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Gets the bad parameter the caused the exception
        /// </summary>
        public BadParameterErrorValues BadParameter
        {
            get
            {
                return _badParameter;
            }
        }


    }
}
