using System;
using System.Globalization;
using System.Text;
using TORLANOR.LargeButtonListBoxExtender;

namespace TORLANOR.ThermaPalm
{
    /// <summary>Handles the Labels</summary>
    [CLSCompliant(false)]
    public class Labels : TransferItemsBase, IComparable<Labels>
    {
        /// <summary>
        /// Limits are compared directly with SavedReading.ReadingInC, so they are in Celsius. A
        /// reading equal to either limit counts as a failure.
        /// </summary>
        private string _Label;
        /// <summary>
        /// No order is enforced between the limits. If LowLimit is at or above HighLimit, every
        /// reading judged against this label fails.
        /// </summary>
        private decimal _HighLimit;
        private decimal _LowLimit;

        /// <summary>Default Constructor, sets the Type field</summary>
        public Labels()
        {
            this.Type = TransferItemsType.Labels;
        }

        /// <summary>What is the string that is printed for this label</summary>
        public string Label
        {
            get
            {
                return _Label;
            }
            // Rejecting '|' keeps the label text a single field, so the line splits into six
            // parts.
            set
            {
                //null check the values
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                //Make sure that the string is valid
                if (value.IndexOf('|') != -1)
                {
                    throw new ArgumentException("Set Value can't contain the '|' character", "value");
                }

                //Asign the variable
                _Label = value;                
            }
        }

        /// <summary>What's the maximum limit for this set of readings</summary>
        public decimal HighLimit
        {
            get
            {
                return _HighLimit;
            }
            set
            {
                _HighLimit = value;
            }
        }

        /// <summary>What's the minimum limit for this set of readings</summary>
        public decimal LowLimit
        {
            get
            {
                return _LowLimit;
            }
            set
            {
                _LowLimit = value;
            }
        }

        public override string ToString()
        {
            return Label;
        }

        /// <summary>Creates a valid delimited string from this object</summary>
        /// <returns>The valid delimited string</returns>
        public override string Serialize()
        {
            // Version 2 writes the limits as decimal text. After the base fields the layout is
            // label|high|low.
            StringBuilder result = new StringBuilder();

            //Make sure that the Version is correct and that we are not pointing to the previous versions
            base.Version = 2;

            //get the delimited line from the parent
            result.Append(base.Serialize());
            result.Append("|");

            //append this objects variables
            result.Append(this.Label);
            result.Append("|");
            // Invariant culture makes the separator always '.', whatever the device locale.
            // DeSerialize parses the same way.
            result.Append(this.HighLimit.ToString(CultureInfo.InvariantCulture));
            result.Append("|");
            result.Append(this.LowLimit.ToString(CultureInfo.InvariantCulture));

            //Return
            return result.ToString();
        }

        /// <summary>Transforms a delimited string to this objects variables</summary>
        /// <param name="value">Delimited string that is to be transformed into this object</param>
        public override void DeSerialize(string value)
        {
            //Null check value
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            //Allow the parent class to deserialize first
            base.DeSerialize (value);

            //make sure that the value is correct
            if (this.Type != TransferItemsType.Labels)
            {
                throw new ArgumentException("Value was not a saved reading", "value");            
            }

            //Split the value passed in into its component parts
            string[] parsed = value.Split(new char[] { '|' });

            //Step carefully based on the version
            switch (this.Version)
            {
                case 1:
                    // Three base fields plus the label, high limit and low limit.
                    if (parsed.GetLength(0) != 6)
                    {
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    }

                    this.Label = parsed[3];
                    // Version 1 limits are read as double and converted, so they are rounded to 15
                    // significant digits. Version 2 keeps them exact.
                    this.HighLimit = Convert.ToDecimal(double.Parse(parsed[4], CultureInfo.InvariantCulture));
                    this.LowLimit = Convert.ToDecimal(double.Parse(parsed[5], CultureInfo.InvariantCulture));
                    break;
                case 2:
                    if (parsed.GetLength(0) != 6)
                    {
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    }

                    this.Label = parsed[3];
                    this.HighLimit = decimal.Parse(parsed[4], CultureInfo.InvariantCulture);
                    this.LowLimit = decimal.Parse(parsed[5], CultureInfo.InvariantCulture);
                    break;

                default:
                    throw new ArgumentException("Version of this object is not valid");
            }
        }

        #region IComparable<Labels> Members

        /// <summary>
        /// Orders by label text using culture-sensitive comparison. this.Label and other must not
        /// be null.
        /// </summary>
        int IComparable<Labels>.CompareTo(Labels other)
        {
            return this.Label.CompareTo(other.Label);
        }

        #endregion

        /// <summary>Implicit conversion to the ListItem Object</summary>
        /// <param name="value">value</param>
        /// <returns>ListItem</returns>
        public static implicit operator ListItem(Labels value)
        {
            //Null check value
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // Tag keeps the label object so the selected entry maps back to it.
            ListItem result = new ListItem(value.ToString());
            result.Tag = value;
            return result;
        }
    }
}
