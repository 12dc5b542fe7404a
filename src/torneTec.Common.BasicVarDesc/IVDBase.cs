/*
 * Declares an empty COM-imported base interface that the other interfaces here derive from.
 */
using System;
using System.Runtime.InteropServices;

namespace torneTec.Common.BasicVarDesc
{
    [Guid("3C4E9F52-7A1D-4B8E-9F21-5D6A0B7C8E11")]
    [ComImport]
    public interface IVDBase
    {
    }
}
