// Stand-in for OpenNETCF.Desktop.Communication's CERegistry and CERegistryKey, the handheld's
// registry reached over RAPI. The handheld here is the handheld program's Mono registry (see
// Rapi.cs): a key is a folder (names in lower case, as Mono makes them) and its values live in
// that folder's values.xml, read and written in Mono's own layout, so the handheld program sees
// every change. DWORDs come back as boxed UInt32, as RAPI gives them. Only the members ThermaPalm
// Basic+ Sync calls are present.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;

namespace OpenNETCF.Desktop.Communication
{
    public static class CERegistry
    {
        public static CERegistryKey CurrentUser
        {
            get { return new CERegistryKey(Path.Combine(RAPI.DeviceFolder, "CurrentUser")); }
        }

        public static CERegistryKey LocalMachine
        {
            get { return new CERegistryKey(Path.Combine(RAPI.DeviceFolder, "LocalMachine")); }
        }
    }

    public class CERegistryKey : IDisposable
    {
        private const int ErrorSuccess = 0, ErrorInvalidHandle = 6, ErrorMoreData = 234, ErrorNoMoreItems = 259;

        private static readonly Dictionary<IntPtr, CERegistryKey> handles = new Dictionary<IntPtr, CERegistryKey>();
        private static int lastHandle;

        private readonly string folder;
        private IntPtr handle;

        /// <summary>One value as values.xml holds it: its Mono type name and text.</summary>
        private class Entry
        {
            public string Name, Type, Text;
            public List<string> Strings = new List<string>();
        }

        internal CERegistryKey(string folder)
        {
            this.folder = folder;
        }

        private string ValuesFile
        {
            get { return Path.Combine(folder, "values.xml"); }
        }

        /// <summary>The folder of a subkey; a name with an empty part (e.g. a leading '\') names no key.</summary>
        private string SubKeyFolder(string name)
        {
            string path = folder;
            foreach (string part in name.Split('\\'))
            {
                if (part.Length == 0)
                    throw new ArgumentException("Registry key name \"" + name + "\" is not valid.", "name");
                path = Path.Combine(path, part.ToLowerInvariant());
            }
            return path;
        }

        public CERegistryKey CreateSubKey(string subkey)
        {
            string path = SubKeyFolder(subkey);
            Directory.CreateDirectory(path);
            return new CERegistryKey(path);
        }

        public void DeleteSubKey(string subkey)
        {
            string path = SubKeyFolder(subkey);
            if (!Directory.Exists(path))
                throw new ArgumentException("Cannot delete a subkey tree because the subkey does not exist.", "subkey");
            if (Directory.GetDirectories(path).Length > 0)
                throw new InvalidOperationException("Registry key has subkeys and recursive removes are not supported by this method.");
            Directory.Delete(path, true);
        }

        public void DeleteSubKeyTree(string subkey)
        {
            string path = SubKeyFolder(subkey);
            if (!Directory.Exists(path))
                throw new ArgumentException("Cannot delete a subkey tree because the subkey does not exist.", "subkey");
            Directory.Delete(path, true);
        }

        private List<Entry> Load()
        {
            List<Entry> entries = new List<Entry>();
            if (!File.Exists(ValuesFile))
                return entries;
            XmlDocument doc = new XmlDocument();
            doc.Load(ValuesFile);
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("value"))
            {
                Entry entry = new Entry { Name = e.GetAttribute("name"), Type = e.GetAttribute("type"), Text = e.InnerText };
                foreach (XmlElement s in e.SelectNodes("string"))
                    entry.Strings.Add(s.InnerText);
                entries.Add(entry);
            }
            return entries;
        }

        private void Save(List<Entry> entries)
        {
            StringBuilder sb = new StringBuilder("<values>\n");
            foreach (Entry e in entries)
            {
                sb.Append("<value name=\"").Append(SecurityElement.Escape(e.Name)).Append("\"\ntype=\"").Append(e.Type).Append("\">");
                if (e.Type == "string-array")
                {
                    sb.Append("\n");
                    foreach (string s in e.Strings)
                        sb.Append("<string>").Append(SecurityElement.Escape(s)).Append("</string>\n");
                }
                else
                {
                    sb.Append(SecurityElement.Escape(e.Text));
                }
                sb.Append("</value>\n");
            }
            sb.Append("</values>\n");
            Directory.CreateDirectory(folder);
            File.WriteAllText(ValuesFile, sb.ToString());
        }

        private static Entry Find(List<Entry> entries, string name)
        {
            return entries.Find(e => string.Equals(e.Name, name ?? string.Empty, StringComparison.OrdinalIgnoreCase));
        }

        private static object ToValue(Entry e)
        {
            switch (e.Type)
            {
                case "int": return unchecked((uint)int.Parse(e.Text));
                case "qword": return unchecked((ulong)long.Parse(e.Text));
                case "bytearray": return Convert.FromBase64String(e.Text);
                case "string-array": return e.Strings.ToArray();
                default: return e.Text;
            }
        }

        /// <summary>The value as the device stores it in raw bytes (strings in UTF-16, NUL ended).</summary>
        private static byte[] ToData(Entry e)
        {
            switch (e.Type)
            {
                case "int": return BitConverter.GetBytes(int.Parse(e.Text));
                case "qword": return BitConverter.GetBytes(long.Parse(e.Text));
                case "bytearray": return Convert.FromBase64String(e.Text);
                case "string-array": return Encoding.Unicode.GetBytes(string.Join("\0", e.Strings.ToArray()) + "\0\0");
                default: return Encoding.Unicode.GetBytes(e.Text + "\0");
            }
        }

        public object GetValue(string name)
        {
            return GetValue(name, null);
        }

        public object GetValue(string name, object defaultValue)
        {
            Entry e = Find(Load(), name);
            return e == null ? defaultValue : ToValue(e);
        }

        public string[] GetValueNames()
        {
            return Load().ConvertAll(e => e.Name).ToArray();
        }

        public int ValueCount
        {
            get { return Load().Count; }
        }

        public void SetValue(string name, object value)
        {
            List<Entry> entries = Load();
            Entry e = Find(entries, name);
            if (e == null)
            {
                e = new Entry { Name = name ?? string.Empty };
                entries.Add(e);
            }
            e.Strings.Clear();
            if (value is uint)
            {
                e.Type = "int";
                e.Text = unchecked((int)(uint)value).ToString();
            }
            else if (value is int)
            {
                e.Type = "int";
                e.Text = value.ToString();
            }
            else
            {
                e.Type = "string";
                e.Text = value.ToString();
            }
            Save(entries);
        }

        public void DeleteValue(string name)
        {
            List<Entry> entries = Load();
            Entry e = Find(entries, name);
            if (e == null)
                throw new ArgumentException("No value exists with that name.", "name");
            entries.Remove(e);
            Save(entries);
        }

        /// <summary>The key's handle, for RegEnumValue2; it stays valid until Close.</summary>
        public IntPtr Handle
        {
            get
            {
                lock (handles)
                {
                    // The handle here is only a number counted up from 1 and kept in this
                    // process's handles table until Close; unlike the device's RegOpenKeyEx
                    // handle, it opens no key anywhere, and RegEnumValue2 can resolve it only
                    // through that table.
                    if (handle == IntPtr.Zero)
                    {
                        handle = new IntPtr(++lastHandle);
                        handles[handle] = this;
                    }
                    return handle;
                }
            }
        }

        /// <summary>
        /// The device's RegEnumValue: the name and raw data of value number index. Gives 0, 259
        /// (ERROR_NO_MORE_ITEMS) after the last value, 234 (ERROR_MORE_DATA) when a buffer is too
        /// small (the lengths then say what is needed), 6 for an unknown handle. On success the
        /// lengths are the name's characters (without the NUL) and the data's bytes.
        /// </summary>
        public static int RegEnumValue2(IntPtr hKey, int index, char[] lpValueName, ref int lpcbValueName, int lpReserved, int lpType, byte[] lpData, ref int lpcbData)
        {
            // lpReserved and lpType go unused in this stub, so the value's type is never reported
            // back; the device's RegEnumValue reports the type through lpType when that points
            // somewhere.
            CERegistryKey key;
            lock (handles)
            {
                if (!handles.TryGetValue(hKey, out key))
                    return ErrorInvalidHandle;
            }
            List<Entry> entries = key.Load();
            if (index < 0 || index >= entries.Count)
                return ErrorNoMoreItems;
            Entry e = entries[index];
            byte[] data = ToData(e);
            if (e.Name.Length + 1 > lpcbValueName || (lpData != null && data.Length > lpcbData))
            {
                lpcbValueName = e.Name.Length + 1;
                lpcbData = data.Length;
                return ErrorMoreData;
            }
            e.Name.CopyTo(0, lpValueName, 0, e.Name.Length);
            lpValueName[e.Name.Length] = '\0';
            lpcbValueName = e.Name.Length;
            if (lpData != null)
                Array.Copy(data, lpData, data.Length);
            lpcbData = data.Length;
            return ErrorSuccess;
        }

        public void Close()
        {
            lock (handles)
            {
                if (handle != IntPtr.Zero)
                    handles.Remove(handle);
                handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
