/*
 * Wraps a private INI file through the Windows profile-string functions, orders numeric strings by
 * value, keeps a registry key's string values in step with an in-memory list, and turns a transfer
 * item into a pipe-separated string and back. Every INI read goes through one helper that fills a
 * byte buffer and decodes it as code page 1252. The autostart list loads once from the registry,
 * and each change writes the registry before it updates the list.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections;

namespace TORLANOR.ThermaPalm.BasicPlus.Sync
{
	public class INISupport
	{
		private string _iniFilename;
		private int _bufferLen = 512;

		public INISupport(string iniFilename)
		{
			_iniFilename=iniFilename;
		}

		#region Class Properties
		public string IniFile
		{
			get {return _iniFilename;}
			set {_iniFilename = value;}
		}
		/// <summary>
		/// Values are clamped to 1..32767, so setting 40000 stores 32767 and setting 0 stores 1.
		/// The value sets the byte size of every read buffer.
		/// </summary>
		public int BufferLen
		{
			get {return _bufferLen;}
			set
			{
				if (value > 32767)
				{
					_bufferLen = 32767;
				}
				else if (value <1)
				{
					_bufferLen = 1;
				}
				else
				{
					_bufferLen = value;
				}
			}
		}
		#endregion

		#region Read Values
		public string ReadValue(string section, string key,string defaultValue)
		{
			return getString(section,key,defaultValue);
		}
		public string ReadValue(string section, string key)
		{
			return getString(section,key,"");
		}
		#endregion

		#region Write Value
		public void WriteValue(string section, string key, string value)
		{
			NativeMethods.WritePrivateProfileString(section, key, value, _iniFilename);
		}

		#endregion
		#region Remove Value, key and section
		public void RemoveValue(string section, string key)
		{
			// A null value makes WritePrivateProfileString delete the key from the section.
			NativeMethods.WritePrivateProfileString(section, key, null, _iniFilename);
		}

		public string[] ReadKeys(string section)
		{
			// With a null key the API returns every key name of the section, each ending in a
			// null. The helper trims the trailing nulls first, so "a\0b\0\0" becomes "a\0b" and
			// splits into ["a","b"]. An empty section gives one empty string.
			string returnString=getString(section, null, null);
			return returnString.Split('\0');
		}

		public string[] ReadSections()
		{
			// A null section makes the API return all section names in the same null-separated
			// form.
			string returnString=getString(null, null, null);
			return returnString.Split('\0');
		}


		public void RemoveSection(string section)
		{
			// A null key deletes the whole section with all of its keys.
			NativeMethods.WritePrivateProfileString(section, null, null, _iniFilename);
		}

		#endregion
		#region Private Helper Methods
		private string getString(string section, string key, string defaultValue)
		{
			string returnValue=defaultValue;
			byte[] buffer = new byte[_bufferLen];
			// The byte[] parameter with the default ANSI marshalling gets single-byte text back.
			// The returned count excludes the final null.
			int nSize = NativeMethods.GetPrivateProfileString(section, key, defaultValue, buffer,_bufferLen, _iniFilename);
			returnValue = Encoding.GetEncoding(1252).GetString(buffer, 0, nSize).TrimEnd('\0');
			return returnValue;
		}
		#endregion

		#region P/Invokes
		private class NativeMethods
		{
			[DllImport("kernel32", SetLastError=true)]
			internal static extern int WritePrivateProfileString(string pSection, string pKey, string pValue, string pFile);
		
			[DllImport("kernel32",  SetLastError=true)]
			internal static extern int GetPrivateProfileString(string pSection, string pKey, string pDefault, byte[] prReturn, int pBufferLen, string pFile);

			private NativeMethods()
			{
			}
		}
		#endregion
	}
	#region sorter
	/// <summary>
	/// Compares strings by their Int32 value, so "9" sorts before "10", unlike an ordinal string
	/// sort.
	/// </summary>
	internal class NumberAsStringSorter: System.Collections.IComparer
	{
		public int Compare( Object x, Object y )
		{
			String sx = x as String;
			String sy = y as String;
			if( sx == null )
			{
				throw new ArgumentException( "x is not a string", "x" );
			}
			if( sy == null )
			{
				throw new ArgumentException( "y is not a string", "y" );
			}
			// Parsing uses the invariant culture, and a non-numeric string makes Int32.Parse
			// throw.
			Int32 n1 = Int32.Parse( sx, System.Globalization.CultureInfo.InvariantCulture );
			Int32 n2 = Int32.Parse( sy, System.Globalization.CultureInfo.InvariantCulture );
			return n1.CompareTo( n2 );
		}
	}
	#endregion
}

namespace OpenNETCF.Desktop.Communication
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Collections;
	using Microsoft.Win32;

	public class AutoStartApps : CollectionBase
	{
		private string m_key;

		internal AutoStartApps(string RegKey)
		{
			m_key = RegKey;

			string[] Names;

			RegistryKey myReg = null;
			// Any exception while the key is read is swallowed. The collection then keeps whatever
			// paths were added before the failure.
			try
			{
				myReg = Registry.LocalMachine.OpenSubKey(m_key);

				Names = new string[myReg.ValueCount];

				string[] rvName = myReg.GetValueNames();

				for (int i=0;i<Names.Length;i++)
				{
					// Only the values are kept; the value names are not read again. A value
					// that is not a string is no path and is passed over.
					string appPath = myReg.GetValue(rvName[i]) as string;
					if (appPath != null)
						List.Add(appPath);
				}

			}
			catch (Exception)
			{
					
			}
			finally
			{
				if (myReg != null)
					myReg.Close();
			}
		}

		public void Add(string AppPath)
		{
			RegistryKey myReg = Registry.LocalMachine.OpenSubKey(m_key, true);

			// A new GUID as the value name keeps each entry from overwriting an existing value.
			// The same path can therefore be stored more than once.
			myReg.SetValue(Guid.NewGuid().ToString(), AppPath);

			myReg.Close();

			List.Add(AppPath);
		}


		public void Remove(string AppPath)
		{
			RegistryKey myReg = Registry.LocalMachine.OpenSubKey(m_key,true);

			string[] Names = myReg.GetValueNames();

			// The match is case-insensitive, and only the first matching registry value is
			// deleted. The list entry is then removed as the registry stored it.
			for (int i=0;i<Names.Length;i++)
			{
				if (string.Compare(myReg.GetValue(Names[i]) as string, AppPath, true)==0)
				{
					AppPath = (string)myReg.GetValue(Names[i]);
					myReg.DeleteValue(Names[i], false);
					break;
				}
			}

			myReg.Close();

			List.Remove(AppPath);
		}

		public void Clear()
		{
			RegistryKey myReg = Registry.LocalMachine.OpenSubKey(m_key,true);

			string[] Names = myReg.GetValueNames();

			for (int i=0;i<Names.Length;i++)
			{
				// The second argument false means that a name which has already gone does not
				// throw.
				myReg.DeleteValue(Names[i], false);
			}

			myReg.Close();

			List.Clear();
		}

		public void RemoveAt(int Index)
		{
			// The path is taken from the list first, so the registry value that holds it can be
			// found and deleted before the list entry at Index is removed.
			string AppPath = (string)List[Index];

			RegistryKey myReg = Registry.LocalMachine.OpenSubKey(m_key,true);

			string[] Names = myReg.GetValueNames();

			for (int i=0;i<Names.Length;i++)
			{
				if (string.Compare(myReg.GetValue(Names[i]) as string, AppPath, true)==0)
				{
					myReg.DeleteValue(Names[i], false);
					break;
				}
			}

			myReg.Close();

			List.RemoveAt(Index);
		}

		public string this[int index]
		{
			get
			{
				return (string)List[index];
			}
		}
	}
}

namespace TORLANOR.ThermaPalm.BasicPlus.Sync
{
	using System;
	using System.Text;

	[CLSCompliant(false)]
	public class TransferItemsBase
	{
		private DateTime _lastModified;
		private uint _OID;
		private TransferItemsType _type;
		private uint _version;

		#region Constructor(s)

		public TransferItemsBase()
		{
			_type = TransferItemsType.Unknown;
		}

		#endregion

		#region Property Implementation

		public DateTime LastModified
		{
			get { return _lastModified; }
			set { _lastModified = value; }
		}

		public uint ObjectId
		{
			get { return _OID; }
			set { _OID = value; }
		}

		public TransferItemsType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public uint Version
		{
			get { return _version; }
			set { _version = value; }
		}

		#endregion

		#region XferBase

		/// <summary>
		/// Writes version, object id and type name joined by '|'. For example, version 2, id 15 and
		/// type Unknown give "2|15|Unknown". LastModified is not written.
		/// </summary>
		public virtual string Serialize()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(_version.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sb.Append("|");
			sb.Append(_OID.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sb.Append("|");
			sb.Append(_type.ToString());
			return sb.ToString();
		}

		public virtual void DeSerialize(string value)
		{
			if (value == null) throw new ArgumentNullException("value");

			string[] parts = value.Split('|');
			// Fewer than three fields throws. Any fields after the third are ignored here, which
			// leaves them for overrides in derived types.
			if (parts.GetLength(0) < 3) throw new ArgumentException("The deserialization string doesn't contain the minimum of 3 parts", "value");

			_version = uint.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
			_OID = uint.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
			// The enum name is matched case-insensitively, so "unknown" parses as Unknown.
			_type = (TransferItemsType)Enum.Parse(typeof(TransferItemsType), parts[2], true);
		}

		#endregion
	}
}
