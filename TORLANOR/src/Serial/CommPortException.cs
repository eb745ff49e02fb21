/*
 * Defines an exception type whose only content is the message passed in.
 */
using System;

namespace TORLANOR.Serial
{
    
    class CommPortException : Exception
    {
        public CommPortException(string desc)
            : base(desc)
        {
        }
    }
}
