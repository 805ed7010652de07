/*
 * Unpacks the 32-bit version number reported by the native management interop into a
 * System.Version, reading it afresh on each access.
 */
using System;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Gets version information of the management library.
    /// </summary>
    public class Library
    {
        /// <summary>
        /// Converts a packed version number to a System.Version.
        /// </summary>
        /// <param name="version">unsigned long integer type.</param>
        /// <returns>System.Version</returns>
        internal static Version VersionFromULONG(UInt32 version)
        {
            // Fields are packed low bits first: major in bits 0-3, minor in bits 4-7, bug in bits
            // 8-15 and sub-bug in bits 16-31.
            const UInt32 majorVersionMask = 0xfu;
            const UInt32 minorVersionMask = 0xfu;
            const UInt32 bugVersionMask = 0xffu;
            const UInt32 subBugVersionMask = 0xffffu;
            const UInt32 majorVersionBitsShift = 0;
            const UInt32 minorVersionBitsShift = 4;
            const UInt32 bugVersionBitsShift = 8;
            const UInt32 subBugVersionBitsShift = 16;

            // Example: 0x00020312 gives major 2, minor 1, bug 3 and sub-bug 2, which becomes
            // Version 2.1.3.2.
            UInt32 majorVersion =
                (version >> (int)majorVersionBitsShift) & majorVersionMask;
            UInt32 minorVersion =
                (version >> (int)minorVersionBitsShift) & minorVersionMask;
            UInt32 bugVersion =
                (version >> (int)bugVersionBitsShift) & bugVersionMask;
            UInt32 subBugVersion =
                (version >> (int)subBugVersionBitsShift) & subBugVersionMask;

            // No field exceeds 0xffff, so the int casts stay non-negative and the Version
            // constructor accepts them.
            return new Version(
                (int)majorVersion,
                (int)minorVersion,
                (int)bugVersion,
                (int)subBugVersion);
        }

        /// <summary>
        /// Version of the management library: 
        /// </summary>
        public static Version Version
        {
            get
            {
                // Nothing is cached, so each read calls the native library again.
                return VersionFromULONG(CLIMGT_Interop.Climgt_get_version());
            }
        }
    }   
}
