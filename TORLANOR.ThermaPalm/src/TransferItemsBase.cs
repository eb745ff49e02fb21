/*
 * Holds the fields shared by transfer items: an id, a version, a type and a last-modified time.
 * Serialize writes them as "version|OID|type", for example "2|15|Unknown", and DeSerialize reads
 * the first three fields back. LastModified is in neither.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Globalization;

#pragma warning disable CA2225
namespace TORLANOR.ThermaPalm {
	[CLSCompliant(false)]
	public class TransferItemsBase {
		private DateTime _lastModified;
		private uint _OID;
		private TransferItemsType _type;
		private uint _version;

		public TransferItemsBase() {
			// New items stay Unknown until a type is assigned.
			_type = TransferItemsType.Unknown;
		}

		public DateTime LastModified {
			get {
				return _lastModified;
			}
			set {
				_lastModified = value;
			}
		}

		public uint OID {
			get {
				return _OID;
			}
			set {
				_OID = value;
			}
		}

		internal TransferItemsType Type {
			get {
				return _type;
			}
			set {
				_type = value;
			}
		}

		public uint Version {
			get {
				return _version;
			}
			set {
				_version = value;
			}
		}

		/// <summary>
		/// Derived types can override this and add their own fields after these three.
		/// </summary>
		public virtual string Serialize() {
			StringBuilder sb = new StringBuilder();
			sb.Append(this._version.ToString(CultureInfo.InvariantCulture));
			sb.Append("|");
			sb.Append(this._OID.ToString(CultureInfo.InvariantCulture));
			sb.Append("|");
			sb.Append(this._type.ToString());


			return sb.ToString();
		}

		public virtual void DeSerialize(string value) {
			if (value == null) throw new ArgumentNullException("value");

			string[] parts = value.Split('|');

			// Fields beyond the third are ignored here; fewer than three throws before any field
			// changes.
			if (parts.GetLength(0) < 3) {
				throw new ArgumentException("The deserialization string doesn't" + " contain the minimum of 3 parts", "value");
			}

			this._version = UInt32.Parse(parts[0], NumberStyles.Any, CultureInfo.InvariantCulture);
			this._OID = UInt32.Parse(parts[1], NumberStyles.Any, CultureInfo.InvariantCulture);
			// Type names match case-insensitively. A bad number or name throws after any earlier
			// fields have already been set.
			this._type = (TransferItemsType)Enum.Parse(typeof(TransferItemsType), parts[2], true);
		}

	}
}
