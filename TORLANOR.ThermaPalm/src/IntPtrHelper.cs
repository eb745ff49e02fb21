using System;

namespace TORLANOR.ThermaPalm
{
    /// <summary>Extension Methods for IntPtrs</summary>
    internal static class IntPtrHelper
    {
        /// <summary>Offsets an IntPtr by a number of bytes in a 32 or 64 bit environment.</summary>
        /// <param name="value">IntPtr to offset</param>
        /// <param name="offset">Number of bytes to offset by</param>
        public static IntPtr Offset(this IntPtr value, int offset)
        {
            // Converts through the integer type matching the pointer width so 64-bit addresses are
            // not cut to 32 bits.
            if (IntPtr.Size == 4)
            {
                return new IntPtr(value.ToInt32() + offset);
            }
            else if (IntPtr.Size == 8)
            {
                return new IntPtr(value.ToInt64() + offset);
            }
            else
            {
                // Any other pointer size yields IntPtr.Zero rather than an offset address.
                return IntPtr.Zero;
            }
        } // method : Offset
    } // class: IntPtrHelper
}
