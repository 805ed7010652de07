using System;
using System.Net;
using System.Collections;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Provides an IComparer object for IPAddress objects.
	/// </summary>
	internal class IPComparer : IComparer
	{
		/// <summary>
		/// Compares two IPAddress objects byte by byte.
		/// </summary>
        /// <param name="x">An IPAddress object to compare with y.</param>
        /// <param name="y">An IPAddress object to compare with x.</param>
		/// <returns>A negative value if the first IPAddress is less than the other, a positive value if the first is greater, and 0 if the two are identical.</returns>
		virtual public int Compare(object x, object y)
		{
			int retVal = 0;
			int diff;
			byte[] src = null;
			byte[] dst = null;
			IPAddress first = null;
			IPAddress second = null;

			// Nulls throw rather than sorting first.
			if (x == null)
            {
                throw new ArgumentNullException("x");
            }

            if (y == null)
            {
                throw new ArgumentNullException("y");
            }
            
            try
			{
				first = (IPAddress)x;
				second = (IPAddress)y;
				src = first.GetAddressBytes();
				dst = second.GetAddressBytes(); 
				// The shorter address sorts first: IPv4 against IPv6 gives 4 - 16 = -12.
				if ((diff = src.Length - dst.Length) != 0)
					return diff;
				for (retVal = 0; retVal < src.Length; retVal++)
				{
					if ((diff = src[retVal] - dst[retVal]) != 0)
						return diff;
				}
				// The loop left retVal at src.Length, and equal addresses must return 0.
				retVal = 0;
			}
			catch (System.InvalidCastException)
			{
				throw new ArgumentException ("IPComparer.Compare args must both be of type IPAddress");
			}

			return retVal;
		}
	}
}
