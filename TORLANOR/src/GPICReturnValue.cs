namespace TORLANOR
{
    /// <summary>
    /// Holds the probe input names and the selected input.
    /// </summary>
    public class GPICReturnValue
    {
        public string Input1Name;
        public string Input2Name;
        /// <summary>
        /// The input currently selected on the probe.
        /// </summary>
        public int selectedInput;
    }
}
