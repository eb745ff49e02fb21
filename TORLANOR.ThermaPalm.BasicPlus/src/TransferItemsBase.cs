/*
 * Holds the version, OID and type of a transferred item and converts them to and from a
 * pipe-separated string; subclasses can extend this through the virtual methods.
 */
using System;
using System.Text;

namespace TORLANOR.ThermaPalm.BasicPlus
{
  [CLSCompliant(false)]
  public class TransferItemsBase
  {
    //members
    private DateTime _lastModified;
    private uint _OID;
    private TransferItemsType _type;
    private uint _version;

    //constructors
    public TransferItemsBase()
    {
      _type = TransferItemsType.Unknown;
    }

    //properties
    public DateTime LastModified
    {
      get { return _lastModified; }
      set { _lastModified = value; }
    }

    public uint OID
    {
      get { return _OID; }
      set { _OID = value; }
    }

    public TransferItemsType Type
    {
      get { return _type; }
      set { _type = value; }
    }

    public uint version
    {
      get { return _version; }
      set { _version = value; }
    }

    //methods
    public virtual string Serialize()
    {
      // The output is "version|OID|Type"; for example, version 2, OID 15 and Unknown give
      // "2|15|Unknown". LastModified is not written.
      StringBuilder sb = new StringBuilder();
      sb.Append(_version.ToString());
      sb.Append("|");
      sb.Append(_OID.ToString());
      sb.Append("|");
      sb.Append(_type.ToString());
      return sb.ToString();
    }

    public virtual void DeSerialize(string value)
    {
      string[] parts;

      parts = value.Split(new char[] { '|' });

      // Parts beyond the third are ignored here, and fewer than three throws before any field
      // changes.
      if (parts.GetLength(0) < 3)
        throw new ArgumentException("The deserialization string doesn't contain the minimum of 3 parts", "value");

      _version = uint.Parse(parts[0]);
      _OID = uint.Parse(parts[1]);
      // Type names are matched case-insensitively, so "unknown" parses as Unknown.
      _type = (TransferItemsType)Enum.Parse(typeof(TransferItemsType), parts[2], true);
    }


  }
}
