/*
 * Lets the user choose how synchronized readings are written: a new dated Excel file in a chosen
 * folder each time, or appending to one chosen file, optionally with a separate file per PDA.
 * Every setting is kept as a value under one HKCU registry key, which each member opens or creates
 * with CreateSubKey. On Load the form builds a sample file name, restores the saved mode, file
 * name, per-PDA flag and folder, and the two CheckedChanged handlers enable the controls for the
 * chosen mode. OK checks the input and writes all settings back, while the two browse buttons save
 * the picked file or folder as soon as their own dialogs return OK.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TORLANOR.ThermaPalm.BasicPlus
{
    /// <summary>
    /// Choose what output to use when receiving file synchronization's...
    /// </summary>
    public class ManageSync : Form
    {
        /// <summary>
        /// Used only as the leading text of the sample file name shown on Load.
        /// </summary>
        private readonly String _logName;
        /// <summary>
        /// Internal use.
        /// </summary>
        public ManageSync(String logName)
        {
            // Controls must exist before the Load handler fills them.
            InitializeComponent();
            _logName = logName;
        }

        /// <summary>
        /// This yields a string holding the custom file name. If result is empty
        /// no custom file name
        /// </summary>
        public String CustomFileName
        {
            get
            {
                String result;
                try
                {
                    // CreateSubKey opens the key or creates it when absent, so a first run reads
                    // defaults instead of failing.
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+"))
                    {
                        // An absent value yields the empty default. A value stored with a
                        // non-string kind makes the cast throw, which the catch below turns into
                        // an empty name.
                        result = (String)key.GetValue("CustomFileName", String.Empty);
                    }
                }
                //no custom file name saved...
                catch (Exception)
                {
                    result = String.Empty;
                }
                return result;
            }
            set
            {
                // Written with the string kind, so the getter's cast succeeds on the next read.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+"))
                {
                    key.SetValue("CustomFileName", value, RegistryValueKind.String);
                }
            }
        }

        static string InitialDirectory
        {
            get
            {
                // Used whenever no folder has been saved, for example on first run.
                string saveTo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ThermaPalm Basic+\\Data Files");

                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+"))
                {
                    object value = key.GetValue("InitialDirectory", null);

                    if (value != null)
                    {
                        // A saved value of a non-string kind gives null through the as cast.
                        saveTo = value as string;
                    }
                }

                return saveTo;
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+"))
                {
                    key.SetValue("InitialDirectory", value, RegistryValueKind.String);
                    key.Close();
                }
            }
        }

        private void okbtn_Click(object sender, EventArgs e)
        {
            // In append mode an empty name is refused, and returning without setting DialogResult
            // keeps the dialog open.
            if (chsConventional.Checked == false && String.IsNullOrEmpty(filenametoappendto.Text))
            {
                MessageBox.Show("You must specify a filename to append to. If you do not wish to do so, choose the 'Create New File every time' mode...",
                    @"Unable to continue", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+"))
            {
                // The two radio buttons share one container, so an unchecked conventional mode
                // means append mode. Conventional mode clears the saved file name.
                if (chsConventional.Checked == true)
                {
                    key.SetValue("UseCustomFileName", false);
                    key.SetValue("CustomFileName", String.Empty);
                }
                else
                {
                    key.SetValue("UseCustomFileName", true);
                    key.SetValue("CustomFileName", filenametoappendto.Text);
                }
                // A bool passed to SetValue is stored as the string "True" or "False", which is
                // why Load reads it back as a String and parses it.
                key.SetValue("FileForEachPDA", CreateForEachPDA.Checked);
            }
            // The folder shown, the default one included, is stored where the sync reads it.
            InitialDirectory = dirSaveBox.Text;
            // Setting DialogResult closes the modal form and reports OK to the caller.
            DialogResult = DialogResult.OK;
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            // The designer also gives cancelBtn DialogResult.Cancel, so Esc and this click both
            // end the dialog the same way.
            DialogResult = DialogResult.Cancel;
        }

        private void ChooseOutputMethods_Load(object sender, EventArgs e)
        {
            StringBuilder initialFilename = new StringBuilder();
            initialFilename.Append(_logName);
            initialFilename.Append(" ");
            CultureInfo culture = Application.CurrentCulture;
            // MonthDayPattern picks the order, ignoring case. For en-GB ("dd MMMM") the date is
            // written day first, and for en-US ("MMMM d") it falls to the month-first branch.
            if (culture.DateTimeFormat.MonthDayPattern.StartsWith("d", StringComparison.CurrentCultureIgnoreCase))
            {
                // dmy, 
                initialFilename.Append(" (");
                initialFilename.Append(DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.CurrentCulture));
                initialFilename.Append(" ");
                initialFilename.Append(DateTime.Now.ToString("HH-mm-ss", CultureInfo.CurrentCulture));
                initialFilename.Append(" [dd-mm-yyy]");
                initialFilename.Append(").xls");
            }
            else
            {
                initialFilename.Append(" (");
                initialFilename.Append(DateTime.Now.ToString("MM-dd-yyyy", CultureInfo.CurrentCulture));
                initialFilename.Append(" ");
                initialFilename.Append(DateTime.Now.ToString("HH-mm-ss", CultureInfo.CurrentCulture));
                initialFilename.Append(" [mm-dd-yyyy]");
                initialFilename.Append(").xls");
            }
            
            // This sample only illustrates the naming pattern and is never saved.
            cnfetfilename.Text = initialFilename.ToString();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\TORLANOR Ltd\\ThermaPalm Basic+"))
            {
                object result = key.GetValue("UseCustomFileName", false);
                // The default is a bool, not a String, so when nothing is saved or the text does
                // not parse, the designer's conventional mode stays selected.
                if (result is String)
                {
                    bool useCustomFileName = false;
                    if (Boolean.TryParse(result as String, out useCustomFileName) == true)
                    {
                        // Checking chsAppend raises both CheckedChanged handlers, which enable the
                        // append controls.
                        chsAppend.Checked = useCustomFileName;
                        chsConventional.Checked = !useCustomFileName;
                        // Read through the open key: under Mono, opening and closing the same key
                        // again here (CustomFileName) loses this key's values, and FileForEachPDA below.
                        if (useCustomFileName == true)
                            filenametoappendto.Text = (String)key.GetValue("CustomFileName", String.Empty);
                    }
                }
                object makeExcelPerPDA = key.GetValue("FileForEachPDA");
                Boolean createExcelPerPDA;

                // A missing value returns null, which leaves the checkbox at its designer default
                // of unchecked. Unparsable text counts as false.
                if(makeExcelPerPDA is String)
                {
                    if(Boolean.TryParse((string)makeExcelPerPDA, out createExcelPerPDA) == false)
                        createExcelPerPDA = false;

                    CreateForEachPDA.Checked = createExcelPerPDA;
                }
            }
            // Read after the key above is disposed, since the property opens the key again itself.
            dirSaveBox.Text = InitialDirectory;
        }

        /// <summary>
        /// Runs on both checking and unchecking. CreateForEachPDA gets the same value from both
        /// handlers, so their firing order does not matter.
        /// </summary>
        private void chsConventional_CheckedChanged(object sender, EventArgs e)
        {
            label1.Enabled = chsConventional.Checked;
            cnfetfilename.Enabled = chsConventional.Checked;
            label2.Enabled = chsConventional.Checked;
            ChooseDirectoryToPutFilesIn.Enabled = chsConventional.Checked;
            dirSaveBox.Enabled = chsConventional.Checked;
            CreateForEachPDA.Enabled = !chsConventional.Checked;
        }

        private void chsAppend_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors chsConventional_CheckedChanged for the append-only controls and warning.
            filenametoappendto.Enabled = chsAppend.Checked;
            ChooseFileToAppendTo.Enabled = chsAppend.Checked;
            warn1.Enabled = chsAppend.Checked;
            warn2.Enabled = chsAppend.Checked;
            warn3.Enabled = chsAppend.Checked;
            CreateForEachPDA.Enabled = chsAppend.Checked;
        }

        private void ChooseFileToAppendTo_Click(object sender, EventArgs e)
        {
            // The button is only enabled in append mode, and this check also guards a direct call.
            if (chsAppend.Checked == false)
                return;

            SaveFileDialog saveAppendSyncFile = new SaveFileDialog();
            saveAppendSyncFile.AddExtension = true;
            Version operatingVersion = Environment.Version;
            // AutoUpgradeEnabled is only tried on this runtime version, and a
            // MissingMethodException from it is ignored so the dialog still opens.
            if (operatingVersion.Major == 2 && operatingVersion.Minor == 0 && operatingVersion.Build == 50727
                && operatingVersion.Revision >= 1433)
            {
                try
                {
                    saveAppendSyncFile.AutoUpgradeEnabled = true;
                }
                catch (MissingMethodException)
                {
                    // Disgard exception, it simply is not important 
                }
            }            
            // A name that does not exist yet is allowed, while its folder must exist.
            saveAppendSyncFile.CheckFileExists = false;
            saveAppendSyncFile.CheckPathExists = true;
            saveAppendSyncFile.CreatePrompt = false;
            saveAppendSyncFile.DereferenceLinks = true;
            saveAppendSyncFile.DefaultExt = ".xls";
            saveAppendSyncFile.FileName = filenametoappendto.Text;
            saveAppendSyncFile.Filter = "Microsoft Excel Files (*.xls)|*.xls||";
            saveAppendSyncFile.FilterIndex = 0;
            // Starts in the folder of the current name, for example C:\Logs for C:\Logs\a.xls. An
            // empty or unparsable name leaves the start folder empty.
            if (String.IsNullOrEmpty(saveAppendSyncFile.FileName) == true)
                saveAppendSyncFile.InitialDirectory = String.Empty;
            else
            {
                try
                {
                    saveAppendSyncFile.InitialDirectory = Path.GetDirectoryName(saveAppendSyncFile.FileName);
                }
                catch (ArgumentException)
                {
                    // It's all good, simply and empty directory
                    saveAppendSyncFile.InitialDirectory = String.Empty;
                }
                catch (PathTooLongException)
                {
                    // It's all good, simply and empty directory.
                    saveAppendSyncFile.InitialDirectory = String.Empty;
                }
            }
            // No overwrite prompt, because choosing an existing file to append to is the normal
            // case.
            saveAppendSyncFile.OverwritePrompt = false;
            saveAppendSyncFile.RestoreDirectory = true;
            saveAppendSyncFile.Title = "Choose file to append to";
            saveAppendSyncFile.ValidateNames = true;
            if (saveAppendSyncFile.ShowDialog() == DialogResult.OK)
            {
                // Saved at once, so the name persists even if the form is later cancelled. OK
                // writes it again from the text box.
                CustomFileName = saveAppendSyncFile.FileName;
                filenametoappendto.Text = saveAppendSyncFile.FileName;
            }
        }

        private void ChooseDirectoryToPutFilesIn_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fld = new FolderBrowserDialog();
            fld.ShowNewFolderButton = true;
            // Opens at the saved folder, or the default one when none is saved.
            fld.SelectedPath = InitialDirectory;
            fld.Description = "Choose the directory where you wish the output Excel files to go";
            fld.RootFolder = Environment.SpecialFolder.Desktop;
            if (fld.ShowDialog() == DialogResult.OK)
            {
                // Saved at once, then read back through the property so the box shows exactly what
                // was stored.
                InitialDirectory = fld.SelectedPath;
                dirSaveBox.Text = InitialDirectory;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released on an explicit Dispose, and the base form is
            // always disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chsConventional = new System.Windows.Forms.RadioButton();
            this.chsAppend = new System.Windows.Forms.RadioButton();
            this.filenametoappendto = new System.Windows.Forms.TextBox();
            this.ChooseFileToAppendTo = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cnfetfilename = new System.Windows.Forms.Label();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.okbtn = new System.Windows.Forms.Button();
            this.warn2 = new System.Windows.Forms.Label();
            this.warn3 = new System.Windows.Forms.Label();
            this.warn1 = new System.Windows.Forms.PictureBox();
            this.ChooseDirectoryToPutFilesIn = new System.Windows.Forms.Button();
            this.dirSaveBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.CreateForEachPDA = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.warn1)).BeginInit();
            this.SuspendLayout();
            // 
            // chsConventional
            // 
            this.chsConventional.AutoSize = true;
            this.chsConventional.Checked = true;
            this.chsConventional.Location = new System.Drawing.Point(13, 13);
            this.chsConventional.Name = "chsConventional";
            this.chsConventional.Size = new System.Drawing.Size(156, 17);
            this.chsConventional.TabIndex = 0;
            this.chsConventional.TabStop = true;
            this.chsConventional.Text = "Create New File Every Time";
            this.chsConventional.UseVisualStyleBackColor = true;
            this.chsConventional.CheckedChanged += new System.EventHandler(this.chsConventional_CheckedChanged);
            // 
            // chsAppend
            // 
            this.chsAppend.AutoSize = true;
            this.chsAppend.Location = new System.Drawing.Point(13, 137);
            this.chsAppend.Name = "chsAppend";
            this.chsAppend.Size = new System.Drawing.Size(132, 17);
            this.chsAppend.TabIndex = 1;
            this.chsAppend.Text = "Append to Existing File";
            this.chsAppend.UseVisualStyleBackColor = true;
            this.chsAppend.CheckedChanged += new System.EventHandler(this.chsAppend_CheckedChanged);
            // 
            // filenametoappendto
            // 
            this.filenametoappendto.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filenametoappendto.Enabled = false;
            this.filenametoappendto.Location = new System.Drawing.Point(34, 160);
            this.filenametoappendto.Name = "filenametoappendto";
            this.filenametoappendto.Size = new System.Drawing.Size(296, 20);
            this.filenametoappendto.TabIndex = 2;
            // 
            // ChooseFileToAppendTo
            // 
            this.ChooseFileToAppendTo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ChooseFileToAppendTo.Enabled = false;
            this.ChooseFileToAppendTo.Location = new System.Drawing.Point(330, 158);
            this.ChooseFileToAppendTo.Name = "ChooseFileToAppendTo";
            this.ChooseFileToAppendTo.Size = new System.Drawing.Size(24, 23);
            this.ChooseFileToAppendTo.TabIndex = 3;
            this.ChooseFileToAppendTo.Text = "...";
            this.ChooseFileToAppendTo.UseVisualStyleBackColor = true;
            this.ChooseFileToAppendTo.Click += new System.EventHandler(this.ChooseFileToAppendTo_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(34, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "File will be created with a name similar to ";
            // 
            // cnfetfilename
            // 
            this.cnfetfilename.AutoSize = true;
            this.cnfetfilename.Location = new System.Drawing.Point(35, 59);
            this.cnfetfilename.Name = "cnfetfilename";
            this.cnfetfilename.Size = new System.Drawing.Size(122, 13);
            this.cnfetfilename.TabIndex = 5;
            this.cnfetfilename.Text = "$ xx-xx-xxxx 00:00:00.xls";
            // 
            // cancelBtn
            // 
            this.cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(278, 254);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 6;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // okbtn
            // 
            this.okbtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okbtn.Location = new System.Drawing.Point(197, 254);
            this.okbtn.Name = "okbtn";
            this.okbtn.Size = new System.Drawing.Size(75, 23);
            this.okbtn.TabIndex = 7;
            this.okbtn.Text = "OK";
            this.okbtn.UseVisualStyleBackColor = true;
            this.okbtn.Click += new System.EventHandler(this.okbtn_Click);
            // 
            // warn2
            // 
            this.warn2.AutoSize = true;
            this.warn2.Enabled = false;
            this.warn2.Location = new System.Drawing.Point(93, 212);
            this.warn2.Name = "warn2";
            this.warn2.Size = new System.Drawing.Size(239, 13);
            this.warn2.TabIndex = 8;
            this.warn2.Text = "Readings will always be appended to the file, any";
            // 
            // warn3
            // 
            this.warn3.AutoSize = true;
            this.warn3.Enabled = false;
            this.warn3.Location = new System.Drawing.Point(92, 230);
            this.warn3.Name = "warn3";
            this.warn3.Size = new System.Drawing.Size(152, 13);
            this.warn3.TabIndex = 9;
            this.warn3.Text = " existing sorting will be ignored.";
            // 
            // warn1
            // 
            this.warn1.Enabled = false;
            this.warn1.Image = global::TORLANOR.ThermaPalm.BasicPlus.Properties.Resources.Symbols_Warning_48x48;
            this.warn1.Location = new System.Drawing.Point(37, 204);
            this.warn1.Name = "warn1";
            this.warn1.Size = new System.Drawing.Size(49, 49);
            this.warn1.TabIndex = 10;
            this.warn1.TabStop = false;
            // 
            // ChooseDirectoryToPutFilesIn
            // 
            this.ChooseDirectoryToPutFilesIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ChooseDirectoryToPutFilesIn.Location = new System.Drawing.Point(331, 106);
            this.ChooseDirectoryToPutFilesIn.Name = "ChooseDirectoryToPutFilesIn";
            this.ChooseDirectoryToPutFilesIn.Size = new System.Drawing.Size(23, 23);
            this.ChooseDirectoryToPutFilesIn.TabIndex = 11;
            this.ChooseDirectoryToPutFilesIn.Text = "...";
            this.ChooseDirectoryToPutFilesIn.UseVisualStyleBackColor = true;
            this.ChooseDirectoryToPutFilesIn.Click += new System.EventHandler(this.ChooseDirectoryToPutFilesIn_Click);
            // 
            // dirSaveBox
            // 
            this.dirSaveBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dirSaveBox.Location = new System.Drawing.Point(37, 108);
            this.dirSaveBox.Name = "dirSaveBox";
            this.dirSaveBox.Size = new System.Drawing.Size(296, 20);
            this.dirSaveBox.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(34, 89);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(118, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = "Directory to add files to:";
            // 
            // CreateForEachPDA
            // 
            this.CreateForEachPDA.AutoSize = true;
            this.CreateForEachPDA.Enabled = false;
            this.CreateForEachPDA.Location = new System.Drawing.Point(40, 185);
            this.CreateForEachPDA.Name = "CreateForEachPDA";
            this.CreateForEachPDA.Size = new System.Drawing.Size(189, 17);
            this.CreateForEachPDA.TabIndex = 14;
            this.CreateForEachPDA.Text = "Create seperate files for each PDA";
            this.CreateForEachPDA.UseVisualStyleBackColor = true;
            // 
            // ManageSync
            // 
            this.AcceptButton = this.okbtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(372, 284);
            this.Controls.Add(this.CreateForEachPDA);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dirSaveBox);
            this.Controls.Add(this.ChooseDirectoryToPutFilesIn);
            this.Controls.Add(this.warn1);
            this.Controls.Add(this.warn3);
            this.Controls.Add(this.warn2);
            this.Controls.Add(this.okbtn);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.cnfetfilename);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ChooseFileToAppendTo);
            this.Controls.Add(this.filenametoappendto);
            this.Controls.Add(this.chsAppend);
            this.Controls.Add(this.chsConventional);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(380, 300);
            this.Name = "ManageSync";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manage Sync";
            this.Load += new System.EventHandler(this.ChooseOutputMethods_Load);
            ((System.ComponentModel.ISupportInitialize)(this.warn1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Container for components that need disposing, released in Dispose.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Both radio buttons are added straight to the form, so exactly one is checked at a time,
        /// with chsConventional checked by the designer.
        /// </summary>
        private RadioButton chsConventional;
        private RadioButton chsAppend;
        private TextBox filenametoappendto;
        private Button ChooseFileToAppendTo;
        private Label label1;
        private Label cnfetfilename;
        private Button cancelBtn;
        private Button okbtn;
        private Label warn2;
        private Label warn3;
        private PictureBox warn1;
        private Button ChooseDirectoryToPutFilesIn;
        private TextBox dirSaveBox;
        private Label label2;
        private CheckBox CreateForEachPDA;
    }
}
