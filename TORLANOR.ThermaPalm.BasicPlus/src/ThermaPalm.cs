/*
 * Data records that each travel as a single pipe-delimited string: a saved temperature reading, an
 * operator name, a note, and a label with high and low limits. Each record is built on
 * TransferItemsBase and tagged with its own TransferItemsType in its constructor. Serialize sets
 * the record's version, writes the base part, and appends "|" plus the record's own fields.
 * DeSerialize runs the base part first, rejects a wrong Type, splits on '|', and reads its own
 * fields from index 3 on, with a field count fixed per version. Operators, Notes and Labels sort
 * by their text through StringLogicalComparer, and their text setters reject '|' so a value cannot
 * add fields to the record.
 */
using System;
using System.Globalization;
using System.Text;
using ns;

namespace TORLANOR.ThermaPalm.BasicPlus
{
    [System.CLSCompliant(false)]
    public class SavedReading : TransferItemsBase
    {

        /// <summary>
        /// Number of decimal places the reading was captured with. It is written as the last
        /// serialized field.
        /// </summary>
        private int _noDPCaptured;
        private DateTime _ReadingOccurredAt;
        private decimal _ReadingInC;
        private uint _Label;
        private uint _User;
        private string _Note;

        public SavedReading()
        {
            Type = TransferItemsType.SavedReading;
        }

        public int CapturedInDP
        {
            get { return _noDPCaptured; }
            set { _noDPCaptured = value; }
        }

        public DateTime ReadingOccurredAt
        {
            get { return _ReadingOccurredAt; }
            set { _ReadingOccurredAt = value; }
        }

        public decimal ReadingInC
        {
            get { return _ReadingInC; }
            set { _ReadingInC = value; }
        }

        public uint Label
        {
            get { return _Label; }
            set { _Label = value; }
        }

        public uint User
        {
            get { return _User; }
            set { _User = value; }
        }

        public string Note
        {
            get { return _Note; }
            set { _Note = value; }
        }

        /// <summary>
        /// Produces date, time and ReadingInC as formatted by ConvertToF, each followed by a space,
        /// including the last.
        /// </summary>
        public override string ToString()
        {
            StringBuilder returnValue = new StringBuilder();
            returnValue.Append(ReadingOccurredAt.ToShortDateString());
            returnValue.Append(" ");
            returnValue.Append(ReadingOccurredAt.ToShortTimeString());
            returnValue.Append(" ");
            returnValue.Append(ConvertToF(ReadingInC));
            returnValue.Append(" ");

            return returnValue.ToString();
        }

        private string ConvertToF(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public override string Serialize()
        {
            StringBuilder returnValue = new StringBuilder();
            // Version 2 writes ReadingInC as a decimal string, while DeSerialize still accepts
            // version 1. After the base part the layout is |date|temp|label|user|note|dp, six
            // fields that make nine together with indices 0 to 2.
            version = 2;
            returnValue.Append(base.Serialize());

            returnValue.Append("|");
            // The date is written with the invariant culture and read back by DateTime.Parse with
            // the same culture, so the round trip does not depend on the machine's regional
            // settings.
            returnValue.Append(ReadingOccurredAt.ToString(CultureInfo.InvariantCulture));
            returnValue.Append("|");
            returnValue.Append(this.ReadingInC.ToString(CultureInfo.InvariantCulture));
            returnValue.Append("|");
            returnValue.Append(this.Label.ToString());
            returnValue.Append("|");
            returnValue.Append(this.User.ToString());
            returnValue.Append("|");
            returnValue.Append(this.Note.ToString());
            returnValue.Append("|");
            returnValue.Append(this._noDPCaptured.ToString());

            return returnValue.ToString();
        }

        public override void DeSerialize(string value)
        {
            string[] field;

            // base.DeSerialize must run first, because the Type and version checked below are read
            // after it.
            base.DeSerialize(value);
            if (Type != TransferItemsType.SavedReading)
                throw new ArgumentException("Value was not a saved reading", "value");

            field = value.Split('|');

            switch (version)
            {
                case 1:
                    // Both versions need exactly nine fields: three belong to the base part and
                    // six to this class. Any other count throws ArgumentException.
                    if (field.GetLength(0) != 9)
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    ReadingOccurredAt = DateTime.Parse(field[3], CultureInfo.InvariantCulture);
                    // Version 1 parses the temperature as a double and converts it to decimal, so
                    // "36.6" becomes 36.6m. Version 2 below parses straight to decimal and keeps
                    // every digit written.
                    ReadingInC = Convert.ToDecimal(Double.Parse(field[4], CultureInfo.InvariantCulture));
                    // Text that is not a number, or is out of range (such as a negative label),
                    // throws FormatException or OverflowException from Parse.
                    Label = UInt32.Parse(field[5]);
                    User = UInt32.Parse(field[6]);
                    Note = field[7];
                    _noDPCaptured = int.Parse(field[8]);
                    break;
                case 2:
                    if (field.GetLength(0) != 9)
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    ReadingOccurredAt = DateTime.Parse(field[3], CultureInfo.InvariantCulture);
                    ReadingInC = Decimal.Parse(field[4], CultureInfo.InvariantCulture);
                    Label = UInt32.Parse(field[5]);
                    User = UInt32.Parse(field[6]);
                    Note = field[7];
                    _noDPCaptured = int.Parse(field[8]);
                    break;
                default:
                    // Any version other than 1 or 2 is refused, so an unknown layout throws rather
                    // than being read with the wrong field meanings.
                    throw new ArgumentException("Version of this object is not valid");
            }
        }
    }

    [System.CLSCompliant(false)]
    public class Operators : TransferItemsBase, IComparable<Operators>
    {

        private string _Username;

        public Operators()
        {
            Type = TransferItemsType.Users;
        }

        public string Username
        {
            get { return _Username; }
            set
            {
                // The check runs on every set, including the one in DeSerialize, so '|' can never
                // enter a username. A null value makes IndexOf throw NullReferenceException.
                if (value.IndexOf('|') != -1)
                    throw new ArgumentException("Username can't have a '|' in it", "value");
                _Username = value;
            }
        }

        public override string ToString()
        {
            return Username;
        }

        public override string Serialize()
        {
            StringBuilder returnValue = new StringBuilder();

            // After the base part the layout is just |Username, so DeSerialize expects four fields
            // with the name at index 3.
            version = 1;
            returnValue.Append(base.Serialize());

            returnValue.Append("|");
            returnValue.Append(this.Username);

            return returnValue.ToString();
        }

        public override void DeSerialize(string value)
        {
            string[] field;

            base.DeSerialize(value);
            if (Type != TransferItemsType.Users)
                throw new ArgumentException("Value was not a saved reading", "value");

            field = value.Split('|');

            switch (version)
            {
                case 1:
                    if (field.GetLength(0) != 4)
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    Username = field[3];
                    break;
                default:
                    throw new ArgumentException("Version of this object is not valid");
            }
        }

        #region IComparable Members

        /// <summary>
        /// Explicit implementation, reachable through IComparable&lt;Operators&gt; (as List.Sort
        /// uses it) rather than as a public method. It compares the two usernames with
        /// StringLogicalComparer.Compare, and other must be non-null.
        /// </summary>
        int IComparable<Operators>.CompareTo(Operators other)
        {
            return StringLogicalComparer.Compare(Username, other.Username);
        }
        #endregion

    }

    [System.CLSCompliant(false)]
    public class Notes : TransferItemsBase, IComparable<Notes>
    {

        private string _Note;

        public Notes()
        {
            Type = TransferItemsType.Notes;
        }

        public string Note
        {
            get { return _Note; }
            set
            {
                // The notes dialog catches this ArgumentException when adding and shows its
                // message to the user.
                if (value.IndexOf('|') != -1)
                    throw new ArgumentException("Note can't have a '|' in it", "value");
                _Note = value;
            }
        }

        public override string ToString()
        {
            return Note;
        }

        public override string Serialize()
        {
            StringBuilder returnValue = new StringBuilder();

            // After the base part the layout is just |Note, four fields in all, with the text at
            // index 3.
            version = 1;
            returnValue.Append(base.Serialize());

            returnValue.Append("|");
            returnValue.Append(this.Note);

            return returnValue.ToString();
        }

        public override void DeSerialize(string value)
        {
            string[] field;

            base.DeSerialize(value);
            if (Type != TransferItemsType.Notes)
                throw new ArgumentException("Value was not a saved reading", "value");

            field = value.Split('|');

            switch (version)
            {
                case 1:
                    if (field.GetLength(0) != 4)
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    Note = field[3];
                    break;
                default:
                    throw new ArgumentException("Version of this object is not valid");
            }

        }

        #region IComparable Members

        /// <summary>
        /// List&lt;Notes&gt;.Sort in the notes dialog's RefreshList calls this, so it sets the
        /// display order there. It compares the note texts with StringLogicalComparer.Compare.
        /// </summary>
        int IComparable<Notes>.CompareTo(Notes other)
        {
            return StringLogicalComparer.Compare(Note, other.Note);
        }
        #endregion

    }

    [System.CLSCompliant(false)]
    public class Labels : TransferItemsBase, IComparable<Labels>
    {

        private string _Label;
        /// <summary>
        /// The limits are stored exactly as given; nothing here requires LowLimit to be below
        /// HighLimit.
        /// </summary>
        private decimal _HighLimit;
        private decimal _LowLimit;

        public Labels()
        {
            Type = TransferItemsType.Labels;
        }

        public string Label
        {
            get { return _Label; }
            set
            {
                if (value.IndexOf('|') != -1)
                    throw new ArgumentException("Set Value can't contain the '|' character", "value");
                _Label = value;
            }
        }

        public decimal HighLimit
        {
            get { return _HighLimit; }
            set { _HighLimit = value; }
        }

        public decimal LowLimit
        {
            get { return _LowLimit; }
            set { _LowLimit = value; }
        }

        public override string ToString()
        {
            return Label;
        }

        public override string Serialize()
        {
            StringBuilder returnValue = new StringBuilder();

            // Version 2 writes |Label|High|Low with the decimals in invariant form. For example, a
            // label "Fridge" with limits 5 and 0 adds "|Fridge|5|0", six fields in all with the
            // base part.
            version = 2;
            returnValue.Append(base.Serialize());

            returnValue.Append("|");
            returnValue.Append(this.Label);
            returnValue.Append("|");
            returnValue.Append(this.HighLimit.ToString(CultureInfo.InvariantCulture));
            returnValue.Append("|");
            returnValue.Append(this.LowLimit.ToString(CultureInfo.InvariantCulture));

            return returnValue.ToString();
        }

        public override void DeSerialize(string value)
        {
            string[] field;

            base.DeSerialize(value);
            if (Type != TransferItemsType.Labels)
                throw new ArgumentException("Value was not a saved reading", "value");

            field = value.Split('|');

            switch (version)
            {
                case 1:
                    if (field.GetLength(0) != 6)
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    Label = field[3];
                    // Version 1 limits go through double, while version 2 uses Decimal.Parse. Both
                    // use the invariant culture, so '.' is the decimal separator.
                    HighLimit = Convert.ToDecimal(Double.Parse(field[4], CultureInfo.InvariantCulture));
                    LowLimit = Convert.ToDecimal(Double.Parse(field[5], CultureInfo.InvariantCulture));
                    break;
                case 2:
                    if (field.GetLength(0) != 6)
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    Label = field[3];
                    HighLimit = Decimal.Parse(field[4], CultureInfo.InvariantCulture);
                    LowLimit = Decimal.Parse(field[5], CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new ArgumentException("Version of this object is not valid");
            }
        }

        #region IComparable Members

        /// <summary>
        /// Explicit IComparable&lt;Labels&gt; implementation that orders labels by their text with
        /// StringLogicalComparer.Compare; other must be non-null.
        /// </summary>
        int IComparable<Labels>.CompareTo(Labels other)
        {
            return StringLogicalComparer.Compare(Label, other.Label);
        }
        #endregion


    }
}
