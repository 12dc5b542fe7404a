/*
 * Declares a COM interface for a named metadata entry whose value crosses the boundary as a
 * VARIANT. Callers read and write both properties on an existing COM object.
 */
using System;
using System.Runtime.InteropServices;

namespace torneTec.Common.BasicVarDesc
{
    [Guid("97DD7D66-4FC6-4ED1-983A-BBC42B81CF28")]
    [ComImport]
    public interface IVDMetaInformation : IVDBase
    {
        string Name
        {
            [DispId(0x60070004)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // The setter reuses the getter's DispId, as COM property get and put pairs share one
            // dispatch ID.
            [DispId(0x60070004)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        object Value
        {
            // UnmanagedType.Struct marshals the object as a VARIANT, so it can carry any type a
            // VARIANT holds.
            [DispId(0x60070006)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(0x60070006)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
