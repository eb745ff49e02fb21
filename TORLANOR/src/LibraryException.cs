using System;

namespace TORLANOR
{
    /// <summary>
    /// Thrown by the PalmProbe calls when the probe library has not been opened.
    /// </summary>
    public class LibraryException : Exception
    {
        public LibraryException(string message)
            : base(message)
        {
        }
    }
}
