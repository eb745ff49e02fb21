/*
 * Edits one site's settings and keeps them in memory: a company name, a display unit and three
 * lists (operators, labels, notes). The settings are loaded from and saved to INI-style .tpb files
 * through IniFile. DoLoad and DoSave are the only code that reads or writes those files. The
 * isDirty flag is set by SettingChanged and cleared by load, save and New, and it decides whether
 * closing asks to save. Send to PDA runs the same checks as Save, writes a fixed file under the
 * user's application data and starts a separate sync program beside the executable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm.BasicPlus
{
    /// <summary>
    /// Main window that owns all file state; the three lists are created once here, and the setup
    /// dialogs get these same instances.
    /// </summary>
    public class InitialForm : Form
    {
        /// <summary>
        /// Path of the file last loaded or saved through the dialog; "" means none yet, and Save
        /// checks Length &gt; 1 to decide whether to offer it.
        /// </summary>
        private string loadedFileName;
        /// <summary>
        /// True while the settings differ from the last load or save; only the closing prompt reads
        /// it.
        /// </summary>
        internal bool isDirty;
        /// <summary>
        /// These lists are assigned only in the constructor and are otherwise only cleared and
        /// refilled, so a reference held by a setup form stays the one DoSave writes.
        /// </summary>
        List<Operators> Users;
        List<Labels> Labels;
        List<Notes> Notes;
        private System.ComponentModel.IContainer components;
        private Label CompanyInfoLabel;
        private TextBox CompanyInfo;
        private Label DisplayUnitsLabel;
        private RadioButton DisplayInC;
        private RadioButton DisplayInF;
        private RadioButton DisplayInK;
        private Button userSetupButton;
        private Button labelSetupButton;
        private Button loadAll;
        private Button SaveBtn;
        private Button SendToPDABtn;
        private ErrorProvider errors;
        private Button setupNotes;
        private Label versionLabel;
        private ToolTip toolTips;
        private ToolTip helpTip;
        private Button StartANewFileBtn;
        private Button CloseButton;
        private Button ChangeOutputDirectoryButton;

        public InitialForm()
        {
            // Designer setup runs first, because the version code below writes into versionLabel.
            InitializeComponent();
            Users = new List<Operators>();
            Labels = new List<Labels>();
            Notes = new List<Notes>();

            //// Display the version informatiopn
            string verRaw = Application.ProductVersion;
            string[] verClean = verRaw.Split('.');
            versionLabel.Text = "v " + verClean[0] + "." + verClean[1] + "." + verClean[2];
            int iChar = -1;
            // When parsing fails, TryParse sets iChar to 0, so the range check below rejects it
            // and no letter is added.
            Int32.TryParse(verClean[3], out iChar);
            if (iChar != -1 && iChar > 65 && iChar < 123)
            {
                versionLabel.Text += Convert.ToChar(iChar);
            }
            versionLabel.Text += " ";
        }

        ////MARK: Main form operationss
        private void SendToPDABtn_Click(object sender, EventArgs e)
        {
            // Each check below sets or clears its own error mark, so marks from an earlier attempt
            // disappear once the input is fixed.
            bool isValid = true;
            //// Check Company name
            if (CompanyInfo.Text.Length < 2)
            {
                // A name shorter than two characters fails; "AB" passes.
                errors.SetError(CompanyInfo, "Company Name/Location must have more than 2 characters in it.");
                isValid = false;
            }
            else
            {
                errors.SetError(CompanyInfo, "");
            }

            //// Check unit selection
            if (!DisplayInC.Checked  && !DisplayInF.Checked && !DisplayInK.Checked)
            {
                errors.SetError(DisplayInC, "You must select one unit to do the measurement in.");
                errors.SetError(DisplayInF, "You must select one unit to do the measurement in.");
                errors.SetError(DisplayInK, "You must select one unit to do the measurement in.");
                isValid = false;
            }
            else
            {
                errors.SetError(DisplayInC, "");
                errors.SetError(DisplayInF, "");
                errors.SetError(DisplayInK, "");
            }

            //// Check the Users
            if (Users.Count == 0)
            {
                errors.SetError(userSetupButton, "You must have one or more users");
                isValid = false;
            }
            else
            {
                errors.SetError(userSetupButton, "");
            }

            //// Check the labels
            if (Labels.Count == 0)
            {
                errors.SetError(labelSetupButton, "You must have one or more labels");
                isValid = false;
            }
            else
            {
                errors.SetError(labelSetupButton, "");
            }

            // Nothing is written and nothing is started unless every check passed.
            if (isValid == true)
            {
                //// Make sure directories are setup and saved
                string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ThermaPalm Basic+");
                if (!Directory.Exists(dataPath))
                {
                    // This folder holds only the hand-off file for the sync program, separate from
                    // the shared data-files folder that Load and Save use.
                    Directory.CreateDirectory(dataPath);
                }
                // The fixed file is written before the sync program starts, because DoSave runs to
                // completion first. loadedFileName, the window title and the unsaved-changes flag
                // are left unchanged, so Save still offers the user's own file and Close still asks.
                string fileName = Path.Combine(dataPath, "current.tpb");
                bool wasDirty = isDirty;
                DoSave(fileName);
                isDirty = wasDirty;

                //// Start the sync app
                string pcAppName = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "ThermaPalmBasic+Sync.exe");
                // Starts the sync program without waiting for it, so this form stays usable while
                // it runs.
                Process.Start(pcAppName, "");
            }
        }

        private void loadAll_Click(object sender, EventArgs e)
        {
            OpenFileDialog opnFile = new OpenFileDialog();
            opnFile.CheckPathExists = true;
            opnFile.AddExtension = true;
            opnFile.DefaultExt = "tpb";
            opnFile.Filter = "ThermaPalm Basic+ files (*.tpb)|*.tpb";
            // Load opens in the shared data-files folder under common application data; it is
            // created first if missing, so the dialog can open there.
            opnFile.InitialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ThermaPalm Basic+\\Data Files");
            if (!Directory.Exists(opnFile.InitialDirectory))
            {
                Directory.CreateDirectory(opnFile.InitialDirectory);
            }
            opnFile.RestoreDirectory = true;
            opnFile.Title = "Choose file to load";
            opnFile.ValidateNames = true;

            if (opnFile.ShowDialog(this) == DialogResult.OK)
            {
                DoLoad(opnFile.FileName);
            }
        }

        /// <summary>
        /// Replaces the whole in-memory state from an INI file; the path and title are set before
        /// anything is read.
        /// </summary>
        private void DoLoad(string filename)
        {
            loadedFileName = filename;
            this.Text = Path.GetFileName(filename) + " - ThermaPalm Basic+";
            IniFile MyIni = new IniFile(filename);

            //// Load the settings
            CompanyInfo.Text = MyIni.ReadValue("Settings", "name", "No Name");
            string dispUnit = MyIni.ReadValue("Settings", "units");
            // Only an exact "F" or "K" picks that unit; anything else, such as "k" or an empty
            // value, falls through to Celsius.
            if (dispUnit.CompareTo("F") == 0)
            {
                DisplayInF.Checked = true;
                DisplayInC.Checked = false;
                DisplayInK.Checked = false;
            }
            else if (dispUnit.CompareTo("K") == 0)
            {
                DisplayInF.Checked = false;
                DisplayInC.Checked = false;
                DisplayInK.Checked = true;
            }
            else
            {
                DisplayInF.Checked = false;
                DisplayInC.Checked = true;
                DisplayInK.Checked = false;
            }

            // The lists are cleared before filling, so loading replaces the data instead of
            // appending to it.
            Users.Clear();
            Labels.Clear();
            Notes.Clear();
            //// Load the operators
            string[] operKeys = MyIni.ReadKeys("Users");
            foreach(string key in operKeys)
            {
                Operators onePer = new Operators();
                // Each entry's key is not kept here; its value alone is handed to the object to
                // rebuild it.
                onePer.DeSerialize(MyIni.ReadValue("Users", key));
                Users.Add(onePer);
            }

            //// Load the Labels
            string[] measKeys = MyIni.ReadKeys("Labels");
            foreach (string key in measKeys)
            {
                Labels one = new Labels();
                one.DeSerialize(MyIni.ReadValue("Labels", key));
                Labels.Add(one);
            }

            //// Load the notes
            string[] notesKeys = MyIni.ReadKeys("Notes");
            foreach (string key in notesKeys)
            {
                Notes one = new Notes();
                one.DeSerialize(MyIni.ReadValue("Notes", key));
                Notes.Add(one);
            }
            // Last, because setting the name and units above marks the settings changed.
            isDirty = false;
        }

        /// <summary>
        /// Uses the same four checks as Send to PDA, then asks for a file name before writing.
        /// </summary>
        private void SaveBtn_Click(object sender, EventArgs e)
        {
            //// Do vaildation of everything and if okay, save it
            bool isValid = true;
            //// Check Company name
            if (CompanyInfo.Text.Length < 2)
            {
                errors.SetError(CompanyInfo, "Company Name/Location must have more than 2 characters in it.");
                isValid = false;
            }
            else
            {
                errors.SetError(CompanyInfo, "");
            }

            //// Check unit selection
            if (!DisplayInC.Checked && !DisplayInF.Checked && !DisplayInK.Checked)
            {
                errors.SetError(DisplayInC, "You must select one unit to do the measurement in.");
                errors.SetError(DisplayInF, "You must select one unit to do the measurement in.");
                errors.SetError(DisplayInK, "You must select one unit to do the measurement in.");
                isValid = false;
            }
            else
            {
                errors.SetError(DisplayInC, "");
                errors.SetError(DisplayInF, "");
                errors.SetError(DisplayInK, "");
            }

            //// Check the Users
            if (Users.Count == 0)
            {
                errors.SetError(userSetupButton, "You must have one or more users");
                isValid = false;
            }
            else
            {
                errors.SetError(userSetupButton, "");
            }

            //// Check the labels
            if (Labels.Count == 0)
            {
                errors.SetError(labelSetupButton, "You must have one or more labels");
                isValid = false;
            }
            else
            {
                errors.SetError(labelSetupButton, "");
            }

            if (isValid == true)
            {
                SaveFileDialog save = new SaveFileDialog();
                save.CheckPathExists = true;
                save.AddExtension = true;
                save.DefaultExt = "tpb";
                save.Filter = "ThermaPalm Basic+ files (*.tpb)|*.tpb";
                // A known file proposes its own folder and name; for a new file the company name
                // is proposed, so "Acme" gives "Acme.tpb" in the data-files folder.
                if (loadedFileName.Length > 1)
                {
                    save.InitialDirectory = Path.GetDirectoryName(loadedFileName);
                    save.FileName = Path.GetFileName(loadedFileName);
                }
                else
                {
                    save.InitialDirectory = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "ThermaPalm Basic+\\Data Files");
                    if (!Directory.Exists(save.InitialDirectory))
                    {
                        Directory.CreateDirectory(save.InitialDirectory);
                    }
                    save.FileName = CompanyInfo.Text + ".tpb";
                }

                save.RestoreDirectory = true;
                save.Title = "Choose filename to save to";
                save.ValidateNames = true;

                if (save.ShowDialog(this) == DialogResult.OK)
                {
                    // The title, and the file the next Save offers, change only when the user
                    // confirms the dialog.
                    this.Text = Path.GetFileName(save.FileName) + " - ThermaPalm Basic+";
                    loadedFileName = save.FileName;
                    DoSave(save.FileName);
                }
            }
        }

        /// <summary>
        /// Writes the full state to one file; the old file is deleted first, so entries from an
        /// earlier save for items since removed are not left in it.
        /// </summary>
        private void DoSave(string filename)
        {
            File.Delete(filename);
            IniFile f = new IniFile(filename);

            //// Do inputs
            f.WriteValue("Settings", "name", CompanyInfo.Text);
            // Only the checked unit writes the key; if none is checked, no units key is written,
            // and DoLoad then reads the file as Celsius.
            if (DisplayInC.Checked)
            {
                f.WriteValue("Settings", "units", "C");
            }
            if (DisplayInF.Checked)
            {
                f.WriteValue("Settings", "units", "F");
            }
            if (DisplayInK.Checked)
            {
                f.WriteValue("Settings", "units", "K");
            }

            //// Do Labels
            foreach (Labels item in Labels)
            {
                // Each item is keyed by its OID in invariant culture, so keys look the same on
                // machines with any regional settings.
                f.WriteValue("Labels", item.OID.ToString(CultureInfo.InvariantCulture), item.Serialize());
            }

            //// Do Users
            foreach (Operators item in Users)
            {
                f.WriteValue("Users", item.OID.ToString(CultureInfo.InvariantCulture), item.Serialize());
            }

            //// Do Notes
            foreach (Notes item in Notes)
            {
                f.WriteValue("Notes", item.OID.ToString(CultureInfo.InvariantCulture), item.Serialize());
            }
            // Cleared only after every value is written.
            isDirty = false;
        }

        ////MARK: Buttons that do show windows stuff
        private void userSetupButton_Click(object sender, EventArgs e)
        {
            // The dialog gets the live list and this form, and ShowDialog is modal, so its edits
            // are done before the click returns.
            SetupOperatorsForm opForm = new SetupOperatorsForm(Users, this);
            opForm.ShowDialog();
        }

        private void labelSetupButton_Click(object sender, EventArgs e)
        {
            // The labels dialog gets the checked unit's display text, such as "°F"; the value
            // stays "" if no unit is checked.
            string displayUnits = "";
            if (DisplayInC.Checked)
            {
                displayUnits = DisplayInC.Text;
            }
            if (DisplayInF.Checked)
            {
                displayUnits = DisplayInF.Text;
            }
            if (DisplayInK.Checked)
            {
                displayUnits = DisplayInK.Text;
            }
            SetupLabelsForm labelsForm = new SetupLabelsForm(Labels, displayUnits, this);
            labelsForm.ShowDialog();
        }

        private void setupNotes_Click(object sender, EventArgs e)
        {
            SetupNotesForm notesForm = new SetupNotesForm(Notes, this);
            notesForm.ShowDialog();
        }

        ////MARK: Outhers
        private void HelpRequestedHandler(object sender, HelpEventArgs hlpevent)
        //// This will do the context sensitive help toooltips thingys
        {
            // MousePos is in screen coordinates; it is converted so that GetChildAtPoint, which
            // only looks at direct children, can find the control.
            Point pt = this.PointToClient(hlpevent.MousePos);
            Control ctl = this.GetChildAtPoint(pt);
            if (ctl != null)
            {
                // Only controls with a tooltip text get a balloon; otherwise the event stays
                // unhandled, so default help processing continues.
                if (toolTips.GetToolTip(ctl) != "")
                {
                    //// Add for the caption area. Not entirely correct but good enough for this sample
                    pt.Y += SystemInformation.CaptionHeight;

                    //// Not the best control to make use of this in real life but demonstrates the idea
                    string tip = toolTips.GetToolTip(ctl);
                    // One balloon tooltip serves every request and goes with the form's components.
                    ToolTip tp = helpTip ?? (helpTip = new ToolTip(components));
                    // Zero delay and no fading or animation make the balloon show at once for its
                    // 3000 ms.
                    tp.IsBalloon = true;
                    tp.InitialDelay = 0;
                    tp.ShowAlways = true;
                    tp.UseFading = false;
                    tp.UseAnimation = false;
                    tp.Show(tip, this, pt, 3000);
                    //// The above doesn't always work first time - seems to be a problem with tooltips
                    //// and the AutoPopDelay not resetting in time, so just blast it again
                    tp.Show(tip, this, pt, 3000);
                    // Marks the request as handled, so the help event goes no further.
                    hlpevent.Handled = true;
                }
                else
                {
                    hlpevent.Handled = false;
                }
            }
            else
            {
                hlpevent.Handled = false;
            }
        }

        /// <summary>
        /// Resets everything for a new file; isDirty is cleared after the text and unit changes,
        /// because those fire SettingChanged.
        /// </summary>
        private void StartANewFileBtn_Click(object sender, EventArgs e)
        {
            loadedFileName = "";
            this.Text = "<new file> - ThermaPalm Basic+";
            Users.Clear();
            Notes.Clear();
            Labels.Clear();
            CompanyInfo.Text = "";
            // Choosing Celsius unchecks the other two units, since the three radio buttons share
            // this form as their container.
            DisplayInC.Checked = true;
            isDirty = false;
            CompanyInfo.Focus();
        }

        private void SettingChanged(object sender, EventArgs e)
        {
            // A typed company name or a chosen unit leaves the settings unsaved.
            isDirty = true;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Runs the unsaved-changes prompt directly, then posts a quit message so the message
            // loop ends.
            this.Form1_FormClosing(this, new FormClosingEventArgs(CloseReason.UserClosing, false));
            NativeMethods.PostQuitMessage(0);
        }

        private void ChangeOutputDirectoryButton_Click(object sender, EventArgs e)
        {
            // The sync dialog gets the current company name text, whether or not it has been
            // saved.
            ManageSync syncForm = new ManageSync(CompanyInfo.Text);
            syncForm.ShowDialog(this);
        }

        /// <summary>
        /// Startup state: no file and no unsaved changes, unless a file is named on the command
        /// line.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            //// Setup the file variables if we are gettinfg called from the sync updater
            isDirty = false;
            loadedFileName = "";
            string[] arArgs = System.Environment.GetCommandLineArgs();
            // Index 0 is the program path, so a length of 2 means exactly one argument, which is
            // loaded as a file; any other count starts empty.
            if (arArgs.GetLength(0) == 2)
            {
                DoLoad(arArgs[1]);
            }
        }

        /// <summary>
        /// Asks whether to save only when isDirty is set; No is the default button.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isDirty)
            {
                if (MessageBox.Show(this, "The changes you have made to the settings have not been saved.\r\n\r\nDo you wish to save them now?", "Settings not saved", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // Yes runs the full Save path, including validation and the file dialog.
                    SaveBtn_Click(this, new EventArgs());
                }
                // The close goes ahead whether or not the save happened.
                e.Cancel = false;
            }
            else
            {
                e.Cancel = false;
            }
        }

        ////MARK: Form designer rest of code
        protected override void Dispose(bool disposing)
        {
            // The designer container owns the ErrorProvider and tooltips, and the help balloon is
            // added to it too, so disposing it releases them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls: the name box and all three units are wired to SettingChanged, and
        /// every control except Close and Manage Sync is also wired to the help handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InitialForm));
            this.CompanyInfoLabel = new System.Windows.Forms.Label();
            this.CompanyInfo = new System.Windows.Forms.TextBox();
            this.DisplayUnitsLabel = new System.Windows.Forms.Label();
            this.DisplayInC = new System.Windows.Forms.RadioButton();
            this.DisplayInF = new System.Windows.Forms.RadioButton();
            this.DisplayInK = new System.Windows.Forms.RadioButton();
            this.userSetupButton = new System.Windows.Forms.Button();
            this.labelSetupButton = new System.Windows.Forms.Button();
            this.loadAll = new System.Windows.Forms.Button();
            this.SaveBtn = new System.Windows.Forms.Button();
            this.SendToPDABtn = new System.Windows.Forms.Button();
            this.errors = new System.Windows.Forms.ErrorProvider(this.components);
            this.setupNotes = new System.Windows.Forms.Button();
            this.versionLabel = new System.Windows.Forms.Label();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.StartANewFileBtn = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            this.ChangeOutputDirectoryButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.errors)).BeginInit();
            this.SuspendLayout();
            //
            // CompanyInfoLabel
            //
            this.CompanyInfoLabel.AutoSize = true;
            this.CompanyInfoLabel.Location = new System.Drawing.Point(13, 56);
            this.CompanyInfoLabel.Name = "CompanyInfoLabel";
            this.CompanyInfoLabel.Size = new System.Drawing.Size(131, 13);
            this.CompanyInfoLabel.TabIndex = 0;
            this.CompanyInfoLabel.Text = "Company Name/Location:";
            //
            // CompanyInfo
            //
            this.CompanyInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.CompanyInfo.Location = new System.Drawing.Point(163, 54);
            this.CompanyInfo.MaxLength = 50;
            this.CompanyInfo.Name = "CompanyInfo";
            this.CompanyInfo.Size = new System.Drawing.Size(366, 20);
            this.CompanyInfo.TabIndex = 1;
            this.toolTips.SetToolTip(this.CompanyInfo, "The name of the company or location you are creating this for.");
            this.CompanyInfo.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.CompanyInfo.TextChanged += new System.EventHandler(this.SettingChanged);
            //
            // DisplayUnitsLabel
            //
            this.DisplayUnitsLabel.AutoSize = true;
            this.DisplayUnitsLabel.Location = new System.Drawing.Point(17, 89);
            this.DisplayUnitsLabel.Name = "DisplayUnitsLabel";
            this.DisplayUnitsLabel.Size = new System.Drawing.Size(71, 13);
            this.DisplayUnitsLabel.TabIndex = 2;
            this.DisplayUnitsLabel.Text = "Display Units:";
            //
            // DisplayInC
            //
            this.DisplayInC.AutoSize = true;
            this.DisplayInC.Checked = true;
            this.DisplayInC.Location = new System.Drawing.Point(163, 89);
            this.DisplayInC.Name = "DisplayInC";
            this.DisplayInC.Size = new System.Drawing.Size(36, 17);
            this.DisplayInC.TabIndex = 3;
            this.DisplayInC.TabStop = true;
            this.DisplayInC.Text = "°C";
            this.toolTips.SetToolTip(this.DisplayInC, "Capture in degrees Celsius");
            this.DisplayInC.UseVisualStyleBackColor = true;
            this.DisplayInC.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.DisplayInC.CheckedChanged += new System.EventHandler(this.SettingChanged);
            //
            // DisplayInF
            //
            this.DisplayInF.AutoSize = true;
            this.DisplayInF.Location = new System.Drawing.Point(261, 89);
            this.DisplayInF.Name = "DisplayInF";
            this.DisplayInF.Size = new System.Drawing.Size(35, 17);
            this.DisplayInF.TabIndex = 4;
            this.DisplayInF.Text = "°F";
            this.toolTips.SetToolTip(this.DisplayInF, "Capture in Degrees Fahrenheit");
            this.DisplayInF.UseVisualStyleBackColor = true;
            this.DisplayInF.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.DisplayInF.CheckedChanged += new System.EventHandler(this.SettingChanged);
            //
            // DisplayInK
            //
            this.DisplayInK.AutoSize = true;
            this.DisplayInK.Location = new System.Drawing.Point(343, 89);
            this.DisplayInK.Name = "DisplayInK";
            this.DisplayInK.Size = new System.Drawing.Size(32, 17);
            this.DisplayInK.TabIndex = 5;
            this.DisplayInK.Text = "K";
            this.toolTips.SetToolTip(this.DisplayInK, "Capture in Kelvin");
            this.DisplayInK.UseVisualStyleBackColor = true;
            this.DisplayInK.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.DisplayInK.CheckedChanged += new System.EventHandler(this.SettingChanged);
            //
            // userSetupButton
            //
            this.userSetupButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.userSetupButton.Location = new System.Drawing.Point(148, 126);
            this.userSetupButton.Name = "userSetupButton";
            this.userSetupButton.Size = new System.Drawing.Size(93, 23);
            this.userSetupButton.TabIndex = 6;
            this.userSetupButton.Text = "Setup Operators";
            this.toolTips.SetToolTip(this.userSetupButton, "Setup the Users");
            this.userSetupButton.UseVisualStyleBackColor = true;
            this.userSetupButton.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.userSetupButton.Click += new System.EventHandler(this.userSetupButton_Click);
            //
            // labelSetupButton
            //
            this.labelSetupButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.labelSetupButton.Location = new System.Drawing.Point(291, 126);
            this.labelSetupButton.Name = "labelSetupButton";
            this.labelSetupButton.Size = new System.Drawing.Size(93, 23);
            this.labelSetupButton.TabIndex = 7;
            this.labelSetupButton.Text = "Setup Labels";
            this.toolTips.SetToolTip(this.labelSetupButton, "Setup the Labels");
            this.labelSetupButton.UseVisualStyleBackColor = true;
            this.labelSetupButton.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.labelSetupButton.Click += new System.EventHandler(this.labelSetupButton_Click);
            //
            // loadAll
            //
            this.loadAll.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.loadAll.Location = new System.Drawing.Point(299, 10);
            this.loadAll.Name = "loadAll";
            this.loadAll.Size = new System.Drawing.Size(93, 23);
            this.loadAll.TabIndex = 8;
            this.loadAll.Text = "Load...";
            this.toolTips.SetToolTip(this.loadAll, "Load a saved company/location");
            this.loadAll.UseVisualStyleBackColor = true;
            this.loadAll.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.loadAll.Click += new System.EventHandler(this.loadAll_Click);
            //
            // SaveBtn
            //
            this.SaveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.SaveBtn.Location = new System.Drawing.Point(420, 10);
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.Size = new System.Drawing.Size(93, 23);
            this.SaveBtn.TabIndex = 9;
            this.SaveBtn.Text = "Save....";
            this.toolTips.SetToolTip(this.SaveBtn, "Save the company/location");
            this.SaveBtn.UseVisualStyleBackColor = true;
            this.SaveBtn.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
            //
            // SendToPDABtn
            //
            this.SendToPDABtn.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.SendToPDABtn.Location = new System.Drawing.Point(148, 156);
            this.SendToPDABtn.Name = "SendToPDABtn";
            this.SendToPDABtn.Size = new System.Drawing.Size(94, 23);
            this.SendToPDABtn.TabIndex = 10;
            this.SendToPDABtn.Text = "Send to PDA";
            this.toolTips.SetToolTip(this.SendToPDABtn, "Send the loaded values to the PDA now");
            this.SendToPDABtn.UseVisualStyleBackColor = true;
            this.SendToPDABtn.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.SendToPDABtn.Click += new System.EventHandler(this.SendToPDABtn_Click);
            //
            // errors
            //
            this.errors.ContainerControl = this;
            //
            // setupNotes
            //
            this.setupNotes.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.setupNotes.Location = new System.Drawing.Point(421, 126);
            this.setupNotes.Name = "setupNotes";
            this.setupNotes.Size = new System.Drawing.Size(93, 23);
            this.setupNotes.TabIndex = 11;
            this.setupNotes.Text = "Setup Notes";
            this.toolTips.SetToolTip(this.setupNotes, "Setup the optional pre-typed notes");
            this.setupNotes.UseVisualStyleBackColor = true;
            this.setupNotes.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.setupNotes.Click += new System.EventHandler(this.setupNotes_Click);
            //
            // versionLabel
            //
            this.versionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.versionLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.versionLabel.Location = new System.Drawing.Point(438, 154);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(125, 36);
            this.versionLabel.TabIndex = 12;
            this.versionLabel.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            //
            // toolTips
            //
            this.toolTips.AutoPopDelay = 1000;
            this.toolTips.InitialDelay = 4000;
            this.toolTips.ReshowDelay = 100;
            //
            // StartANewFileBtn
            //
            this.StartANewFileBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.StartANewFileBtn.Location = new System.Drawing.Point(162, 10);
            this.StartANewFileBtn.Name = "StartANewFileBtn";
            this.StartANewFileBtn.Size = new System.Drawing.Size(94, 23);
            this.StartANewFileBtn.TabIndex = 13;
            this.StartANewFileBtn.Text = "New";
            this.toolTips.SetToolTip(this.StartANewFileBtn, "Allows one to setup a new file.");
            this.StartANewFileBtn.UseVisualStyleBackColor = true;
            this.StartANewFileBtn.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.StartANewFileBtn.Click += new System.EventHandler(this.StartANewFileBtn_Click);
            //
            // CloseButton
            //
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.CloseButton.Location = new System.Drawing.Point(421, 156);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(93, 23);
            this.CloseButton.TabIndex = 14;
            this.CloseButton.Text = "&Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.button1_Click);
            //
            // ChangeOutputDirectoryButton
            //
            this.ChangeOutputDirectoryButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.ChangeOutputDirectoryButton.Location = new System.Drawing.Point(291, 156);
            this.ChangeOutputDirectoryButton.Name = "ChangeOutputDirectoryButton";
            this.ChangeOutputDirectoryButton.Size = new System.Drawing.Size(93, 23);
            this.ChangeOutputDirectoryButton.TabIndex = 15;
            this.ChangeOutputDirectoryButton.Text = "Manage Sync";
            this.ChangeOutputDirectoryButton.UseVisualStyleBackColor = true;
            this.ChangeOutputDirectoryButton.Click += new System.EventHandler(this.ChangeOutputDirectoryButton_Click);
            //
            // InitialForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 191);
            this.Controls.Add(this.ChangeOutputDirectoryButton);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.StartANewFileBtn);
            this.Controls.Add(this.SendToPDABtn);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.setupNotes);
            this.Controls.Add(this.SaveBtn);
            this.Controls.Add(this.loadAll);
            this.Controls.Add(this.labelSetupButton);
            this.Controls.Add(this.userSetupButton);
            this.Controls.Add(this.DisplayInK);
            this.Controls.Add(this.DisplayInF);
            this.Controls.Add(this.DisplayInC);
            this.Controls.Add(this.DisplayUnitsLabel);
            this.Controls.Add(this.CompanyInfo);
            this.Controls.Add(this.CompanyInfoLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InitialForm";
            this.Text = "ThermaPalm Basic+";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.errors)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Holds the user32 P/Invoke declaration used by the Close button.
        /// </summary>
        private class NativeMethods
        {
            [DllImport("user32.dll", EntryPoint = "PostQuitMessage")]
            public static extern void PostQuitMessage(int nExitCode);
        }
    }
}
