/*
 * Copies settings, labels and users from a local file onto a connected Windows CE device's
 * registry, then exports the device's saved readings to an Excel workbook and deletes them from
 * the device. All work runs from the button click: connect over RAPI, load the file, overwrite the
 * settings, replace the label and user values, then turn each saved reading into one worksheet
 * row. Labels, users and units are captured from the device before they are overwritten, so
 * readings are reported against the values in force when they were taken. Progress appears as a
 * text bar in tray balloon tips.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using OpenNETCF.Desktop.Communication;
using System.Security.Permissions;
using System.IO;
using System.Resources;
using GemBox.Spreadsheet;

namespace TORLANOR.ThermaPalm.BasicPlus.Sync
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The numbers here do not match the registry's Units encoding (0 = C, 1 = F, 2 = K); the
        /// code maps between them explicitly, and the shown code never sets Unknown.
        /// </summary>
        public enum ReadingUnits { Unknown = 0, DegreesC = 1, DegreesF = 2, Kelvin = 3 }

        /// <summary>
        /// Only builds the designer controls; all sync work waits for the button click.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the whole sync on the UI thread, reporting each step through notifyIcon1 balloons;
        /// the stages must stay in order, because later stages read values that earlier stages save
        /// before overwriting.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            string title = "Synchronising ThermaPalm™ Basic+";
            RAPI rapi = new RAPI();
            if (rapi.DevicePresent)
            {
                // Try and connect
                rapi.Connect(true, 10);
                // Connect does not report failure here, so the Connected flag is checked
                // afterwards.
                if (!rapi.Connected)
                {
                    notifyIcon1.ShowBalloonTip(30, title, "Unable to establish RAPI Connection to device", ToolTipIcon.Error);
                    return;
                }
                // we are connected
                try
                {
                    int progress;
                    // Stage 1 is to load inbound data
                    string inPath = Path.Combine(
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ThermaPalm Basic+"),
                        "current.tpb");
                    // This return is inside the try, so the finally still disconnects from the
                    // device.
                    if (!File.Exists(inPath))
                    {
                        notifyIcon1.ShowBalloonTip(30, title, "File to synchronise is not present, unable to proceed.", ToolTipIcon.Error);
                        return;
                     
                    }
                    // Keyed by registry value name; they keep the device's labels and users from
                    // before this sync, because saved readings refer to those keys.
                    Dictionary<string,string> oldLabels = new Dictionary<string, string>();
                    Dictionary<string,string> oldUsers = new Dictionary<string, string>();

                    // The file is read through INISupport with sections Settings, Labels and
                    // Users.
                    INISupport inFile = new INISupport(inPath);

                    // Determine how much data we will need to copy
                    string[] newLabels = inFile.ReadKeys("Labels");
                    string[] newUsers = inFile.ReadKeys("Users");

                    // The total matches every later progress step: 5 plus 2 for settings, one per
                    // old and one per new label and user, and two per reading (export and delete).
                    // With 3 old and 4 new labels, 2 old and 2 new users and 5 readings: 7 + 4 + 2
                    // + (3 + 2 + 10) = 28.
                    int totalProgress = 7 + newLabels.GetLength(0) + newUsers.GetLength(0) + GetTotalSyncBack();

                    // The first 5 steps stand for connecting and loading the file.
                    progress = 5;
                    notifyIcon1.ShowBalloonTip(10, title, GenerateProgressString(progress, totalProgress), ToolTipIcon.Info);
                    // Copy in settings for device
                    string newTitle = inFile.ReadValue("Settings", "name");
                    string newUnits = inFile.ReadValue("Settings","units");

                    string savedTitle;
                    ReadingUnits savedUnits;

                    // CreateSubKey opens the key or creates it if absent, so a device without
                    // earlier settings still works.
                    CERegistryKey rootKey = CERegistry.CurrentUser.CreateSubKey(@"Software\TORLANOR Ltd\ThermaPalm Basic+\Settings");
                    try
                    {
                        // The title is read before being overwritten, because it names the output
                        // workbook and heads the worksheet.
                        savedTitle = (string)rootKey.GetValue("Title", "No Title");
                        // The value must be stored as a UInt32, or the cast throws; a missing
                        // value gives 0 and so Celsius.
                        int units = (int)(UInt32)rootKey.GetValue("Units", 0u);
                        // Maps the registry encoding to the enum; anything other than 1 or 2
                        // counts as Celsius. These are the units the stored readings are reported
                        // in.
                        switch (units)
                        {
                            case 1:
                                savedUnits = ReadingUnits.DegreesF;
                                break;
                            case 2:
                                savedUnits = ReadingUnits.Kelvin;
                                break;
                            default:
                                savedUnits = ReadingUnits.DegreesC;
                                break;
                        }
                        // Save settings back to device
                        rootKey.SetValue("Title", newTitle);
                        // Only exact matches of "F" or "K" choose Fahrenheit or Kelvin; any other
                        // text writes 0, Celsius.
                        if (newUnits.CompareTo("F") == 0)
                        {
                            rootKey.SetValue("Units", 1u);
                        }
                        else if (newUnits.CompareTo("K") == 0)
                        {
                            rootKey.SetValue("Units", 2u);
                        }
                        else
                        {
                            rootKey.SetValue("Units", 0u);
                        }
                    }
                    finally { rootKey.Close(); }

                    // Settings stage finished, which makes up the 2 steps counted for it.
                    progress += 2;
                    notifyIcon1.ShowBalloonTip(10, title, GenerateProgressString(progress, totalProgress), ToolTipIcon.Info);

                    // Sync up Labels
                    rootKey = CERegistry.CurrentUser.CreateSubKey(@"Software\TORLANOR Ltd\ThermaPalm Basic+\Labels");
                    try
                    {
                        string[] labelValueNames = rootKey.GetValueNames();
                        foreach (string valueName in labelValueNames)
                        {
                            // Each old label is saved and then deleted, so after this stage the
                            // key holds exactly the file's labels.
                            oldLabels.Add(valueName, (string)rootKey.GetValue(valueName));
                            rootKey.DeleteValue(valueName);
                            progress++;
                            notifyIcon1.ShowBalloonTip(10, title, GenerateProgressString(progress, totalProgress), ToolTipIcon.Info);
                        }

                        foreach (string valueName in newLabels)
                        {
                            // A key listed in the file is written with "" as its fallback value.
                            rootKey.SetValue(valueName, inFile.ReadValue("Labels", valueName, ""));
                            progress++;
                            notifyIcon1.ShowBalloonTip(10, title, GenerateProgressString(progress, totalProgress), ToolTipIcon.Info);
                        }
                    }
                    finally { rootKey.Close(); }

                    // Sync up Users
                    rootKey = CERegistry.CurrentUser.CreateSubKey(@"Software\TORLANOR Ltd\ThermaPalm Basic+\Users");
                    try
                    {
                        string[] usersValueNames = rootKey.GetValueNames();
                        foreach (string valueName in usersValueNames)
                        {
                            // Same replace pattern as the labels, keeping the old users for the
                            // reading lookups.
                            oldUsers.Add(valueName, (string)rootKey.GetValue(valueName));
                            rootKey.DeleteValue(valueName);
                            progress++;
                            notifyIcon1.ShowBalloonTip(10, title, GenerateProgressString(progress, totalProgress), ToolTipIcon.Info);
                        }

                        foreach (string valueName in newUsers)
                        {
                            // New users come only from the file's Users section.
                            rootKey.SetValue(valueName, inFile.ReadValue("Users", valueName, ""));
                            progress++;
                            notifyIcon1.ShowBalloonTip(10, title, GenerateProgressString(progress, totalProgress), ToolTipIcon.Info);

                        }
                    }
                    finally { rootKey.Close(); }


                    // Now save readings back to local storage
                    rootKey = CERegistry.CurrentUser.CreateSubKey(@"Software\TORLANOR Ltd\ThermaPalm Basic+\SavedReading");
                    try
                    {
                        //create an instance of ExcelFile class
                        ExcelFile ef = new ExcelFile();

                        //create new worksheet
                        ExcelWorksheet ws = ef.Worksheets.Add("Results");

                        // NumberAsStringSorter fixes the row order and so the Number column.
                        string[] readingValueNames = rootKey.GetValueNames();
                        Array.Sort(readingValueNames, new NumberAsStringSorter());
                        // Row numbers start at 1; worksheet rows 0 and 1 are reserved for the
                        // title and header, so reading n goes to row n + 1.
                        int rowCount = 1;
                        foreach (string valueName in readingValueNames)
                        {
                            // Units are savedUnits, read before the Units value was replaced, so
                            // readings appear in the units the device used when recording them.
                            ProcessSavedReading(
                                (string)rootKey.GetValue(valueName),
                                ws, rowCount,
                                oldLabels, oldUsers,
                                savedUnits);
                            rowCount++;
                            progress++;
                            notifyIcon1.ShowBalloonTip(10, title, GenerateProgressString(progress, totalProgress), ToolTipIcon.Info);


                        }
                        // All of them were copied successfully, so write out the results file
                        string ofn = savedTitle + " (" + DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.CurrentCulture) + " " + DateTime.Now.ToString("HH-mm-ss", CultureInfo.CurrentCulture) + " ).xls";
                        // Output goes under the shared application data folder; CreateDirectory
                        // makes both nested folders if needed.
                        string ofPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ThermaPalm Basic+\Output");
                        if (!Directory.Exists(ofPath))
                        {
                            Directory.CreateDirectory(ofPath);
                        }
                        // rowCount is still 1 when there were no readings; then neither header nor
                        // file is written.
                        if (rowCount > 1)
                        {
                            ws.Rows[0].Cells[0].Value = savedTitle;
                            ws.Rows[1].Cells[0].Value = "Number";
                            ws.Rows[1].Cells[1].Value = "Date";
                            ws.Rows[1].Cells[2].Value = "Time";
                            ws.Rows[1].Cells[3].Value = "Operator";
                            ws.Rows[1].Cells[4].Value = "Label";
                            ws.Rows[1].Cells[5].Value = "High Limit";
                            ws.Rows[1].Cells[6].Value = "Low Limit";
                            ws.Rows[1].Cells[7].Value = "Reading";
                            ws.Rows[1].Cells[8].Value = "Units";
                            ws.Rows[1].Cells[9].Value = "Result";
                            ws.Rows[1].Cells[10].Value = "Notes";
                            // Border header row
                            ws.Rows[1].Cells[0].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Left | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
                            ws.Rows[1].Cells[1].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
                            ws.Rows[1].Cells[2].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
                            ws.Rows[1].Cells[3].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
                            ws.Rows[1].Cells[4].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
                            ws.Rows[1].Cells[5].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
                            ws.Rows[1].Cells[6].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
                            ws.Rows[1].Cells[7].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
                            ws.Rows[1].Cells[8].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
                            ws.Rows[1].Cells[9].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
                            ws.Rows[1].Cells[10].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Right | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);

                            // Autofit the columns
                            for (int i = 0; i < 11; i++)
                            {
                                // Autofit runs after all rows are filled so widths cover the data
                                // as well as the headers.
                                ws.Columns[i].AutoFit();
                            }

                            // The file name holds the saved title plus date and time to the
                            // second, so syncs in different seconds write separate files.
                            ef.SaveXls(Path.Combine(ofPath, ofn));
                        }

                        // Now clear out the saved readings
                        foreach (string valueName in readingValueNames)
                        {
                            // Deletion starts only after the workbook has been saved. An exception
                            // from ProcessSavedReading or from the save leaves all readings on the
                            // device.
                            rootKey.DeleteValue(valueName);
                            // Deletion steps are the second count per reading in GetTotalSyncBack.
                            progress++;
                            notifyIcon1.ShowBalloonTip(10, title, GenerateProgressString(progress, totalProgress), ToolTipIcon.Info);
                        }
                    }
                    finally { rootKey.Close(); }

                    // finished
                    this.notifyIcon1.Visible = false;
                    // Hiding and showing the icon again clears the last progress balloon.
                    this.notifyIcon1.Visible = true;
                }
                finally { rapi.Disconnect(); }
            }
            else
            {
                // DevicePresent was false, so no connection was tried and nothing changed.
                notifyIcon1.ShowBalloonTip(30, title, "No device is currently connected to sync to", ToolTipIcon.Error);
            }
        }

        /// <summary>
        /// Writes one reading into worksheet row RowCount + 1. User and label are looked up by
        /// their number in the pre-sync dictionaries; the indexer throws if the key is absent,
        /// which stops the export before any reading is deleted.
        /// </summary>
        static void ProcessSavedReading(string serialized, ExcelWorksheet ws, int RowCount, Dictionary<string, string> oldLabels, Dictionary<string, string> oldUsers, ReadingUnits units)
        {
            // Deserialise into our data structure
            SavedReading sr = new SavedReading();
            // The SavedReading text holds the reading in Celsius, its user and label numbers,
            // time, note and decimal places.
            sr.DeSerialize(serialized);

            // Deserialise Users and Labels that were used
            Users user = new Users();
            user.DeSerialize(oldUsers[sr.User.ToString(CultureInfo.CurrentCulture)]);

            Labels label = new Labels();
            // Limits come from the label as it stood when the reading was taken, not from the
            // newly synced labels.
            label.DeSerialize(oldLabels[sr.Label.ToString(CultureInfo.CurrentCulture)]);


            // Now write it out
            ExcelRow row = ws.Rows[RowCount + 1];
            // Number
            row.Cells[0].Value = RowCount.ToString(CultureInfo.CurrentCulture);
            // Date
            row.Cells[1].Value = sr.ReadingOccurredAt.ToShortDateString();
            // Time
            row.Cells[2].Value = sr.ReadingOccurredAt.ToString("HH:mm:ss", CultureInfo.CurrentCulture);
            // Operator
            row.Cells[3].Value = user.Username;
            // Label
            row.Cells[4].Value = label.Label;
            // High Limit
            row.Cells[5].Value = CToX(label.HighLimit, units).ToString(GetNoDPFormat(sr), CultureInfo.CurrentCulture);
            // Low Limit
            row.Cells[6].Value = CToX(label.LowLimit, units).ToString(GetNoDPFormat(sr), CultureInfo.CurrentCulture);
            // Reading
            row.Cells[7].Value = CToX(sr.ReadingInC, units).ToString(GetNoDPFormat(sr), CultureInfo.CurrentCulture);
            // Result
            if (sr.ReadingInC >= label.LowLimit &&
                sr.ReadingInC <= label.HighLimit)
            {
                // Pass when the Celsius reading lies within the label's inclusive limits; the test
                // uses raw Celsius values, so converting and rounding for display never change the
                // result.
                row.Cells[9].Value = "P";
            }
            else
            {
                row.Cells[9].Value = "F";
            }
            // Units
            row.Cells[8].Value = GetUnits(units);
            // Notes
            row.Cells[10].Value = sr.Note.ToString();

            // Border
            row.Cells[0].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Left | MultipleBorders.Bottom , System.Drawing.Color.Black, LineStyle.Thin);
            row.Cells[1].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            row.Cells[2].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            row.Cells[3].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            row.Cells[4].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            row.Cells[5].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            row.Cells[6].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            row.Cells[7].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            row.Cells[8].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            row.Cells[9].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, System.Drawing.Color.Black, LineStyle.Thin);
            row.Cells[10].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom | MultipleBorders.Right, System.Drawing.Color.Black, LineStyle.Thin);
        }

        /// <summary>
        /// Picks a format with at least three integer digits and the reading's captured decimal
        /// places; 5.46 with 1 place formats as "005.5" and 98.6 with 0 places as "099".
        /// </summary>
        private static string GetNoDPFormat(SavedReading sr)
        {
            switch (sr.CapturedInDP)
            {
                case 2: return "000.00";
                case 1 : return "000.0";
                default : return "000";
            }
        }

        /// <summary>
        /// Falls back to Celsius for Unknown and DegreesC, matching CToX.
        /// </summary>
        private static string GetUnits(ReadingUnits units)
        {
            switch (units)
            {
                case ReadingUnits.DegreesF:
                    return "°F";
                case ReadingUnits.Kelvin:
                    return "K";
                default:
                    return "°C";
            }
        }

        /// <summary>
        /// Converts a Celsius value to the report units in exact decimal arithmetic: 20 gives 68
        /// for Fahrenheit (20 × 1.8 + 32) and 293.15 for Kelvin.
        /// </summary>
        private static decimal CToX(decimal celsius, ReadingUnits units)
        {
            switch (units)
            {
                case ReadingUnits.DegreesF: return (celsius * (9M / 5M)) + 32M;
                case ReadingUnits.Kelvin : return (celsius + 273.15M);
                default: return celsius;
            } 
        }

        /// <summary>
        /// Readings count twice because each is exported once and deleted once.
        /// </summary>
        private static int GetTotalSyncBack()
        {
            return GetTotalSyncHelper("Labels") + GetTotalSyncHelper("Users") + (2 * GetTotalSyncHelper("SavedReading"));
        }

        private static int GetTotalSyncHelper(string value)
        {
            // Creating the key when absent means a missing key counts as 0 values instead of
            // failing.
            CERegistryKey rootKey = CERegistry.CurrentUser.CreateSubKey(@"Software\TORLANOR Ltd\ThermaPalm Basic+\" + value);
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
        /// Draws a text bar of about 25 characters: '#' for done steps and '=' for the rest.
        /// </summary>
        private static string GenerateProgressString(int value, int max)
        {
            // An empty total yields an empty string instead of dividing by zero.
            if (max == 0)
            {
                return "";
            }
            // Scale value and max to 25
            int scale = max / 25;
            // Totals under 25 divide by 1, so the bar has one character per step.
            if (scale == 0)
            {
                scale = 1;
            }
            // Integer division rounds both down: value 50 of 100 gives scale 4, 12 '#' and 25 − 12
            // = 13 '='.
            value = value / scale;
            int newmax = max / scale;

            StringBuilder sbRet = new StringBuilder();
            sbRet.Append("[");
            // Fill in values
            for (int n = 0; n < value; n++)
            {
                // If value passes newmax, only '#' are drawn and the second loop adds none.
                sbRet.Append("#");
            }
            // Fill in remainder
            for (int n = value; n < newmax; n++)
            {
                // Remaining characters up to the scaled total.
                sbRet.Append("=");
            }
            // The bar is wrapped in square brackets.
            sbRet.Append("]");


            return sbRet.ToString();
        }

    }
}
