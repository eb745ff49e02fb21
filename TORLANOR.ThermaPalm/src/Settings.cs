/*
 * Keeps the program's settings in one per-user registry key and reports the UI font size from the
 * device shell. Each property getter or setter opens the key through OpenReg, reads or writes a
 * single named value, and closes the key again, so nothing is cached and every access goes to the
 * registry. Numbers and enums are stored as DWORD values, booleans and text as strings, and a
 * getter returns its default when the value is absent. UIFontSize asks aygshell.dll for the font
 * size on newer Windows CE versions and otherwise returns 10.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace TORLANOR.ThermaPalm
    {
    /// <summary>
    /// Only static members are used; the private constructor stops instances from being made.
    /// </summary>
    class Settings
        {
        private class NativeMethods
            {
            /// <summary>
            /// The third argument is the byte size of the int that receives the result (4), and the
            /// value is written back through the ref parameter.
            /// </summary>
            [DllImport("aygshell.dll", EntryPoint="SHGetUIMetrics")]
            internal static extern int SHGetUIMetrics(UIMetric metric,
                ref int result, int size, int required);
            private NativeMethods() { }
            }
        /// <summary>
        /// The numbers are passed as the first argument of SHGetUIMetrics to choose which metric it
        /// reports.
        /// </summary>
        private enum UIMetric
            {
            Point = 1, Pixel = 2, Scale = 3,
            }

        private Settings() { }

        public static float UIFontSize
            {
            get
                {
                // Version 4.2 is the lowest version on which the shell call is attempted; older
                // versions get the fixed default at once.
                if(Environment.OSVersion.Version >= new Version(4, 2, 0, 0))
                    { // WinCE.Net and later
                    try
                        {
                        UIMetric uiType = UIMetric.Point;
                        int FontSize = 0;
                        // A failed call (non-zero result) leaves FontSize unset: the default is used.
                        if(NativeMethods.SHGetUIMetrics(uiType, ref FontSize, 4, 0) != 0)
                            return 10.0f;
                        // uiType is set to Point just above, so this division is the path taken. A
                        // reported 900 gives 9.0f.
                        if(uiType == UIMetric.Point || uiType == UIMetric.Scale)
                            {
                            return ((float)FontSize) / 100.0f;
                            }
                        else
                            {
                            return (float)FontSize;
                            }
                        }
                    catch(MissingMethodException)
                        { // Probably CE .NET 4.2
                        return 10.0f;
                        }
                    }
                else
                    { // CE .NET 2.0 and earlier
                    return 10.0f; // Windows CE's default
                    }
                }
            }

        /// <summary>
        /// CreateSubKey opens the key, or creates it first, with write access, so even a read makes
        /// the key exist. Each caller must close what this returns.
        /// </summary>
        private static RegistryKey OpenReg()
            {
            return Registry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Settings");
            }

        private static void SetRegistryDWORD(string name, Int32 value)
            {
            RegistryKey reg = OpenReg();
            // The finally closes the key even when SetValue throws.
            try{ reg.SetValue(name, value, RegistryValueKind.DWord); }
            finally{reg.Close();}
            }

        private static void SetRegistryString(string name, string value)
            {
            RegistryKey reg = OpenReg();
            try{ reg.SetValue(name, value, RegistryValueKind.String); }
            finally { reg.Close(); }
            }

        private static string GetRegistryString(string name, string DefaultValue)
            {
            string result;
            RegistryKey reg = OpenReg();
            try
                {
                // A value stored under this name with a non-string type makes the cast throw; the
                // finally still closes the key.
                result = (string)reg.GetValue(name);
                if(result == null)
                    {
                    result = DefaultValue;
                    }
                }
            finally { reg.Close(); }
            return result;
            }

        private static Int32 GetRegistryDWORD(string name, Int32 DefaultValue)
            {
            Int32? result;
            RegistryKey reg = OpenReg();
            try
                {
                // Casting to Int32? turns a missing value (null) into null, so the default can be
                // chosen; a value stored as text makes the unboxing throw.
                result = (Int32?)reg.GetValue(name);
                if(result == null)
                    {
                    result = DefaultValue;
                    }
                }
            finally { reg.Close(); }
            return (Int32)result;
            }

        /// <summary>
        /// -1 is returned when no user has been stored.
        /// </summary>
        public static Int32 LoggedInUser
            {
            get { return GetRegistryDWORD("LoggedInUser", -1); }
            set { SetRegistryDWORD("LoggedInUser", value); }
            }

        /// <summary>
        /// Read-only here; it comes from the value named Title and is empty when absent.
        /// </summary>
        public static String StoreName
            {
            get { return GetRegistryString("Title", ""); }
            }

        public static InstrumentForm.ShowingType SummaryBoxShows
            {
            // Any stored number is cast to the enum without a range check, so a number that
            // matches no member still comes back.
            get { return (InstrumentForm.ShowingType)GetRegistryDWORD("SummaryBoxShows", 0); }
            set { SetRegistryDWORD("SummaryBoxShows", (Int32)value); }
            }

        public static Int32 NoDecimalPlaces
            {
            get { return GetRegistryDWORD("NoDecimalPlaces", 1); }
            set { SetRegistryDWORD("NoDecimalPlaces", value); }
            }

        public static InstrumentForm.ReadingUnitsType Units
            {
            get { return (InstrumentForm.ReadingUnitsType)GetRegistryDWORD("Units", 0); }
            set { SetRegistryDWORD("Units", (Int32)value); }
            }

        public static Int32 SampleRate
            {
            get { return GetRegistryDWORD("SampleRate", 1); }
            set { SetRegistryDWORD("SampleRate", value); }
            }

        public static InstrumentForm.SampleType TypeOfSampling
            {
            get { return (InstrumentForm.SampleType)GetRegistryDWORD("TypeOfSampling", 1); }
            set { SetRegistryDWORD("TypeOfSampling", (int)value); }
            }

        /// <summary>
        /// Booleans are written as "True" or "False" by ToString. Boolean.Parse ignores case, so
        /// the "false" default also parses, but any other stored text throws FormatException.
        /// </summary>
        public static Boolean OverrideAutoOff
            {
            get { return Boolean.Parse(GetRegistryString("OverrideAutoOff", "false")); }
            set { SetRegistryString("OverrideAutoOff", value.ToString()); }
            }

        public static Boolean SkipNotes
            {
            get { return Boolean.Parse(GetRegistryString("SkipNotes", "false")); }
            set { SetRegistryString("SkipNotes", value.ToString()); }
            }

        public static Boolean LeftHanded
            {
            get { return Boolean.Parse(GetRegistryString("LeftHanded", "false")); }
            set { SetRegistryString("LeftHanded", value.ToString()); }
            }

        public static Boolean DisplaySummary
            {
            get { return Boolean.Parse(GetRegistryString("DisplaySummary", "false")); }
            set { SetRegistryString("DisplaySummary", value.ToString()); }
            }

        public static Boolean PlaySounds
            {
            get { return Boolean.Parse(GetRegistryString("PlaySounds", "false")); }
            set { SetRegistryString("PlaySounds", value.ToString()); }
            }

        public static Boolean DisplayDateAndTime
            {
            get { return Boolean.Parse(GetRegistryString("DisplayDateAndTime", "false")); }
            set { SetRegistryString("DisplayDateAndTime", value.ToString()); }
            }

        /// <summary>
        /// The registry name is ShowDisclaimer although the property is DoNotShowDisclaimer; stored
        /// settings depend on that exact name.
        /// </summary>
        public static Boolean DoNotShowDisclaimer
            {
            get { return Boolean.Parse(GetRegistryString("ShowDisclaimer", "false")); }
            set { SetRegistryString("ShowDisclaimer", value.ToString()); }
            }

        public static Boolean HotSyncedDone
            {
            get { return Boolean.Parse(GetRegistryString("HotSyncedDone", "false")); }
            set { SetRegistryString("HotSyncedDone", value.ToString()); }
            }
        
        public static int LastSavedLabel
            {
            get { return GetRegistryDWORD("LastSavedLabel", 1); }
            set { SetRegistryDWORD("LastSavedLabel", value); }
            }

        public static String LastSavedNote
            {
            get { return GetRegistryString("LastSavedNote", ""); }
            set { SetRegistryString("LastSavedNote", value); }
            }
        }
    }
