/*
 * Runs one desktop-side sync with a Windows CE device over RAPI, with Main driving every step.
 * Main reads the device's settings, labels, users, notes and saved readings from the device
 * registry. It asks EstablishFilename where to write, adds each reading as a formatted row to an
 * .xls workbook through GemBox, and saves the workbook. After that, WriteNewValuesToPDA replaces
 * the device's data with the INI-style file under the user's application data folder, and keeps
 * only the readings that could not be exported. Progress is a text bar in a tray balloon: Main
 * sets a step total, each stage raises a shared counter, and UpdateBalloonTip redraws only when
 * the bar text changes.
 */
using System;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Forms;
using OpenNETCF.Desktop.Communication;
using GemBox.Spreadsheet;
using System.Text;
using PaintDotNet;
using System.Diagnostics;
using System.Globalization;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TORLANOR.ThermaPalm.BasicPlus.Sync
{
    /// <summary>
    /// Entry point for one sync run. It exports the device's saved readings to an .xls workbook,
    /// then overwrites the device's labels, users, notes and settings with the desktop data file,
    /// and finally clears the device's saved readings that were exported.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The single-threaded apartment is needed because the error path calls Clipboard.SetText,
        /// and the run shows WinForms dialogs and task dialogs.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            try
            {
                // GemBox needs the licence set before any ExcelFile is created, so this call comes
                // first.
                SpreadsheetInfo.SetLicense("YOUR-GEMBOX-LICENSE-KEY");
                // This tray icon is the only progress surface of the run. Every status and error
                // message below is a balloon tip on it, and it is hidden again before Main
                // returns.
                NotifyIcon notifyIcon1 = new NotifyIcon();
                // The icon is taken from Form1's resources, so the tray shows the same image as
                // the application's form.
                notifyIcon1.Icon = GetFormIcon(typeof(Form1));
                notifyIcon1.Text = "notifyIcon1";
                notifyIcon1.Visible = true;
                const string title = "Synchronising ThermaPalm™ Basic+";
                // The desktop data file sits in the application's folder under the roaming
                // application data folder. INISupport reads it with the Labels, Users, Notes and
                // Settings sections that are later pushed to the device.
                string current = Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                        "ThermaPalm Basic+"),
                    "current.tpb");
                // we need to make sure that current exists
                if (File.Exists(current) == false)
                {
                    // The run stops before any RAPI contact, so neither the device nor any
                    // workbook is touched.
                    notifyIcon1.ShowBalloonTip(30, title, @"File to synchronise is not present, unable to proceed.",
                        ToolTipIcon.Error);
                    return;
                }

                // DevicePresent only reports that a device is docked. The connection itself is
                // opened and checked next.
                RAPI m_oRapi = new RAPI();

                if (m_oRapi.DevicePresent)
                {
                // Device IS connected, do the sync
                    try
                    {
                        // Connect can return without a link, so Connected is tested afterwards
                        // rather than relying on the call.
                        m_oRapi.Connect(true, 10); // We will wait 10 seconds

                        // is it connected yet?
                        if (m_oRapi.Connected == false)
                        {
                            // Returning here still runs the finally below, which calls Disconnect.
                            notifyIcon1.ShowBalloonTip(30, title, @"Unable to establish RAPI Connection to device",
                                ToolTipIcon.Error);
                            return;
                        }

                        try
                        {
                            // The device's own name, read from its Ident key, goes into the PDA
                            // Name column of every row written in this run.
                            string person = GetPDAName();

                            int prog;
                            int max = 0;

                            // These three maps hold the device's registry data keyed by value
                            // name. Readings refer to users and labels by number, and
                            // ProcessSavedReading looks those numbers up here.
                            Dictionary<string, string> oldLabels = new Dictionary<string, string>();
                            Dictionary<string, string> oldUsers = new Dictionary<string, string>();
                            Dictionary<string, string> oldNotes = new Dictionary<string, string>();
                            // The key is the value name parsed as an integer, so readings are
                            // exported in numeric order rather than registry order.
                            SortedDictionary<int, string> savedReadings = new SortedDictionary<int, string>();
                            // Readings that could not be written to the workbook; they go back on
                            // the device.
                            SortedDictionary<int, string> keptReadings = new SortedDictionary<int, string>();

                            // INI keys are read here only to size the progress bar.
                            // WriteNewValuesToPDA reads the file again for the values it writes.
                            INISupport ini = new INISupport(current);

                            string[] labelKeys = ini.ReadKeys("Labels");
                            string[] userKeys = ini.ReadKeys("Users");
                            string[] noteKeys = ini.ReadKeys("Notes");

                            // The total counts INI labels, users and notes twice each, device
                            // labels and users once each, and device readings twice. With 3 INI
                            // labels, 2 INI users, 1 INI note, 3 device labels, 2 device users and
                            // 4 readings, max = 7 + 6 + 4 + (3 + 2 + 8) + 2 = 32.
                            max = 7 + (labelKeys.GetLength(0)*2) + 2*userKeys.GetLength(0) + GetTotalSyncBack() + noteKeys.GetLength(0)*2;

                            // Progress starts at 5 and is raised by 2 after the settings read,
                            // which makes up the fixed 7.
                            prog = 5;

                            // Each stage raises prog and redraws, so this bar starts at 5 of max
                            // steps.
                            UpdateBalloonTip(notifyIcon1, prog, max);
                            string oldTitle;
                            ReadingUnits oldUnits;
                            // CreateSubKey opens the device key, or creates it empty if absent, so
                            // a first sync still gets the default title and units.
                            using (CERegistryKey regKey = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Settings"))
                            {
                                try
                                {
                                    // The title becomes the merged heading of every sheet and the
                                    // start of generated workbook names.
                                    oldTitle = (string) regKey.GetValue("Title", "No Title");
                                    // Only a boxed uint survives the "as uint?" cast. A missing
                                    // value or one of any other type falls back to 0, which the
                                    // switch maps to Celsius.
                                    uint tempUnits = (regKey.GetValue("Units", (uint) 0) as uint?) ?? 0;
                                    // The codes are the same as the ones WriteNewValuesToPDA
                                    // writes back: 1 is Fahrenheit, 2 is Kelvin, anything else is
                                    // Celsius.
                                    switch (tempUnits)
                                    {
                                        case 1:
                                            oldUnits = ReadingUnits.DegreesF;
                                            break;
                                        case 2:
                                            oldUnits = ReadingUnits.Kelvin;
                                            break;
                                        default:
                                            oldUnits = ReadingUnits.DegreesC;
                                            break;
                                    }
                                }
                                finally
                                {
                                    regKey.Close();
                                }
                            }

                            // These two steps, plus the starting 5, make up the fixed 7 in max.
                            prog += 2;
                            UpdateBalloonTip(notifyIcon1, prog, max);

                            // This is the desktop registry, not the device's, and holds the sync's
                            // own preferences.
                            using (RegistryKey topKey = Registry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+"))
                            {
                                // The NeedToKillProcess dialog is shown unless DontShowAgain
                                // already reads "true" in any letter case. Answering Retry stores
                                // TRUE, so the dialog does not appear on later runs.
                                if (topKey.GetValue("DontShowAgain", "FALSE").ToString().ToLowerInvariant().CompareTo("true") != 0)
                                using (NeedToKillProcess ntkp = new NeedToKillProcess())
                                    if (ntkp.ShowDialog() == DialogResult.Retry)
                                        topKey.SetValue("DontShowAgain", "TRUE");
                            }


                            // Read labels
                            CERegistryKey rootKey;
                            using (rootKey = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Labels"))
                            {
                                try
                                {
                                    // Every value is cast to string, so a non-string value on the
                                    // device throws and ends in Main's general error handler.
                                    foreach (string val in rootKey.GetValueNames())
                                    {
                                        // Dictionary.Add would throw on a repeated name, but
                                        // registry value names within one key are unique.
                                        oldLabels.Add(val, (string) rootKey.GetValue(val));
                                        prog += 1;
                                        UpdateBalloonTip(notifyIcon1, prog, max);
                                    }
                                }
                                finally
                                {
                                    rootKey.Close();
                                }
                            }

                            // Read users

                            using (rootKey = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Users"))
                            {
                                try
                                {
                                    // Users are read the same way as labels, one progress step per
                                    // value.
                                    foreach (string val in rootKey.GetValueNames())
                                    {
                                        oldUsers.Add(val, (string) rootKey.GetValue(val));
                                        prog += 1;
                                        UpdateBalloonTip(notifyIcon1, prog, max);
                                    }
                                }
                                finally
                                {
                                    rootKey.Close();
                                }
                            }

                            // Read notes

                            using (rootKey = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Notes"))
                            {
                                try
                                {
                                    // Notes are collected and counted for progress, but the export
                                    // below does not use them.
                                    foreach (string val in rootKey.GetValueNames())
                                    {
                                        oldNotes.Add(val, (string) rootKey.GetValue(val));
                                        prog += 1;
                                        UpdateBalloonTip(notifyIcon1, prog, max);
                                    }
                                }
                                finally
                                {
                                    rootKey.Close();
                                }
                            }

                            // Read saved readings
                            using (rootKey = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\SavedReading"))
                            {
                                try
                                {
                                    // RegEnumValue2 is called directly because each value is
                                    // needed as a raw name and byte buffer, indexed by position.
                                    int loop = 0;
                                    char[] lpValueName = new char[256];
                                    // Both sizes are in/out arguments: the call shrinks them to
                                    // the lengths returned. They must be reset to the full buffer
                                    // size before each call, which the loop does at its end.
                                    int lpcbValueName = lpValueName.Length;
                                    Byte[] lpData = new Byte[256];
                                    int lpcbData = lpData.Length;

                                    // Enumeration stops at result 259, the Win32
                                    // ERROR_NO_MORE_ITEMS code.
                                    while (CERegistryKey.RegEnumValue2(rootKey.Handle, loop, lpValueName, ref lpcbValueName, 0, 0, lpData, ref lpcbData) != 259)
                                    {
                                        // A value name that is not an integer makes int.Parse
                                        // throw. The data is decoded as UTF-16 over all 256 bytes,
                                        // so the string carries trailing NUL characters.
                                        // WriteNewValuesToPDA trims those before writing kept
                                        // readings back.
                                        savedReadings.Add(int.Parse(new string(lpValueName, 0, lpcbValueName)), System.Text.Encoding.Unicode.GetString(lpData));
                                        prog += 1;
                                        UpdateBalloonTip(notifyIcon1, prog, max);
                                        // loop is the enumeration index passed to the next call.
                                        loop += 1;
                                        lpcbValueName = lpValueName.Length;
                                        lpcbData = lpData.Length;
                                        for (int i = 0; i < lpData.Length; i++)
                                        {
                                            // Zeroing both buffers stops a shorter value from
                                            // picking up leftover bytes from a longer value read
                                            // before it.
                                            lpData[i] = 0;
                                        }
                                        for (int i = 0; i < lpValueName.Length; i++)
                                        {
                                            lpValueName[i] = '\0';
                                        }
                                    }
                                }
                                finally
                                {
                                    rootKey.Close();
                                }
                            }
                            // Open existing file (or new) object
                            ExcelFile xlsFile = new ExcelFile();
                            // headers decides whether the header and title rows are (re)written on
                            // a sheet before saving. It is true for a new workbook.
                            bool headers = true;
                            string filename = string.Empty;
                            // The user may be asked to retry, reconfigure or abort here, and the
                            // configuration tool may run. Nothing has been written to the device
                            // or to disk yet.
                            EstablishFilenameReturn fileStatus = EstablishFilename(ref filename, oldTitle);
                            if (fileStatus == EstablishFilenameReturn.ExitApp)
                            {
                                // Aborting leaves the device's readings in place. The finally
                                // below still disconnects.
                                notifyIcon1.Visible = false;
                                return;
                            }
                            if (fileStatus == EstablishFilenameReturn.Append)
                            {
                                // Appending loads the whole existing workbook, and it is saved
                                // back to the same path later.
                                xlsFile.LoadXls(filename);
                                
                                if (xlsFile.Worksheets["Results 1"] != null)
                                {
                                    // A "Results 1" sheet with no more than two rows (title and
                                    // headers) gets its headers rewritten. A sheet that already
                                    // holds readings keeps its existing headers.
                                    headers = xlsFile.Worksheets["Results 1"].Rows.Count > 2;
                                }
                            }
                            // Determine whether there is a worksheet
                            ExcelWorksheet workSheet;
                            // Open a new worksheet as necessary
                            
                            workSheet = IdentifyLastWorkSheet(xlsFile);
                            // A loaded workbook with no sheets, or a new one, gets "Results 1".
                            if (workSheet == null)
                            {
                                workSheet = GenerateNewWorksheet(xlsFile);
                            }
                            // An empty sheet gives 1. Otherwise the result is the index of the
                            // last allocated row, so the first reading goes at the following row.
                            int RowCountWithinSheet = GetFirstEmptyRow(workSheet);
                            // rowOffset is the running reading number in column A. The block below
                            // continues from the number stored in the last row and falls back to
                            // the row index.
                            int rowOffset = RowCountWithinSheet;
                            // Work out where to start
                            try
                            {
                                // Typically this will have failed, but gets the most recent reading number
                                if (workSheet.Rows[RowCountWithinSheet].Cells[0].Value.GetType() == RowCountWithinSheet.GetType())
                                {
                                    // An int in column A is continued directly. For example, 7
                                    // makes the next reading number 8.
                                    rowOffset = (int) workSheet.Rows[RowCountWithinSheet].Cells[0].Value + 1;
                                }
                                else if (int.TryParse(workSheet.Rows[RowCountWithinSheet].Cells[0].Value.ToString(), out rowOffset) == false)
                                {
                                    // If column A holds text that is not a number, such as the
                                    // "Number" header, numbering starts from the row index
                                    // instead.
                                    rowOffset = RowCountWithinSheet;
                                }
                                else
                                {
                                    // ProcessSavedReading stores numbers as strings, so appended
                                    // files take this branch. For example, 5 title/header/data
                                    // rows give row index 4; if that row holds "3", the next
                                    // number is 4, written at row 5.
                                    rowOffset += 1;
                                }
                            }
                            catch (NullReferenceException)
                            {
                                // on a newly set up file, all is okay
                                rowOffset = 1;
                            }
                            // Loop through the saved readings
                            foreach (KeyValuePair<int, String> pair in savedReadings)
                            {
                                // parse the data stuffs
                                if (!ProcessSavedReading(pair.Value, workSheet, RowCountWithinSheet, rowOffset, oldLabels,
                                    oldUsers, oldUnits, person))
                                    keptReadings.Add(pair.Key, pair.Value);

                                // if necessary spawn another worksheet
                                if (RowCountWithinSheet > 65500)
                                {
                                    // The switch happens once the row index passes 65500, staying
                                    // under the .xls limit of 65,536 rows per sheet. The new sheet
                                    // is named one above the highest existing number.
                                    workSheet = GenerateNewWorksheet(xlsFile);
                                    // The increment below makes this 1, so the next reading is
                                    // written at row 2, under the title in row 0 and the headers
                                    // in row 1.
                                    RowCountWithinSheet = 0;
                                    if (headers)
                                    {
                                        // The sheet is still empty, so the column widths set here
                                        // come from empty columns.
                                        CreateHeadersOnWorkSheet(oldTitle, workSheet);
                                    }

                                    // From this point every later sheet, including the last one,
                                    // is given headers.
                                    headers = true;
                                }
                                // The number and row advance even when ProcessSavedReading skipped
                                // the reading. The skipped row stays empty and its number is not
                                // reused; the reading itself stays on the device.
                                rowOffset += 1;
                                RowCountWithinSheet += 1;
                                prog += 1;
                                UpdateBalloonTip(notifyIcon1, prog, max);
                            }

                            // The file is saved whenever the device had readings, also when the
                            // last one filled a sheet and left a new, empty one. With no
                            // readings nothing is written.
                            if (savedReadings.Count > 0)
                            {
                                // save the file object
                                if (headers)
                                {
                                    // Headers are written last, so the column widths can be
                                    // measured against the reading rows now on the sheet.
                                    CreateHeadersOnWorkSheet(oldTitle, workSheet);
                                }
                                // SaveXls overwrites an existing file at this path. A failure
                                // throws before WriteNewValuesToPDA runs.
                                xlsFile.SaveXls(filename);
                            }

                            // Write-back runs only after the workbook was saved without an
                            // exception. The device's saved readings are therefore cleared only
                            // once exported, and those not exported are put back.
                            WriteNewValuesToPDA(ref notifyIcon1, current, ref prog, ref max, keptReadings);

                            // The tray icon is removed and added again.
                            notifyIcon1.Visible = false;
                            notifyIcon1.Visible = true;
                
                        }
                        finally
                        {
                            // The RAPI link is closed on both normal completion and exception.
                            m_oRapi.Disconnect();
                        }
                    }
                    catch (ExternalException)
                    {
                        // RAPI failures are reported as an ExternalException, or a type derived
                        // from it, and are shown as a balloon. Other exceptions reach the general
                        // handler below.
                        notifyIcon1.ShowBalloonTip(30, title,
                                @"ThermaPalm Basic+ Synchronisation suffered a fatal error from RAPI.",
                                ToolTipIcon.Error);
                    }
                }
                else
                {
                    // A run with no docked device does nothing apart from this message.
                    notifyIcon1.ShowBalloonTip(30, title, @"No device is currently connected to sync to",
                        ToolTipIcon.Error);
                    return;
                }

                // The icon is hidden here on the success path and after a RAPI failure, so it does
                // not linger once the process ends.
                notifyIcon1.Visible = false;
            }
            catch (Exception tpe)
            {
                // Exceptions from any stage, including file choice, workbook saving and device
                // write-back, are reported as one text block in a message box.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(
                    "ThermaPalm Basic+ encountered an error which it was unable to handle. Please contact technical support for more information.");
                sb.AppendLine(string.Empty);
                // TargetSite gives the method that threw, not a source line.
                sb.AppendLine("Error was " + tpe.GetType() + " at line " + tpe.TargetSite);
                sb.AppendLine(tpe.Message);
                sb.AppendLine(tpe.StackTrace);
                if (tpe.InnerException != null)
                {
                    sb.AppendLine("An inner exception was " + tpe.InnerException.GetType() + " at line " + tpe.InnerException.TargetSite);
                    sb.AppendLine(tpe.InnerException.Message);
                    sb.AppendLine(tpe.InnerException.StackTrace);
                }
                else
                {
                    sb.AppendLine("There was no inner exception.");
                }
                sb.AppendLine(string.Empty);
                sb.AppendLine("Do you wish to copy this to the clipboard, so you can email it to support?");
                if (MessageBox.Show(sb.ToString(), "ThermaPalm Basic+ Sync error", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Error) == DialogResult.Yes)
                {
                    // The same text as the message box is copied only if the user answers Yes.
                    Clipboard.SetText(sb.ToString());
                }
                
            }
        }

        /// <summary>
        /// Replaces the device's settings, labels, users and notes with the contents of chosenFile,
        /// then removes the SavedReading key, keeping only keptReadings in it. Each progress step
        /// covers one key written.
        /// </summary>
        private static void WriteNewValuesToPDA(ref NotifyIcon notifyIcon1, string chosenFile, ref int prog, ref int max, IDictionary<int, string> keptReadings)
        {
            // The data file is parsed again here, so the values written come from it at this
            // moment.
            INISupport ini = new INISupport(chosenFile);

            // if we've got this far in the synchronisation, the forward sync has succeeded and
            // we should replace the information on the PDA with what's in the database.

            string[] labelKeys = ini.ReadKeys("Labels");
            // Each key listed in a section becomes one registry value of the same name on the
            // device.
            string[] userKeys = ini.ReadKeys("Users");
            string[] noteKeys = ini.ReadKeys("Notes");

            // These settings use the same codes Main reads: "F" becomes 1, "K" becomes 2, and any
            // other text becomes 0 (Celsius).
            string newTitle = ini.ReadValue("Settings", "name");
            string units = ini.ReadValue("Settings", "units");

            // The Title and Units values are overwritten in place rather than the whole key being
            // deleted first.
            using (CERegistryKey settings = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Settings"))
            {
                settings.SetValue("Title", newTitle);
                // The comparison is exact and case-sensitive, so "f" is stored as 0 (Celsius).
                if (units.CompareTo("F") == 0)
                {
                    settings.SetValue("Units", (uint) 1);
                }
                else if (units.CompareTo("K") == 0)
                {
                    settings.SetValue("Units", (uint) 2);
                }
                else
                {
                    settings.SetValue("Units", (uint) 0);
                }
            }
// delete the labels subkeys
            try
            {
                // Deleting the whole key first means labels removed on the desktop also disappear
                // from the device. The empty catch lets a key that does not exist pass.
                CERegistry.CurrentUser.DeleteSubKeyTree("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Labels");
            }
            catch (System.ArgumentException)
            {
            }

            // The key is recreated even when the INI section is empty, leaving an empty Labels key
            // on the device.
            using (CERegistryKey key = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Labels"))
            {
                foreach (string keyname in labelKeys)
                {
                    // The empty-string default stores an empty value rather than skipping the
                    // name.
                    key.SetValue(keyname, ini.ReadValue("Labels", keyname, ""));
                    prog += 1;
                    UpdateBalloonTip(notifyIcon1, prog, max);
                }
            }

            try
            {
                // Users are replaced the same way as labels.
                CERegistry.CurrentUser.DeleteSubKeyTree("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Users");
            }
            catch (System.ArgumentException)
            {
            }

            using (CERegistryKey key = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Users"))
            {
                foreach (string keyname in userKeys)
                {
                    key.SetValue(keyname, ini.ReadValue("Users", keyname, ""));
                    prog += 1;
                    UpdateBalloonTip(notifyIcon1, prog, max);
                }
            }

            try
            {
                // Notes are replaced the same way.
                CERegistry.CurrentUser.DeleteSubKeyTree("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Notes");
            }
            catch (System.ArgumentException)
            {
            }

            using (CERegistryKey key = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Notes"))
            {
                foreach (string keyname in noteKeys)
                {
                    key.SetValue(keyname, ini.ReadValue("Notes", keyname, ""));
                    prog += 1;
                    UpdateBalloonTip(notifyIcon1, prog, max);
                }
            }

            try
            {
                // Every saved reading is removed here, because Main has just exported them. Only
                // the ones in keptReadings are put back below.
                CERegistry.CurrentUser.DeleteSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\SavedReading");
            }
            catch (System.ArgumentException)
            {
            }
            // Kept readings keep their original numeric names. The trailing NULs left by the raw
            // byte read are trimmed, so the stored strings match what was on the device.
            if (keptReadings.Count > 0)
                using (CERegistryKey key = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\SavedReading"))
                    foreach (KeyValuePair<int, string> pair in keptReadings)
                        key.SetValue(pair.Key.ToString(CultureInfo.InvariantCulture), pair.Value.TrimEnd('\0'));
        }

        /// <summary>
        /// Returns the device's Ident\Name value, or an empty string when it is absent.
        /// CreateSubKey creates the Ident key if it is missing.
        /// </summary>
        private static string GetPDAName()
        {
            string person = string.Empty;
            using (CERegistryKey key = CERegistry.LocalMachine.CreateSubKey(@"Ident"))
            {
                person = (string) key.GetValue("Name", string.Empty);
            }
            return person;
        }

        /// <summary>
        /// Loads "notifyIcon1.Icon" from the resource set belonging to type. The cast throws if
        /// that resource is not an Icon.
        /// </summary>
        private static Icon GetFormIcon(Type type)
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(type);
            return ((Icon) (resources.GetObject("notifyIcon1.Icon")));
        }

        /// <summary>
        /// Gets the executable registered as the open command for the data file type, for use by
        /// OpenConfigurationProvider. It returns null when the command is missing, empty, or points
        /// to a file that does not exist.
        /// </summary>
        private static string GetManageAppPath()
        {

            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"ThermaPalm Basic+ file\shell\open\command"))
            {
                object value = key.GetValue(null);

                if (value != null)
                {
                    string commandline = value as string, returnValue;
                    if (string.IsNullOrEmpty(commandline))
                        returnValue = null;
                    else
                    {
                        // With a command such as "x.exe" "%1", removing the quoted "%1"
                        // placeholder and then trimming spaces and quotes from both ends leaves
                        // x.exe.
                        commandline = commandline.Replace("\"%1\"", string.Empty);
                        commandline = commandline.Trim(new[] {' ', '"'});
                        if (File.Exists(commandline))
                            returnValue = commandline;
                        else
                            returnValue = null;
                    }
                    return returnValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Lays out the fixed frame of a results sheet. Row 1 holds the twelve column headers in
        /// bordered cells, and row 0 holds the device title merged over columns A to L. Each
        /// column's width is then set from its widest text.
        /// </summary>
        private static void CreateHeadersOnWorkSheet(string oldTitle, ExcelWorksheet ws)
        {
            ws.Rows[1].Cells[0].Value = "Number";
            ws.Rows[1].Cells[1].Value = "Result";
            ws.Rows[1].Cells[2].Value = "Date";
            ws.Rows[1].Cells[3].Value = "Time";
            ws.Rows[1].Cells[4].Value = "Operator";
            ws.Rows[1].Cells[5].Value = "Label";
            ws.Rows[1].Cells[6].Value = "High Limit";
            ws.Rows[1].Cells[7].Value = "Low Limit";
            ws.Rows[1].Cells[8].Value = "Reading";
            ws.Rows[1].Cells[9].Value = "Units";
            ws.Rows[1].Cells[10].Value = "Notes";
            ws.Rows[1].Cells[11].Value = "PDA Name";

            ws.Rows[1].Cells[0].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom | MultipleBorders.Left, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[1].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[2].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[3].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[4].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[5].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[6].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[7].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[8].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[9].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[10].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            ws.Rows[1].Cells[11].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom | MultipleBorders.Right, System.Drawing.Color.Black, LineStyle.Thin);

            // The merged range A1:L1 matches the twelve header columns, so the title spans the
            // whole table.
            ws.Rows[0].Cells.GetSubrange("A1", "L1").Merged = true;
            ws.Rows[0].Cells[0].Value = oldTitle;
            // Columns are sized after the headers are written, so each width covers at least its
            // header text.
            for (int i = 0; i < 12; i++)
            {
                // A minimum of 2 characters keeps empty columns from collapsing.
                int maxLength = 2;
                CellRangeEnumerator cellRangeEnumerator = ws.Columns[i].Cells.GetReadEnumerator();
                // The first allocated cell of each column is skipped before measuring. In column A
                // this is the merged title, so a long title does not widen that column.
                cellRangeEnumerator.MoveNext();
// ReSharper disable once LoopVariableIsNeverChangedInsideLoop
                while (cellRangeEnumerator.MoveNext())
                {
                    object value = cellRangeEnumerator.CurrentCell.Value;
                    if (value != null)
                    {
                        string text = value.ToString();
                        if (text != null)
                            if (text.Length > maxLength)
                                maxLength = text.Length;
                    }
                }
                // Width is 340 units per character of the longest text. "High Limit" is 10
                // characters, so that column becomes 3400 when nothing longer is below it.
                ws.Columns[i].Width = maxLength*340;
            }
        }

        /// <summary>
        /// Returns the sheet with the highest number in its name, or null when the workbook has no
        /// sheets.
        /// </summary>
        private static ExcelWorksheet IdentifyLastWorkSheet(ExcelFile ef)
        {
            string name = IdentifyLastWorkSheetName(ef);

            return name == null ? null : ef.Worksheets[name];
        }

        /// <summary>
        /// Sheets are ordered by the number taken from their names, and the name with the largest
        /// number is returned. Two sheets that give the same number make SortedList.Add throw.
        /// </summary>
        private static string IdentifyLastWorkSheetName(ExcelFile ef)
        {
            if (ef.Worksheets.Count == 0)
                return null;

            SortedList<int, string> results = new SortedList<int, string>();
            foreach (ExcelWorksheet item in ef.Worksheets)
            {
                results.Add(ExtractNo(item.Name), item.Name);
            }
            return results[results.Keys[results.Count - 1]];
        }

        /// <summary>
        /// Removes every character that is not a digit and parses the rest. "Results 12" gives 12.
        /// A name with no digits, or too many digits for an int, gives 0.
        /// </summary>
        private static int ExtractNo(string name)
        {
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] < '0' || name[i] > '9')
                {
                    name = name.Remove(i, 1);
                    // The index steps back because Remove shifts the next character into position
                    // i.
                    i--;
                }
            }
            name = name.Trim(' ');
            int number;
            if (int.TryParse(name, out number))
                return number;
            return 0;
        }

        /// <summary>
        /// Names the new sheet "Results " followed by one more than the highest existing number.
        /// After "Results 2" comes "Results 3", and an empty workbook gets "Results 1".
        /// </summary>
        private static ExcelWorksheet GenerateNewWorksheet(ExcelFile ef)
        {
            string newWorksheetName = "Results ";

            string currentSheetName = IdentifyLastWorkSheetName(ef);
            if (currentSheetName != null)
            {
                newWorksheetName += ExtractNo(currentSheetName) + 1;
            }
            else
            {
                newWorksheetName += "1";
            }
            return ef.Worksheets.Add(newWorksheetName);
        }

        /// <summary>
        /// Returns 1 for an empty sheet and otherwise the last allocated row index. Main writes
        /// readings at this index plus one onward.
        /// </summary>
        private static int GetFirstEmptyRow(ExcelWorksheet ws)
        {
            return ws.Rows.Count == 0 ? 1 : ws.Rows.Count - 1;
        }

        /// <summary>
        /// Holds the last bar text shown. It is shared by all calls during the run, so an unchanged
        /// bar does not pop a new balloon.
        /// </summary>
        private static string UpdateBalloonTipLastString = string.Empty;
        /// <summary>
        /// Redraws the tray balloon only when the text bar for prog out of max changes. Because the
        /// bar is coarse, many steps often produce no new balloon.
        /// </summary>
        private static void UpdateBalloonTip(NotifyIcon notifyIcon1, int prog, int max)
        {
            string txtProg = GenerateProgressString(prog, max);
            if (txtProg.CompareTo(UpdateBalloonTipLastString) != 0)
            {
                UpdateBalloonTipLastString = txtProg;
                notifyIcon1.ShowBalloonTip(10, @"Synchronising ThermaPalm™ Basic+", txtProg, ToolTipIcon.Info);
            }
        }


        /// <summary>
        /// Writes one reading at row RowCountWithinSheet + 1. A reading whose user or label key is
        /// not on the device is skipped, so no row is written, and false is returned.
        /// </summary>
        private static bool ProcessSavedReading(string serialized, ExcelWorksheet ws, int RowCountWithinSheet, int rowOffset, IDictionary<string, string> oldLabels, IDictionary<string, string> oldUsers, ReadingUnits units, string PDAName)
        {
            // Decodes one saved reading and writes it as a full row. The user and label it refers
            // to must be present in the maps read from the device.
            try
            {
                SavedReading TPSave = new SavedReading();

                TPSave.DeSerialize(serialized);

                Users TPUser = new Users();
                // The numeric user and label ids are turned into strings with the current culture,
                // then matched against the registry value names read by Main.
                if (oldUsers.ContainsKey(TPSave.User.ToString(CultureInfo.CurrentCulture)) == false )
                {
                    return false;
                }
                TPUser.DeSerialize(oldUsers[TPSave.User.ToString(CultureInfo.CurrentCulture)]);

                Labels TPLabel = new Labels();
                if (oldLabels.ContainsKey(TPSave.Label.ToString(CultureInfo.CurrentCulture)) == false)
                {
                    return false;
                }
                TPLabel.DeSerialize(oldLabels[TPSave.Label.ToString(CultureInfo.CurrentCulture)]);
                
                // Take past items and copy them in
                ExcelRow row = ws.Rows[RowCountWithinSheet + 1];
                // The reading number is stored as text. Main's parse branch relies on this when it
                // continues numbering in an appended file.
                row.Cells[0].Value = rowOffset.ToString(CultureInfo.CurrentCulture); // Number
                // Both limits are inclusive: a reading equal to the low or high limit passes.
                // Comparisons are done in Celsius, before any unit conversion.
                if (TPSave.ReadingInC >= TPLabel.LowLimit && TPSave.ReadingInC <= TPLabel.HighLimit)
                {
                    row.Cells[1].Value = "Pass"; // Pas Fail
                }
                else
                {
                    row.Cells[1].Value = "Fail";
                }
                // The date and time come from the current culture and a fixed 24-hour pattern, and
                // are stored as text.
                row.Cells[2].Value = TPSave.ReadingOccurredAt.ToShortDateString(); // Date
                row.Cells[3].Value = TPSave.ReadingOccurredAt.ToString("HH:mm:ss", CultureInfo.CurrentCulture); // Time
                row.Cells[4].Value = TPUser.Username; // Operator
                row.Cells[5].Value = TPLabel.Label; // Label
                // Limits and reading are converted to the device's units, then rounded to the
                // number of decimal places the reading was captured with.
                row.Cells[6].Value = GetRoundedNumber(CToX(TPLabel.HighLimit, units), TPSave); // High Limit
                row.Cells[7].Value = GetRoundedNumber(CToX(TPLabel.LowLimit, units), TPSave); // Low Limit
                row.Cells[8].Value = GetRoundedNumber(CToX(TPSave.ReadingInC, units), TPSave); // Reading
                row.Cells[9].Value = GetUnits(units); // Type
                row.Cells[10].Value = TPSave.Note; // Note
                row.Cells[11].Value = PDAName;

                // if necessary make it red
                row.Cells[0].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom | MultipleBorders.Left,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[1].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Top,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[2].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Top,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[3].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Top,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[4].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Top,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[5].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Top,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[6].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Top,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[7].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Top,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[8].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Top,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[9].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Top,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[10].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Top,
                                      System.Drawing.Color.Black, LineStyle.Thin);
                row.Cells[11].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom | MultipleBorders.Right, System.Drawing.Color.Black, LineStyle.Thin);

                // This condition is the exact opposite of the pass test above, so red text marks
                // exactly the rows labelled Fail.
                if (TPSave.ReadingInC > TPLabel.HighLimit || TPSave.ReadingInC < TPLabel.LowLimit)
                {
                    for (int i = 0; i < 12; i++)
                    {
                        row.Cells[i].Style.Font.Color = System.Drawing.Color.Red;
                    }
                }
                return true;
            }
            catch (KeyNotFoundException)
            {
                // ignore
                return false;
            }
        }

        /// <summary>
        /// decimal.Round uses banker's rounding by default. With one decimal place, 36.65 becomes
        /// 36.6 and 36.75 becomes 36.8.
        /// </summary>
        private static decimal GetRoundedNumber(decimal value, SavedReading sr)
        {
            return decimal.Round(value, sr.CapturedInDP);
        }

        /// <summary>
        /// Gives the unit suffix for the Units column. Any value other than Fahrenheit or Kelvin is
        /// shown as Celsius.
        /// </summary>
        private static string GetUnits(ReadingUnits units)
        {
            switch (units)
            {
                case ReadingUnits.DegreesF:
                    return @"°F";
                case ReadingUnits.Kelvin:
                    return @"K";
            }
            return @"°C";
        }

        /// <summary>
        /// Converts a Celsius value to the display units: 100 °C gives 212 °F, and 0 °C gives
        /// 273.15 K. Decimal arithmetic keeps the 9/5 factor exact for two-place inputs.
        /// </summary>
        private static decimal CToX(decimal celsius, ReadingUnits units)
        {
            switch (units)
            {
                case ReadingUnits.DegreesF:
                    return celsius*9.0M/5.0M + 32;
                case ReadingUnits.Kelvin:
                    return celsius + 273.15M;
                default:
                    return celsius;
            }
        }

        /// <summary>
        /// Counts device labels and users once each, and saved readings twice, to match the read
        /// step and the export step Main takes for each reading.
        /// </summary>
        private static int GetTotalSyncBack()
        {
            return GetTotalSyncHelper("Labels") + GetTotalSyncHelper("Users") + 2*GetTotalSyncHelper("SavedReading");
            
        }

        /// <summary>
        /// Opens, or creates empty, the named key under the device's settings root and returns how
        /// many values it holds. The key is closed even when ValueCount throws.
        /// </summary>
        private static int GetTotalSyncHelper(string value)
        {
            CERegistryKey rootKey = CERegistry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+\\" + value);
            try
            {
                return rootKey.ValueCount;
            }
            finally
            {
                rootKey.Close();
            }
        }

        /// <summary>
        /// Builds a bar of about 25 cells. With max 100, each cell is 4 steps, so value 50 gives 12
        /// '#' and 13 '='. When max is under 50, each cell is one step. A value above max gives
        /// only '#' characters, more than maxUnit of them.
        /// </summary>
        private static string GenerateProgressString(int value, int max)
        {
            // A zero total gives an empty string, which also avoids dividing by zero below.
            if (max == 0)
                return "";
            int units = max/25;
            if (units < 1) units = 1;
            int progUnit = value/units;
            int maxUnit = max/units;
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < progUnit; i++)
            {
                sb.Append("#");
            }
            for (int i = progUnit; i < maxUnit; i++)
            {
                sb.Append("=");
            }
            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// True only when the desktop setting is a string that bool.TryParse reads as true. A
        /// missing value, a non-string value or other text all give false.
        /// </summary>
        private static bool FileForEachPDA
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORLANOR Ltd\ThermaPalm Basic+"))
                {
                    // ReSharper disable PossibleNullReferenceException
                    object temp = key.GetValue("FileForEachPDA", false);
                    // ReSharper restore PossibleNullReferenceException
                    if (temp is string)
                    {
                        bool res;
                        // ReSharper disable AssignNullToNotNullAttribute
                        if (!bool.TryParse(temp as string, out res))
                        // ReSharper restore AssignNullToNotNullAttribute
                            return false;
                        return res;
                    }
                    return false;
                }
            }
        }
        /// <summary>
        /// Reads UseCustomFileName by the same rule as FileForEachPDA: only a string that parses as
        /// true returns true.
        /// </summary>
        private static bool UseExistingFile
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORLANOR Ltd\ThermaPalm Basic+"))
                {
                // ReSharper disable PossibleNullReferenceException
                object temp = key.GetValue("UseCustomFileName", false);
                // ReSharper restore PossibleNullReferenceException
                if (temp is string)
                {
                    bool res;
                    // ReSharper disable AssignNullToNotNullAttribute
                    if (!bool.TryParse(temp as string, out res))
                    // ReSharper restore AssignNullToNotNullAttribute
                        return false;
                    return res;
                }
                return false;
                }
            }
        }
        /// <summary>
        /// Returns the stored custom workbook path. A missing or non-string value gives an empty
        /// string.
        /// </summary>
        private static string CustomFileName
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORLANOR Ltd\ThermaPalm Basic+"))
                {
                    // ReSharper disable PossibleNullReferenceException
                    object temp = key.GetValue("CustomFileName", string.Empty);
                    // ReSharper restore PossibleNullReferenceException
                    if (temp is string)
                    {
                        return temp as string;
                    }
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Internal method that internalises the handling of filename queries.
        /// </summary>
        /// <param name="filename">File path along with suitable filename, or an error.</param>
        /// <param name="oldTitle">PDA title.</param>
        /// <returns>ExitApp if the user chooses to stop, NoAppend if we should create a new worksheet, or Append if that is what is required.</returns>
        private static EstablishFilenameReturn EstablishFilename(ref string filename, string oldTitle)
        {
            // Each retry or reconfiguration goes round again, re-reading the desktop settings,
            // because the configuration tool may have changed them.
            while (true)
            {
                if (UseExistingFile)
                {
                    string name = CustomFileName;
                    if (FileForEachPDA)
                    {
                        if (string.IsNullOrEmpty(name) == false)
                        {
                            // The device name goes in square brackets before the last dot, so
                            // "log.xls" becomes "log [name].xls" and each device gets its own
                            // workbook. The name must contain a dot for the Substring calls.
                            name = name.Substring(0, name.LastIndexOf('.')) + @" [" + GetPDAName() + @"]" +
                                   name.Substring(name.LastIndexOf('.'));
                        }
                        // In per-device mode a workbook that does not exist yet is created as new,
                        // rather than reported as missing.
                        if (!File.Exists(name))
                        {
                            filename = name;
                            return EstablishFilenameReturn.NoAppend;
                        }
                    }
                    // test whether it's open
                    if (!CanOpenFile(name))
                    {
                        RetryAbortOrConfigure action = PromptUserAppendFileNotExistOrInUse();
                        if (action == RetryAbortOrConfigure.ExitApp)
                        {
                            return EstablishFilenameReturn.ExitApp;
                        }
                        if (action == RetryAbortOrConfigure.Retry)
                            continue;
                        // After the configuration tool closes, control falls to the end of the
                        // loop body and the check runs again.
                        OpenConfigurationProvider();
                    }
                    else
                    {
                        filename = name;
                        // Append makes Main load this workbook and continue on its last sheet.
                        return EstablishFilenameReturn.Append;
                    }
                }
                else
                {
                    string directory = string.Empty;
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORLANOR Ltd\ThermaPalm Basic+"))
                    {
                        // A generated-name run needs an existing, writable InitialDirectory. If it
                        // is missing, the user can reconfigure or abort.
                        object insideObj = key.GetValue("InitialDirectory", null);
                        if (insideObj != null)
                        {
                            directory = insideObj as string;
                        }
                    }
                    if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory) || !CanCreateFileIn(directory))
                    {
                        if (PromptUserNoDirectoryReconfigureOrAbort())
                        {
                            OpenConfigurationProvider();
                            continue;
                        }
                        return EstablishFilenameReturn.ExitApp;
                    }
                    // A new workbook is named from the device title plus the current date and
                    // time. The date order follows whether the culture's month-day pattern starts
                    // with the day, and an order tag is added to the name. Hyphens are used
                    // because the path cannot contain slashes or colons.
                    string filenamePart = oldTitle;
                    System.Globalization.CultureInfo userCI = System.Windows.Forms.Application.CurrentCulture;
                    // ReSharper disable PossibleNullReferenceException
                    if (userCI.DateTimeFormat.MonthDayPattern.StartsWith("d",
                        System.StringComparison.CurrentCultureIgnoreCase))
                        
                        filenamePart += " (" + DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.CurrentCulture) +
                                "[dd-mm-yyy] " + DateTime.Now.ToString("HH-mm-ss", CultureInfo.CurrentCulture) + ").xls";
                    else
                        filenamePart += " (" + DateTime.Now.ToString("MM-dd-yyyy", CultureInfo.CurrentCulture) +
                                "[mm-dd-yyyy] " + DateTime.Now.ToString("HH-mm-ss", CultureInfo.CurrentCulture) + ").xls";
// ReSharper restore PossibleNullReferenceException
                    filename = Path.Combine(directory, filenamePart);
                    // NoAppend makes Main start a fresh ExcelFile, which SaveXls then writes to
                    // this path.
                    return EstablishFilenameReturn.NoAppend;
                }
            }
        }

        /// <summary>
        /// Returns true only if the file exists and can be opened for writing at this moment.
        /// OpenWrite does not truncate, and the stream is closed at once.
        /// </summary>
        private static bool CanOpenFile(string fileName)
        {
            if (!File.Exists(fileName))
                return false;
            try
            {
                using (FileStream s = File.OpenWrite(fileName))
                {
                    s.Close();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Tests whether a directory accepts new files by creating a randomly named file and then
        /// deleting it. Any exception from creating the file means the directory is not writable.
        /// </summary>
        private static bool CanCreateFileIn(string path)
        {
            string fileName = Path.Combine(path, Path.GetRandomFileName());
            try
            {
                StreamWriter sw = File.CreateText(fileName);
                sw.Close();
            }
            catch (Exception)
            {
                return false;
            }
            File.Delete(fileName);
            return true;
        }

        /// <summary>
        /// Returns true when the user picks Reconfigure. Closing the dialog without a choice (a
        /// null result) counts as abort.
        /// </summary>
        private static bool PromptUserNoDirectoryReconfigureOrAbort()
        {
            TaskButton tbReconfigure = new TaskButton(PubRes.settingsIcon, "Reconfigure Sync",
                "Allows you to set-up the sync.");
            TaskButton tbAbort = new TaskButton(PubRes.abortIcon, "Abort Sync",
                "PDA readings are safe.");

            TaskButton result = TaskDialog.Show(null, SystemIcons.Question,
                "ThermaPalm Basic+ Configuration Error", null,
                "ThermaPalm Basic+ is unable to find the directory to sync into. What would you like to do?",
                new[] {tbReconfigure, tbAbort}, null, null);
            // Buttons are told apart by the start of their action text, so these checks must match
            // the labels given above.
            if (result == null || result.ActionText.StartsWith("Abort"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Offers Retry, Reconfigure or Abort when the custom workbook cannot be appended to.
        /// Closing the dialog counts as Abort.
        /// </summary>
        private static RetryAbortOrConfigure PromptUserAppendFileNotExistOrInUse()
        {
            TaskButton tbRetry = new TaskButton(PubRes.retryIcon, "Retry",
                "You close the file in Excel and then Retry.");
            TaskButton tbReconfigure = new TaskButton(PubRes.settingsIcon, "Reconfigure Sync",
                "Allows you to set-up the sync.");
            TaskButton tbAbort = new TaskButton(PubRes.abortIcon, "Abort Sync",
                "PDA readings are safe.");

            TaskButton result = TaskDialog.Show(null, SystemIcons.Question,
                "ThermaPalm Basic+ Configuration Error", null,
                "ThermaPalm Basic+ is unable to append to the file. What would you like to do?",
                new[] {tbRetry, tbReconfigure, tbAbort}, null, null);
            if (result == null || result.ActionText.StartsWith("Abort"))
            {
                return RetryAbortOrConfigure.ExitApp;
            }
            if (result.ActionText.StartsWith("Reconfigure"))
            {
                return RetryAbortOrConfigure.Reconfigure;
            }
            return RetryAbortOrConfigure.Retry;
        }

        /// <summary>
        /// Starts the registered desktop application with -doConfigure and blocks the sync until it
        /// exits. The caller then re-reads the settings it may have changed.
        /// </summary>
        private static void OpenConfigurationProvider()
        {
            string exeFileName = GetManageAppPath();
            Process myProc = Process.Start(exeFileName, "-doConfigure");
            // Each pass waits up to 50 ms for exit, then sleeps another 50 ms.
            while (!myProc.WaitForExit(50))
            {
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The three outcomes of EstablishFilename: stop the run, write a new workbook, or append
        /// to an existing one.
        /// </summary>
        private enum EstablishFilenameReturn
        {
            ExitApp = 1,
            NoAppend = 2,
            Append = 3
        }

        /// <summary>
        /// The three choices from the append prompt. EstablishFilename turns each into a stop,
        /// another attempt, or a run of the configuration tool.
        /// </summary>
        private enum RetryAbortOrConfigure
        {
            ExitApp,
            Retry,
            Reconfigure
        }
    }
}
