/*
 * Lets a type expose its native window handle for platform calls.
 */
using System;

namespace TORLANOR.LargeButtonListBoxExtender {
    public interface IWin32Window
    {
        IntPtr Handle { get; }
    }
}
