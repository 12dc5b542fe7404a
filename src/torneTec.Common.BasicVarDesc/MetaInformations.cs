/*
 * Declares a COM-imported interface with no members of its own beyond IVDBase and IEnumerable.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace torneTec.Common.BasicVarDesc
{
    [Guid("5B1F7C24-2E8A-4D63-A0B9-7E4C1D2F3A55")]
    [ComImport]
    public interface MetaInformations : IVDBase, IEnumerable
    {
    }
}
