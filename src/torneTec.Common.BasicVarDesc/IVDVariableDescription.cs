/*
 * Declares a read-only COM interface that exposes a variable description's info object and its
 * device list, both returned as COM interface pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace torneTec.Common.BasicVarDesc
{
    [Guid("7BEE4EB6-89B0-4547-AC62-009C861BEC08")]
    [ComImport]
    public interface IVDVariableDescription : IVDBase
    {
        /// <summary>
        /// Members follow the COM vtable order, so reordering them would make calls land on the
        /// wrong slot.
        /// </summary>
        IVDVariableDescriptionInfo Information
        {
            [DispId(0x60070000)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        DeviceInfos DeviceInfos
        {
            [DispId(0x60070001)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
