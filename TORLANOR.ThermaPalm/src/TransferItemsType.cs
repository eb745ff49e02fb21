using System.Linq;



namespace TORLANOR.ThermaPalm
{
    /// <summary>
    /// Kinds of items in a transfer. The type is uint based, and Unknown is zero, so an unset value
    /// reads as Unknown.
    /// </summary>
    public enum TransferItemsType : uint
    {
        /// <summary>
        /// It's a mystery.
        /// </summary>
        Unknown,
        /// <summary>
        /// Transferring measurements from Speed Pro to the Poc
        /// </summary>
        SavedReading,
        /// <summary>
        /// Additional users, 
        /// </summary>
        Users,
        /// <summary>
        /// New labels for instruments, 
        /// </summary>
        Labels,
        /// <summary>
        /// maybe to attach notes to instruments in future
        /// </summary>
        Notes,
        
    };
}
