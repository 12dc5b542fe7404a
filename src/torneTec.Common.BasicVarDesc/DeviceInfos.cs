/*
 * Declares a COM-imported collection interface whose Count and Item(index) give IVDDeviceInfo
 * objects through fixed dispatch IDs.
 */
using System;
using System.Runtime.InteropServices;

namespace torneTec.Common.BasicVarDesc
{
    [Guid("8D2A6E13-4F7B-4C9A-B1E0-2A3B4C5D6E77")]
    [ComImport]
    public interface DeviceInfos : IVDBase
    {
        int Count
        {
            [DispId(0x60070000)]
            get;
        }

        [DispId(0x60070001)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IVDDeviceInfo Item([In] int index);
    }
}
