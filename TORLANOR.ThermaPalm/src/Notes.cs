/*
 * Holds one text note as a transfer item that round-trips through a pipe-delimited string.
 * Serialize writes the base fields, then a '|' and the note. DeSerialize lets the base parse its
 * fields first, then takes the last field as the note. A note can also be shown in a list through
 * an implicit conversion to ListItem, and notes sort by their text.
 */
using InTheHand.Net.Sockets;
using System;
using System.Linq;
using System.Text;
using TORLANOR.LargeButtonListBoxExtender;

namespace TORLANOR.ThermaPalm
{
    [CLSCompliant(false)]
    public class Notes : TransferItemsBase, IComparable<Notes>
    {

        private string _Note;

        public Notes()
        {
            this.Type = TransferItemsType.Notes;
        }





        public string Note
        {
            get { return _Note; }
            set 
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The saved form is split on '|', so a pipe inside the note would add fields and
                // make DeSerialize reject the string.
                if (value.IndexOf('|') != -1)
                {
                    throw new ArgumentException("Note can't have a '|' in it", "value");
                }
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

            // Sets the layout number that DeSerialize switches on; only version 1 is accepted
            // there.
            this.Version = 1;

            returnValue.Append(base.Serialize());
            returnValue.Append("|");
            //Notes
            returnValue.Append(this.Note);

            return returnValue.ToString();
        }
        public override void DeSerialize(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            base.DeSerialize(value);

            if (this.Type != TransferItemsType.Notes)
            {
                throw new ArgumentException("Value was not a saved reading", "value");
            }

            string[] values = value.Split('|');

            switch (this.Version)
            {
                case 1:
                    // Four parts means the base fields fill indexes 0 to 2 and the note is index
                    // 3, so three base fields plus "|milk" gives exactly four.
                    if (values.GetLength(0) != 4)
                    {
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    }
                    this.Note = values[3];


                    break;
                default:
                    throw new ArgumentException("Version of this object is not valid");
            }
        }




        public static implicit operator ListItem(Notes value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // Tag keeps the Notes object, so a list row can be mapped back to its item; the row
            // text is the note.
            return new ListItem(value.ToString()) { Tag = value };
        }


        int IComparable<Notes>.CompareTo(Notes other)
        {
            // Orders notes by their text using string.CompareTo, which is culture-sensitive.
            return this.Note.CompareTo(other.Note);
        }


     


    }
}
