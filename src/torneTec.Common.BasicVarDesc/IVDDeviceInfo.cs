/*
 * Declares a COM-imported interface whose TypeName getter comes back marshalled as a BSTR through
 * a fixed dispatch ID.
 */
using System;
using System.Runtime.InteropServices;

namespace torneTec.Common.BasicVarDesc
{
    [Guid("A7C3E5F1-9B2D-4E6A-8C40-1F2E3D4C5B99")]
    [ComImport]
    public interface IVDDeviceInfo : IVDBase
    {
        string TypeName
        {
            [DispId(0x60070002)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
