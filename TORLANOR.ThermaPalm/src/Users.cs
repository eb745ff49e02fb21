using System;
using System.Text;
using TORLANOR.LargeButtonListBoxExtender;

namespace TORLANOR.ThermaPalm
{
    /// <summary>
    /// A named operator, serialised as the base fields plus the username. Version 1 is the only
    /// version.
    /// </summary>
    [CLSCompliant(false)]
    public class Users : TransferItemsBase, IComparable<Users>
    {
        private string _Username;

        /// <summary>Default Constructor, sets the Type field</summary>
        public Users()
        {
            this.Type = TransferItemsType.Users;
        }

        /// <summary>What is the username of the user</summary>
        public string Username
        {
            get
            {
                return _Username;
            }
            // Rejecting '|' keeps the username a single field, so the serialised line always
            // splits into four parts.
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
                    throw new ArgumentException("Username can't have a '|' in it", "value");
                }

                //Asign the variable
                _Username = value;
            }
        }

        public override string ToString()
        {
            return this.Username;
        }

        /// <summary>Creates a valid delimited string from this object</summary>
        /// <returns>The valid delimited string</returns>
        public override string Serialize()
        {
            // A user whose Username was never set writes an empty last field, which reads back as
            // an empty name.
            StringBuilder result = new StringBuilder();

            //Make sure that the Version is correct and that we are not pointing to the previous versions
            base.Version = 1;

            //get the delimited line from the parent
            result.Append(base.Serialize());
            result.Append("|");

            //append this objects variables
            result.Append(this.Username);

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
            if (this.Type != TransferItemsType.Users)
            {
                throw new ArgumentException("Value was not a saved reading", "value");            
            }

            //Split the value passed in into its component parts
            string[] parsed = value.Split(new char[] { '|' });

            //Step carefully based on the version
            switch (this.Version)
            {
                case 1:
                    // Three base fields plus the username.
                    if (parsed.GetLength(0) != 4)
                    {
                        throw new ArgumentException("Value did not have the correct number of bits to it", "value");
                    }

                    // Assigned through the setter, so lines read in get the same null and '|'
                    // checks.
                    this.Username = parsed[3];
                    break;
                default:
                    throw new ArgumentException("Version of this object is not valid");
            }
        }

        #region IComparable<Users> Members

        /// <summary>
        /// String.CompareTo orders by the current culture's rules, not ordinal order. Both
        /// usernames must be set, and other must not be null.
        /// </summary>
        int IComparable<Users>.CompareTo(Users other)
        {
            if (this.Username == null)
            {
                throw new NullReferenceException("Username");
            }

            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            if (other.Username == null)
            {
                throw new ArgumentNullException("other");
            }

            return this.Username.CompareTo(other.Username);
        }

        #endregion

        /// <summary>Implicit conversion to the ListItem Object</summary>
        /// <param name="value">value</param>
        /// <returns>ListItem</returns>
        public static implicit operator ListItem(Users value)
        {
            //Null check value
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // The list shows the username, and Tag keeps the user object for the selection.
            ListItem result = new ListItem(value.ToString());
            result.Tag = value;
            return result;
        }
    }
}
