using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// The Host class is implemented primarily for the use of the framework. It
    /// can be instantiated and used to update and manage remote host, but this 
    /// class has no usefulness over the use of the IHost interface to the
    /// same representation of a host.
    /// 
    /// In fact, it is strongly suggested that developers avoid using this class
    /// directly and instead act upon all instances of it as if they were 
    /// implementing the IHost interface.
    /// </summary>
    /// <remarks>
    /// Developers are advised not to construct new instances of Host. A facility
    /// provided by the library through the HostCollection class allows the 
    /// library user to receive notification of a new host being added through
    /// HostAdded events.
    /// </remarks>
    public partial class Host : IComparable, IHost
    {
        /// <summary>
        /// One comparer instance is shared by every host and used only by CompareTo to order hosts
        /// by address.
        /// </summary>
        private static IPComparer ipComparer = new IPComparer();

        // Events
        private HostChangedEventHandler _hostStatusChanged;
        private HostChangedEventHandler _hostStatisticsChanged;
        private HostChangedEventHandler _hostParametersChanged;

        /// <summary>
        /// HostID is the identity used by Equals, GetHashCode and every call to the management
        /// service.
        /// </summary>
        private uint _hostId = 0;
        private IPAddress _ipAddress;
        private HostStatus _status;
        private Boolean _isLocal = false;
        private Boolean _isReadOnly = false;
        private MGTI_HOST_INFO hostInfo;
        
        private Host clonedFrom = null;

        // -------------------
        // SYNCHRONOUS METHODS
        // -------------------

        /// <summary>
        /// Refreshes the host status and parameters to match that found on the 
        /// actual host by querying that host.
        /// </summary>
        /// <exception cref="HostNotFoundException">
        /// The address of this host is not known to the underlying 
        /// management service.
        /// </exception>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while querying the status and
        /// parameters of the underlying host.
        /// </exception>
        /// <remarks>
        /// This method is for implementing the Sychronized factory pattern
        /// and is identical to calling EndRefresh (BeginRefresh (null, null))
        /// </remarks>
        public virtual void Refresh()
        {
            // Blocks the caller until the query completes; any failure is thrown from EndRefresh
            // here rather than passed to a callback.
            EndRefresh(BeginRefresh(null, null));
        }

        // --------------------
        // PRIVATE PROPERTIES
        // --------------------

        /// <summary>
        /// Converts a packed uint date to a DateTime.
        /// </summary>
        /// <param name="uintDate">The uint date to convert</param>
        /// <returns>DateTime representation of the uint</returns>
        private DateTime ConvertUIntToDate(uint uintDate)
        {
            // Zero is rejected before decoding because it has no valid month or day.
            if(uintDate == 0)
            {
                throw new ArgumentException(StringResources.ERR_BAD_DATE, "uintDate");
            }
                
            // This value is checked before decoding and reported as NullDateException, which
            // callers can tell apart from a malformed date.
            if(uintDate == 273)
            {   
                throw new NullDateException(StringResources.ERR_NULL_DATE);
            }

            int year;
            try
            {
                // The year is the 4-bit field in bits 12-15, counted from 2000. Values below 2008
                // are moved up by 16, so the range is 2008-2023: nibble 9 gives 2009, nibble 3
                // gives 2003 + 16 = 2019. Bits above 15 are masked away and ignored.
                year = (((int) uintDate >> 12) & 0xF) + 2000;
                if (year < 2008)
                    year += 16;

                // The month is bits 8-11 and the day is bits 0-7, so month nibble 0xA gives 10 and
                // day byte 0x0F gives 15. A month of 0 or above 12, or a day past the end of the
                // month, makes DateTime throw.
                return new DateTime (year, ((int)uintDate >> 8) & 0x0F, (int)uintDate & 0xFF);
            }
            catch(Exception)
            {
                // Any decoding failure, including DateTime's ArgumentOutOfRangeException, surfaces
                // as the same ArgumentException as a zero input.
                throw new ArgumentException(StringResources.ERR_BAD_DATE, "uintDate");
            }
        }

        /// <summary>
        /// Guards the Update () method from changing a read-only instance
        /// </summary>
        /// <exception cref="System.NotSupportedException">
        /// The version of Host has been designated readonly during construction.
        /// </exception>
        private void EnsureWritable()
        {
            // Must be called before a field is assigned, so a read-only instance is left unchanged
            // when this throws.
            if (_isReadOnly)
            {
                throw new NotSupportedException(StringResources.ERR_HostNotWritable);
            }
        }



        // helper function
        /// <summary>
        /// Converts an IPAddress to an unsigned integer.
        /// </summary>
        /// <param name="ipAddr">The IPAddress to convert</param>
        /// <returns>The unsigned integer representing the address.</returns>
        internal static UInt32 IPAddressToUInt(IPAddress ipAddr)
        {
            return Utility.IPAddressToUInt(ipAddr);
        }

        /// <summary>
        /// Converts an unsigned integer expression to an IPAddress.
        /// </summary>
        /// <param name="ipAddr">The unsigned integer IP address to convert</param>
        /// <returns>The IPAddress type representing the parameter quantity.</returns>
        internal static IPAddress IPAddressFromUInt(UInt32 ipAddr)
        {
            return Utility.IPAddressFromUInt(ipAddr);
        }

        /// <summary>
        /// Unsubcribes all event handlers. This is useful for forcing garbage
        /// collection on instances of this class.
        /// </summary>
        internal void UnsubscribeAllEventHandlers()
        {
            // Dropping the delegates releases this host's references to its subscribers. Later
            // raise_ calls then do nothing until handlers are added again.
            _hostStatusChanged = null;
            _hostStatisticsChanged = null;
            _hostParametersChanged = null;
        }

        // ------------------
        // PUBLIC PROPERTIES
        // ------------------

        /// <summary>
        /// Gets the unique 32bit protocol-address of the host represented by this instance.
        /// </summary>
        internal UInt32 HostID
        {
            get
            {
                return _hostId;
            }
        }



        /// <summary>
        /// Gets the address of the host represented by this instance
        /// </summary>
        public virtual IPAddress Address
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                // The writability check comes first, so a read-only host keeps its old address.
                EnsureWritable();
                // A new address changes where this host sorts in CompareTo, but not Equals or
                // GetHashCode, which use HostID only.
                _ipAddress = value;
            }
        }

        /// <summary>
        /// Gets the status of the host represented by this instance.
        /// </summary>
        /// <value>
        /// The current status of the host.
        /// </value>
        public virtual HostStatus Status
        {
            get
            {
                return _status;
            }
        }

        /// <summary>
        /// Gets whether this instance represents the localhost.
        /// </summary>
        /// <value>
        /// Boolean value true if the IPAddress value points to the localhost, 
        /// false otherwise.
        /// </value>
        public virtual Boolean IsLocal
        {
            // Marshals the bool as a single byte to unmanaged callers instead of the default
            // 4-byte BOOL.
            [return:MarshalAs(UnmanagedType.U1)]
            get
            {
                return _isLocal;
            }
        }
        
        /// <summary>
        /// Returns the string representation of this IPAddress
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Requires Address to be set; a null address throws here.
            return Address.ToString();
        }

        // IComparable implementation

        /// <summary>
        /// Compares two hosts by their addresses.
        /// </summary>
        /// <param name="obj">Another Host</param>
        /// <returns></returns>
        /// <remarks>
        /// This method implements the IComparable interface which is required for
        /// sorting IHosts.
        /// </remarks>
        public virtual int CompareTo(Object obj)
        {
            // Any host sorts after null, following the IComparable convention.
            if (obj == null)
            {
                return 1;
            }
            // Ordering is by address while equality is by HostID, so two hosts can compare as 0
            // without being Equal. A non-Host argument throws InvalidCastException.
            return ipComparer.Compare(Address, ((Host) obj).Address);
        }

        /// <summary>
        /// Indicates whether the specified Object is equal to the current Object.
        /// </summary>
        /// <param name="obj">
        /// The Object to compare with the current Object.
        /// </param>
        /// <returns>
        /// Returns true if the specified Object is a Host with the same host ID; 
        /// otherwise, false.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Exact type match: an instance of a Host subclass is never equal to a Host, even with
            // the same HostID.
            if (obj.GetType() != typeof(Host))
            {
                return false;
            }

            // Address, status and parameters play no part; only the ID decides equality.
            return (((Host) obj).HostID == HostID);
        }

        /// <summary>
        /// Gets the HashCode for a given host consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // In the default unchecked context, IDs above int.MaxValue wrap to negative hash
            // codes. Equal IDs still give equal hashes, which is all Equals requires.
            return (int)HostID;
        }

        /// <summary>
        /// Begins an asychronous request to query this host.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to be 
        /// invoked when the operation completes.
        /// </param>
        /// <param name="asyncState">
        /// An Object that contains state information for this asynchronous 
        /// request.
        /// </param>
        /// <exception cref="InvalidHostException">
        /// This IHost was not created correctly and HostID is uninitialized.
        /// </exception>
        /// <returns>An IAsyncResult that references the asynchronous request.</returns>
        public virtual IAsyncResult BeginRefresh(AsyncCallback callback, Object asyncState)
        {
            // callback and asyncState go to the management service untouched; only this host's ID
            // identifies the target.
            return ManagementServices.Instance.BeginGetHostInfo (HostID, callback, asyncState);
        }

        /// <summary>
        /// Updates the host.
        /// </summary>
        /// <exception cref="HostNotFoundException">
        /// The Ip address of this host is not known to the underlying 
        /// management service.
        /// </exception>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while updating this remote host.
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// The version of Host has been designated readonly during construction.
        /// </exception>
        /// <remarks>
        /// This method is for implementing the Sychronized factory pattern and is 
        /// identical to calling EndUpdate (BeginUpdate (null, null))
        /// </remarks>
        public virtual void Update ()
        {
            // Blocking form: read-only instances and service failures both throw from here.
            EndUpdate (BeginUpdate (null, null));
        }

        /// <summary>
        /// Starts client services operation on this host
        /// </summary>
        /// <exception cref="HostNotFoundException">
        /// The address of this host is not known to the underlying 
        /// management service.
        /// </exception>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while starting client services 
        /// on this host.
        /// </exception>
        /// <remarks>
        /// This method is for implementing the Sychronized factory pattern and is 
        /// identical to calling EndStart (BeginStart (null, null))
        /// </remarks>
        public virtual void Start ()
        {
            EndStart (BeginStart (null, null));
        }

        /// <summary>
        /// Begins an asynchronous reqeust to start client services operation 
        /// on this host
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to be invoked 
        /// when the operation completes.
        /// </param>
        /// <param name="asyncState">
        /// An Object that contains state information for this asynchronous 
        /// request.
        /// </param>
        /// <exception cref="InvalidHostException">
        /// This IHost was not created correctly and HostID is uninitialized.
        /// </exception>
        /// <returns>An IAsyncResult that references the asynchronous request.</returns>
        public virtual IAsyncResult BeginStart (
            AsyncCallback callback, Object asyncState)
        {
            // Start, Stop and RestartService share one command call and differ only in the command
            // code sent.
            return ManagementServices.Instance.BeginDoCommand (HostID, 
                (uint) Commands.HOST_START, callback, asyncState);
        }

        /// <summary>
        /// Ends an asynchronous reqeust to start client services operation 
        /// on this host
        /// </summary>
        /// <param name="asyncResult">
        /// The IAsyncResult returned by a call to BeginStart ()
        /// </param>
        /// <exception cref="HostNotFoundException">
        /// The address of this host is not known to the underlying 
        /// management service.
        /// </exception>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while starting client services 
        /// on this host.
        /// </exception>
        public virtual void EndStart (IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand (asyncResult);
        }

        /// <summary>
        /// Stops client services operation on this host.
        /// </summary>
        /// <exception cref="HostNotFoundException">
        /// The address of this host is not known to the underlying 
        /// management service.
        /// </exception>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while stopping client 
        /// services on this host.
        /// </exception>
        /// <remarks>
        /// This method is for implementing the Sychronized factory pattern and 
        /// is identical to calling EndStop (BeginStop (null, null)).
        /// </remarks>
        public virtual void Stop()
        {
            EndStop(BeginStop(null, null));
        }

        /// <summary>
        /// Begins and asynchronous request to stop client services operation
        /// on this host.
        /// </summary>
        /// <exception cref="InvalidHostException">
        /// This IHost was not created correctly and HostID is uninitialized.
        /// </exception>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to be invoked
        /// when the operation completes.
        /// </param>
        /// <param name="asyncState">
        /// An object that contains state information for this asynchronous 
        /// request.
        /// </param>
        /// <returns>An IAsyncResult that references the asynchronous request.</returns>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while stopping client 
        /// services on this host.
        /// </exception>
        public virtual IAsyncResult BeginStop(AsyncCallback callback, Object asyncState)
        {
            return ManagementServices.Instance.BeginDoCommand(HostID, 
                (uint) Commands.HOST_STOP, callback, asyncState);
        }

        /// <summary>
        /// Ends an asynchronous request to stop client services operation on this host.
        /// </summary>
        /// <param name="asyncResult">
        /// The IAsyncResult returned by a call to BeginStop.
        /// </param>
        /// <exception cref="HostNotFoundException">
        /// The address of this host is not known to the underlying 
        /// management service.
        /// </exception>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while stopping client 
        /// services on this host.
        /// </exception>
        public virtual void EndStop(IAsyncResult asyncResult)
        {
            // The command is ended first, so a failed stop throws before the local status is
            // touched.
            ManagementServices.Instance.EndDoCommand(asyncResult);
            
            // Force the host status == leaving even if the local host's controller 
            // is behind
            Monitor.Enter (this);
            // Locking this is the same lock the Synchronized event accessors take, so status
            // changes here are serialized with handler add/remove.
            try
            {
                // Only Active moves to Leaving; any other status, such as one already reported by
                // the controller, is left as it is.
                if (Status == HostStatus.Active)
                    SetStatus (HostStatus.Leaving);
            }
            finally
            {
                // Released in finally so an exception thrown inside SetStatus cannot leave the
                // host locked.
                Monitor.Exit (this);
            }
        }

        /// <summary>
        /// Synchronous version of BeginRestartService and EndRestartService
        /// </summary>
        /// <exception cref="HostNotFoundException">
        /// The address of this host is not known to the underlying 
        /// management service.
        /// </exception>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while attempting to initiate 
        /// or query the status of the client services restart operation.
        /// </exception>
        public virtual void RestartService()
        {
            EndRestartService(BeginRestartService(null, null));
        }

        /// <summary>
        /// Begins an asynchronous request to restart client services on 
        /// this host.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method that receives 
        /// notification when the asynchronous operation completes.
        /// </param>
        /// <param name="asyncState">
        /// An Object that contains state information for this asynchronous 
        /// request.
        /// </param>
        /// <exception cref="InvalidHostException">
        /// This IHost was not created correctly and HostID is uninitialized.
        /// </exception>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while attempting to initiate 
        /// the client services restart operation.
        /// </exception>
        public virtual IAsyncResult BeginRestartService(AsyncCallback callback, Object asyncState)
        {
            // Restart is sent as the reset command code.
            return ManagementServices.Instance.BeginDoCommand (HostID, 
                (uint) Commands.HOST_RESET, callback, asyncState);
        }

        /// <summary>
        /// Ends an asynchronous request to reset host operation on this host.
        /// </summary>
        /// <param name="asyncResult">
        /// The IAsyncResult returned by a call to BeginRestartService
        /// </param>
        /// <exception cref="HostNotFoundException">
        /// The address of this host is not known to the underlying 
        /// management service.
        /// </exception>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while resetting the host.
        /// </exception>
        public virtual void EndRestartService(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand(asyncResult);
        }

        /// <summary>
        /// Returns the object memory used by the host's object DB in megabytes.
        /// </summary>
        public virtual uint ObjectMemoryMegabytes
        {
            // Rounds up, so any nonzero remainder counts as a whole megabyte: 1025 KB gives 2,
            // 1024 KB gives 1, and 0 KB gives 0.
            get
            {
                // Fractional megabytes round up to the next whole Megabyte.
                return (uint) Math.Ceiling(ObjectMemoryKBytes / 1024.0);
            }
        }

        // --------
        // EVENTS
        // --------

        /// <summary>
        /// This event is fired anytime the host status changes.
        /// </summary>
        public virtual event HostChangedEventHandler HostStatusChanged
        {
            // Synchronized on an instance accessor locks this, so concurrent add/remove calls
            // cannot lose each other's updates.
            [MethodImpl (MethodImplOptions.Synchronized)]
            add
            {
                // Combine returns a new delegate and treats a null field as empty. The field is
                // replaced, never mutated, which lets raise_ methods invoke a snapshot without the
                // lock.
                _hostStatusChanged = (HostChangedEventHandler) 
                    Delegate.Combine (_hostStatusChanged, value);
            }
            [MethodImpl (MethodImplOptions.Synchronized)]
            remove
            {
                // Removing a handler that was never added leaves the list unchanged; removing the
                // last one sets the field to null.
                _hostStatusChanged = (HostChangedEventHandler) 
                    Delegate.Remove (_hostStatusChanged, value);
            }
        }

        /// <summary>
        /// Raise the HostStatusChanged event with the given IHost as an argument.
        /// </summary>
        protected void raise_HostStatusChanged(IHost host)
        {
            // The local copy keeps a concurrent remove that nulls the field between the check and
            // the call from causing a NullReferenceException.
            HostChangedEventHandler eventDelegate = _hostStatusChanged;
            if (eventDelegate != null)
            {
                // Handlers run on the raising thread outside any lock; an exception from one
                // handler stops the ones after it.
                eventDelegate.Invoke(host);
            }
        }



        /// <summary>
        /// This event is fired anytime any of the statistics this host
        /// are reset or updated.
        /// </summary>
        public virtual event HostChangedEventHandler HostStatisticsChanged
        {
            [MethodImpl (MethodImplOptions.Synchronized)]
            add
            {
                _hostStatisticsChanged = (HostChangedEventHandler) 
                    Delegate.Combine (_hostStatisticsChanged, value);
            }
            [MethodImpl (MethodImplOptions.Synchronized)]
            remove
            {
                _hostStatisticsChanged = (HostChangedEventHandler) 
                    Delegate.Remove (_hostStatisticsChanged, value);
            }
        }

        /// <summary>
        /// Raise the HostStatisticsChanged event with the given IHost as an argument.
        /// </summary>
        protected void raise_HostStatisticsChanged(IHost host)
        {
            // A snapshot is taken for the same reason as in raise_HostStatusChanged.
            HostChangedEventHandler eventDelegate = _hostStatisticsChanged;
            if (eventDelegate != null)
            {
                eventDelegate.Invoke(host);
            }
        }

        /// <summary>
        /// This event is fired anytime the host configuration changes.
        /// </summary>
        public virtual event HostChangedEventHandler HostParametersChanged
        {
            [MethodImpl (MethodImplOptions.Synchronized)]
            add
            {
                _hostParametersChanged = (HostChangedEventHandler) 
                    Delegate.Combine (_hostParametersChanged, value);
            }
            [MethodImpl (MethodImplOptions.Synchronized)]
            remove
            {
                _hostParametersChanged = (HostChangedEventHandler) 
                    Delegate.Remove (_hostParametersChanged, value);
            }
        }

        /// <summary>
        /// Raise the HostParametersChanged event with the given IHost as an argument.
        /// </summary>
        protected void raise_HostParametersChanged(IHost host)
        {
            // A snapshot is taken for the same reason as in raise_HostStatusChanged.
            HostChangedEventHandler eventDelegate = _hostParametersChanged;
            if(eventDelegate != null)
            {
                eventDelegate.Invoke(host);
            }
        }
    }
}
