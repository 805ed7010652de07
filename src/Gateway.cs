using System;
using System.Net;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Object used to manage the 'servers' attribute within a RemoteStore.  Each Gateway
	/// represents an IP/port combination corresponding to a SYDAVAN management instance that
	/// can be connected to in order to reach the remote store.
	/// </summary>
	/// <remarks>
	/// Although the attribute for RemoteStore is called the 'servers' attribute, it can
	/// also be thought of as the 'gateways' because they serve as the route for connecting
	/// to the remote store.  The term 'gateway' is used because this seems to be most 
	/// concise way to refer to the concept, and that is the way it is referenced throughout the Management API.
	/// </remarks>
	public class Gateway : IGateway
	{
		private IPAddress _ipAddress = null;
		private int _port = 0;
		private int _status = 0;

		public Gateway(IPAddress ipAddress, int port)
		{
			// The address is never null after construction, so CompareTo can always pass this
			// side's address to the comparer.
			if (ipAddress == null)
            {
                throw new ArgumentNullException("ipAddress");
            }

            _ipAddress = ipAddress;
			_port = port;
		}

		/// <summary>
		/// The IP address of the machine holding the remote store -- the 'host' section of a gateway
		/// can be thought of as the client management IP address of the remote machine.  The management IP
		/// addresses can be retrieved using the meta store configuration.
		/// </summary>
		virtual public IPAddress IPAddress
		{
			get
			{
				return _ipAddress;
			}
		}

		/// <summary>
		/// The port of the remote store.  The 'port' section of a gateway
		/// can be thought of as the client management port of the remote machine.  The management port
		/// can be retrieved using the meta store configuration.
		/// </summary>
		virtual public int Port
		{
			get
			{
				return _port;
			}
		}

		/// <summary>
		/// One comparer instance is shared by every gateway and is used only for ordering
		/// addresses.
		/// </summary>
		static private IPComparer ipComparer = new IPComparer();

		/// <summary>
		/// Compares this gateway with another one, first by IP address and then by port.
		/// </summary>
		/// <remarks>
		/// Returns a positive value if 'this' is greater than obj, 0 if equal, a negative value if 'this' is less than obj.
		/// </remarks>
		virtual public int CompareTo (object obj)
		{
			int retVal = 0;

			// A null argument sorts before every gateway. A non-null argument that is not an
			// IGateway throws InvalidCastException at the cast. Ports break ties only between
			// equal addresses: ports 8080 and 80 give 8000, so this gateway sorts after.
			if (obj == null)
				retVal = 1;
			else
			{
				// Do an IPAddress comparison on the objects
				if ((retVal = ipComparer.Compare(this._ipAddress, ((IGateway)obj).IPAddress)) == 0)
				{
					// If the IPAddresses match, then compare on the port numbers
					retVal = this.Port - ((IGateway)obj).Port;
				}
			}
			return retVal;
		}
	}
}
