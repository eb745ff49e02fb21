using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TORLANOR.LargeButtonListBoxExtender;

namespace TORLANOR.ThermaPalm
{
    /// <summary>Contains the Data for a Saved reading</summary>
    [CLSCompliant(false)]
    public class SavedReading : TransferItemsBase, IComparable<SavedReading>
    {                                                        
        /// <summary>
        /// Decimal places used for display only. A value of 2 shows two places and 1 shows one
        /// place. Any other value, including 0, a negative or one above 2, shows a whole number. It
        /// is written as the last field of the line.
        /// </summary>
        private int _noDPCaptured;

        private DateTime _ReadingOccurredAt;
        /// <summary>
        /// Always held in Celsius. ConvertToUnits converts to the chosen units only when text is built,
        /// so changing the units setting never alters stored data.
        /// </summary>
        private decimal _ReadingInC;

        private uint _Label;
        private uint _User;
        private string _Note;

        /// <summary>Default constructor, sets the Type field</summary>
        public SavedReading()
        {
            this.Type = TransferItemsType.SavedReading;
        }

        /// <summary>How many Decimal places was the temperature captured in How many Decimal places should we display (Should be 0..2)</summary>
        public int CapturedInDP
        {
            get
            {
                return _noDPCaptured;
            }
            set
            {
                _noDPCaptured = value;
            }
        }

        /// <summary>When did this reading occur</summary>
        public DateTime ReadingOccurredAt
        {
            get
            {
                return _ReadingOccurredAt;
            }
            set
            {
                _ReadingOccurredAt = value;
            }
        }

        /// <summary>What was the reading?</summary>
        public decimal ReadingInC
        {
            get
            {
                return _ReadingInC;
            }
            set
            {
                _ReadingInC = value;
            }
        }

        /// <summary>What label was this reading taken with?</summary>
        public uint Label
        {
            get
            {
                return _Label;
            }
            set
            {
                _Label = value;
            }
        }

        /// <summary>What user took this reading?</summary>
        public uint User
        {
            get
            {
                return _User;
            }
            set
            {
                _User = value;
            }
        }

        /// <summary>What note was given with this reading</summary>
        public string Note
        {
            get
            {
                return _Note;
            }
            set
            {
                _Note = value;
            }
        }

        /// <summary>
        /// List text is the pass/fail flag, short date, short time, the temperature in the current
        /// units, then the label text if the label is found. Date and time follow the device
        /// culture, unlike the serialised line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            result.Append(this.PassOrFail);
            result.Append(" ");
            result.Append(this.ReadingOccurredAt.ToShortDateString());
            result.Append(" ");
            result.Append(this.ReadingOccurredAt.ToShortTimeString());
            result.Append(" ");
            result.Append(this.ConvertToUnits(this.ReadingInC));
            result.Append(" ");

            IDictionary<int, Labels> labels = new TPBPDictionary<Labels>();
            object currentlabel = labels[(int)this.Label];
            if (currentlabel != null)
            {
                result.Append(currentlabel.ToString());
            }

            return result.ToString();
        }

        /// <summary>
        /// Gives "F" when Label has no matching entry. It also gives "F" when the reading touches
        /// or passes either limit. With LowLimit 2 and HighLimit 8, readings 2.00 and 8.00 fail,
        /// while 2.01 and 7.99 pass.
        /// </summary>
        private string PassOrFail
        {
            get
            {
                IDictionary<int, Labels> labels = new TPBPDictionary<Labels>();
                if (labels != null)
                {
                    if (labels.ContainsKey((int)this.Label))
                    {
                        Labels temp = labels[(int)this.Label];

                        if ((this.ReadingInC >= temp.HighLimit) || (this.ReadingInC <= temp.LowLimit))
                        {
                            return "F";
                        }
                        else
                        {
                            return "P";
                        }
                    }
                    else
                    {
                        return "F";
                    }
                }
                else
                {
                    return "F";
                }
            }
        }

        /// <summary>
        /// Units are read from Settings on every call, so the text follows the current setting. Any
        /// units value other than Celcius or Farenheit is shown as Kelvin.
        /// </summary>
        private string ConvertToUnits(decimal value)
        {
            if (this.CapturedInDP == 2)
            {
                if (Settings.Units == InstrumentForm.ReadingUnitsType.Celcius)
                {
                    return value.ToString("##0.00", CultureInfo.InvariantCulture) + "°C";
                }
                else if (Settings.Units == InstrumentForm.ReadingUnitsType.Farenheit)
                {
                    // Exact in decimal: 37.00 gives 98.60°F and -40 gives -40.00°F.
                    decimal temp = (((new decimal(9) * value) / new decimal(5)) + new decimal(32));
                    return temp.ToString("##0.00", CultureInfo.InvariantCulture) + "°F";
                }
                else
                {
                    // 21.00 gives "294.15K".
                    decimal temp = value + new decimal(273.15);
                    return temp.ToString("##0.00", CultureInfo.InvariantCulture) + "K";
                }
            }
            else if (this.CapturedInDP == 1)
            {
                if (Settings.Units == InstrumentForm.ReadingUnitsType.Celcius)
                {
                    return value.ToString("##0.0", CultureInfo.InvariantCulture) + "°C";
                }
                else if (Settings.Units == InstrumentForm.ReadingUnitsType.Farenheit)
                {
                    decimal temp = (((new decimal(9) * value) / new decimal(5)) + new decimal(32));
                    return temp.ToString("##0.0", CultureInfo.InvariantCulture) + "°F";
                }
                else
                {
                    decimal temp = value + new decimal(273.15);
                    return temp.ToString("##0.0", CultureInfo.InvariantCulture) + "K";
                }
            }
            else
            {
                if (Settings.Units == InstrumentForm.ReadingUnitsType.Celcius)
                {
                    // The '0' before the point keeps one integer digit, so 0.5 with two places
                    // shows "0.50°C" and a reading that rounds to 0 shows "0°C".
                    return value.ToString("##0", CultureInfo.InvariantCulture) + "°C";
                }
                else if (Settings.Units == InstrumentForm.ReadingUnitsType.Farenheit)
                {
                    decimal temp = (((new decimal(9) * value) / new decimal(5)) + new decimal(32));
                    return temp.ToString("##0", CultureInfo.InvariantCulture) + "°F";
                }
                else
                {
                    decimal temp = value + new decimal(273.15);
                    return temp.ToString("##0", CultureInfo.InvariantCulture) + "K";
                }
            }
        }

        /// <summary>Creates a valid delimited string from this object</summary>
        /// <returns>The valid delimited string</returns>
        public override string Serialize()
        {
            // Version is forced to 2 so the reading is always written as decimal text. After the
            // base fields the layout is time|reading|label|user|note|places, nine fields in all,
            // and DeSerialize relies on that count.
            StringBuilder result = new StringBuilder();

            //Make sure that the Version is correct and that we are not pointing to the previous versions
            base.Version = 2;

            //get the delimited line from the parent
            result.Append(base.Serialize());
            result.Append("|");

            // The invariant format keeps whole seconds only, so fractions of a second are lost on
            // the round trip.
            result.Append(this.ReadingOccurredAt.ToString(CultureInfo.InvariantCulture));
            result.Append("|");
            result.Append(this.ReadingInC.ToString(CultureInfo.InvariantCulture));
            result.Append("|");
            result.Append(this.Label.ToString(CultureInfo.InvariantCulture));
            result.Append("|");
            result.Append(this.User.ToString(CultureInfo.InvariantCulture));
            result.Append("|");
            // Note must hold no '|' for the line to read back, as DeSerialize demands exactly nine
            // fields.
            // A reading given no note (null) is written with an empty one.
            result.Append(this.Note);
            result.Append("|");
            result.Append(this._noDPCaptured.ToString(CultureInfo.InvariantCulture));

            //return result.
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

            //Let the parent handle the rest of the string
            base.DeSerialize(value);

            //make sure that this is the exact same type of string
            if (this.Type != TransferItemsType.SavedReading)
            {
                // Type and Version are set by base.DeSerialize, so these checks must follow it.
                throw new ArgumentException("Value was not a saved reading", "value");
            }

            //Split it up into its component parts
            string[] temp = value.Split(new char[] { '|' });

            //Step carefully though based on what version it is
            switch (Version)
            {
                case 1:
                    // Three base fields plus six of this class. A line with any other count is
                    // rejected before anything is assigned.
                    if(temp.GetLength(0) != 9)
                    {
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    }

                    // A parse failure part way through throws with the earlier fields of this
                    // object already overwritten.
                    this.ReadingOccurredAt = DateTime.Parse(temp[3], CultureInfo.InvariantCulture);
                    // Version 1 text is read as a double and converted, so it is rounded to 15
                    // significant digits. Version 2 parses decimal directly and keeps every digit.
                    this.ReadingInC = Convert.ToDecimal(double.Parse(temp[4], CultureInfo.InvariantCulture));
                    // NumberStyles.Any also accepts surrounding spaces and thousands separators,
                    // so "1,024" reads as 1024.
                    this.Label = uint.Parse(temp[5], NumberStyles.Any, CultureInfo.InvariantCulture);
                    this.User = uint.Parse(temp[6], NumberStyles.Any, CultureInfo.InvariantCulture);
                    this.Note = temp[7];
                    this._noDPCaptured = int.Parse(temp[8], CultureInfo.InvariantCulture);
                    break;

                case 2:
                    if (temp.GetLength(0) != 9)
                    {
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    }

                    this.ReadingOccurredAt = DateTime.Parse(temp[3], CultureInfo.InvariantCulture);
                    this.ReadingInC = decimal.Parse(temp[4], CultureInfo.InvariantCulture);
                    this.Label = uint.Parse(temp[5], NumberStyles.Any, CultureInfo.InvariantCulture);
                    this.User = uint.Parse(temp[6], NumberStyles.Any, CultureInfo.InvariantCulture);
                    this.Note = temp[7];
                    this._noDPCaptured = int.Parse(temp[8], CultureInfo.InvariantCulture);
                    break;

                default:
                    // Base fields have already been read when this throws.
                    throw new ArgumentException("Version of this object is not valid");
            }
        }

        /// <summary>Creates an instance of the ListItem class according to this object</summary>
        /// <param name="value">The object that we should base the listitem on</param>
        /// <returns>A item that can go into a list</returns>
        public static implicit operator ListItem(SavedReading value)
        {
            //Null check value
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // Tag keeps the reading so the selected list entry can be mapped back to it.
            ListItem result = new ListItem(value.ToString());
            result.Tag = value;
            return result;
        }

        #region IComparable<SavedReading> Members

        int IComparable<SavedReading>.CompareTo(SavedReading other)
        {
            // Negated so that sorting puts the newest reading first. other must not be null.
            return (-1 * this.ReadingOccurredAt.CompareTo(other.ReadingOccurredAt));
        }

        #endregion
    }
}
