/*
 * Declares the COM interface for a variable description's info: a settable name string and a
 * read-only collection of metadata entries.
 */
using System;
using System.Runtime.InteropServices;

namespace torneTec.Common.BasicVarDesc
{
    [ComImport]
    [Guid("AF061CDB-E5A0-4F0B-AC27-180F7FF96F8A")]
    public interface IVDVariableDescriptionInfo : IVDBase
    {
        string Name
        {
            // BStr marshalling converts between .NET strings and COM BSTRs in both directions.
            [DispId(0x6007000E)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(0x6007000E)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Only a getter is declared, so .NET callers can read the collection object but cannot
        /// replace it.
        /// </summary>
        MetaInformations MetaInformations
        {
            [DispId(0x6007001B)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
