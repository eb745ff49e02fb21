/*
 * Reads and writes settings in a Windows INI file by calling the kernel32 private-profile
 * functions through the nested P/Invoke class. Every read goes through getString, which fills a
 * byte buffer of BufferLen bytes and decodes it with code page 1252. Key and section listings come
 * from the same native call with null arguments, and the result is split on NUL characters. Writes
 * and removals go through WritePrivateProfileString, where a null value deletes a key and a null
 * key deletes a whole section.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using System.IO;


namespace TORLANOR.ThermaPalm.BasicPlus
{
  public class IniFile
  {
    class NativeMethods
    {

      [DllImport("kernel32",
                    EntryPoint = "WritePrivateProfileString", SetLastError = true)]
      public static extern int WritePrivateProfileString(string pSection , string pKey , string pValue , string pFile);

      [DllImport("kernel32",
                    EntryPoint = "WritePrivateProfileStruct", SetLastError = true)]
      public static extern int WritePrivateProfileStruct(string pSection , string pKey , string pValue , int pValueLen , string pFile);

      [DllImport("kernel32",
                    EntryPoint = "GetPrivateProfileString", SetLastError = true)]
      public static extern int GetPrivateProfileString(string pSection , string pKey , string pDefault , byte[] prReturn , int pBufferLen , string pFile);

      [DllImport("kernel32",
                    EntryPoint = "GetPrivateProfileStruct", SetLastError = true)]
      public static extern int GetPrivateProfileStruct(string pSection , string pKey  , byte[] prReturn , int pBufferLen , string pFile);
    }

    //Member
    private string _FileName;
    /// <summary>
    /// Number of bytes allocated for each read; the BufferLen setter keeps it between 1 and
    /// Int16.MaxValue.
    /// </summary>
    private int _bufferLen = 512;


    //constructors
    public IniFile(string FileName)
    {
      // The path is stored without any existence check; only the File setter checks.
      _FileName = FileName;
    }

    //Properties
    public string File
    {
      get { return _FileName; }
      set 
      {
        if (System.IO.File.Exists(value))
          _FileName = value;
        else
          throw new ArgumentException("specified file doesn't exist" , "value"); 
      }
    }

    public int BufferLen
    {
      get { return _bufferLen; }
      set 
      {
        // Clamps the value to 1..32767, so 100000 becomes 32767 and 0 becomes 1.
        if (value > Int16.MaxValue)
          _bufferLen = Int16.MaxValue;
        else if (value < 1)
          _bufferLen = 1;
        else
          _bufferLen = value;
      }
    }
    //methods

    public string ReadValue(string section , string key , string defaultValue)
    {
      return getString(section , key , defaultValue);
    }

    public string ReadValue(string section , string key)
    {
      return getString(section , key , "");
    }

    public void WriteValue(string section , string key , string value)
    {
      NativeMethods.WritePrivateProfileString(section , key , value , _FileName);
    }

    public void RemoveValue(string section , string key)
    {
      // Passing a null value makes WritePrivateProfileString delete the key.
      NativeMethods.WritePrivateProfileString(section , key , null , _FileName);
    }
    
    public string[] ReadKeys(string section)
    {
      // A null key makes the native call return every key name in the section, each followed by a
      // NUL.
      string buffer = getString(section , null , null);

      if (buffer.Length < 1)
        return new string[] { };

      return buffer.Split(new char[] { '\0' });

    }

    public string[] ReadSections()
    {
      // With a null section and a null key, the call returns all section names, separated by NULs.
      return getString(null , null , null).Split(new char[] { '\0' });
    }

    public void RemoveSection(string section)
    {
      // A null key deletes the section together with all its keys.
      NativeMethods.WritePrivateProfileString(section, null, null, _FileName);

    }

    private string getString(string section , string key , string defaultValue)
    {
      string retString = defaultValue;
      byte[] retValue = new byte[_bufferLen];
      int len;
      len = NativeMethods.GetPrivateProfileString(section , key , defaultValue , retValue , _bufferLen , _FileName);

      // len counts the characters copied, excluding the final terminator, so only that part of the
      // buffer is decoded.
      retString = (Encoding.GetEncoding(1252)).GetString(retValue , 0 , len);
      
      // Removes a list's trailing NUL so that Split gives no empty last entry: "a\0b\0" becomes
      // "a\0b" and then {"a","b"}.
      retString = retString.TrimEnd(new char[] { '\0' });

      return retString;
    }
  }
}
