/*
 * Edits the units in AppSettings.AllSpreadSpectrumUnits and each unit's settings for its next
 * transfer session. The unit list is on the left and an edit panel is on the right. Panel controls
 * write straight through to selectedUnit from their change handlers. OnSelectedUnitChanged nulls
 * selectedUnit while it loads a unit into the controls, so loading never writes values back.
 * Changes are tracked from construction and are kept or dropped when the form closes, and
 * ValidateSettings decides whether kept changes may be saved. Two SstTpfReader instances read TPF
 * files: one imports units or refreshes the selected one under CurrentState, and the other
 * recalculates the SST and VHF on-periods from a per-unit TPF copy under TDC.TDC_SST_DATA.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Zennetia.Tdc.HelperClasses;
using Zennetia.Tpp;
using Zennetia.Utils;
using Zennetia.Windows;

namespace Zennetia.Tdc
{
    public class MySstUnits : Form
    {
        /// <summary>
        /// States of a TPF read started from this form: Inactive when none is pending, ImportNew
        /// for the Import button and ImportExisting for the update link; the reader callbacks act
        /// only while one of the two import states is set.
        /// </summary>
        private enum ImportState { Inactive, ImportNew, ImportExisting };
        /// <summary>
        /// Default download date range for imported units and for the add entry; both dates lie
        /// inside the fromDate/toDate picker range of 2000-01-01 to 2099-12-31.
        /// </summary>
        private readonly DateTime DEFAULT_START_DATE = new DateTime(2009, 1, 1);
        private readonly DateTime DEFAULT_END_DATE = new DateTime(2099, 12, 31);

        /// <summary>
        /// Reader for imports; its result goes to UpdateUnits and its failures to three callbacks,
        /// all of which check CurrentState.
        /// </summary>
        private Tpp.SstTpfReader tpfImporter;
        /// <summary>
        /// Separate reader whose only callback is UpdateOnTime, so on-period recalculations never
        /// reach the import handlers and never change CurrentState.
        /// </summary>
        private Tpp.SstTpfReader tpfOnTimeCalculator;
        /// <summary>
        /// Shown by the blackout duration labels when a unit has no DefaultBlackoutDuration; the
        /// customer text is for the label non-factory users see, the factory text for the one
        /// beside the factory type choice.
        /// </summary>
        private const string CUSTOMER_DEFAULT_BLACKOUT = "(see TPF record for blackout duration)";
        private const string FACTORY_DEFAULT_BLACKOUT = "(see TPF record)";
        /// <summary>
        /// Backing field of CurrentState; set it through the property so the importing label,
        /// on-period labels and splitter follow.
        /// </summary>
        private ImportState currentState;
        /// <summary>
        /// The unit the panel edits, or null while the add entry, nothing, or a unit still being
        /// loaded is selected; every change handler writes into the unit only when this is
        /// non-null.
        /// </summary>
        private SpreadSpectrumUnit selectedUnit;
        /// <summary>
        /// Format for the dates in the ValidateSettings message, e.g. 2009.01.01.
        /// </summary>
        private const string DATE_RANGE_FORMAT = "yyyy.MM.dd";

        /// <summary>
        /// Builds the list, starts change tracking and delayed disk writes, and wires the two TPF
        /// readers; OnFormClosing undoes the subscriptions and disposes the readers, but only for a
        /// close that goes ahead.
        /// </summary>
        public MySstUnits()
        {            
            InitializeComponent();

            // The test file choices are rebuilt here, with the three write sizes added only for
            // factory users, so list positions 3 to 5 exist only for them and TestFileSelection
            // falls back when they are missing.
            testFileComboBox.Items.Clear();
            testFileComboBox.Items.AddRange(new Object[] { "Small (0.2 kB)", "Medium (1.6 kB)", "Large (32 kB)" });
            if (Authorization.IsFactoryUser)
                testFileComboBox.Items.AddRange(new Object[] { "Write-S (0.2 kB)", "Write-M (1.6 kB)", "Write-L (32 kB)" });

            // Non-factory users get no blackout type choice, only the customer duration label; for
            // factory users OnBlackoutPeriodCheckboxChange later decides which factory blackout
            // controls show.
            if(Authorization.IsFactoryUser)
            {
                blackoutTypeComboBox.Visible = true;
                customerBlackoutDurationLabel.Visible = false;
            } else {
                blackoutTypeComboBox.Visible = false;
                customerBlackoutDurationLabel.Visible = true;
                factoryBlackoutDurationLabel.Visible = false;
            }

            // One slot more than there are units: the units fill the first Count slots and are
            // sorted, and the last slot is left out of the sort range so "[Add new unit]", with a
            // null Tag, always stays last. Code throughout treats Items.Count - 1 as that entry.
            StringAndTagClass<SpreadSpectrumUnit>[] listItems = new StringAndTagClass<SpreadSpectrumUnit>[AppSettings.AllSpreadSpectrumUnits.Count + 1];
            for (int index = 0; index < AppSettings.AllSpreadSpectrumUnits.Count; index++)
            {
                // Each entry pairs the display text from IdentifySSTUnit with the unit itself as
                // Tag; handlers reach a unit through the Tag of the selected entry.
                listItems[index] = new StringAndTagClass<SpreadSpectrumUnit>(IdentifySSTUnit(AppSettings.AllSpreadSpectrumUnits[index]),
                                                                             AppSettings.AllSpreadSpectrumUnits[index]);
            }
            Array.Sort(listItems, 0, AppSettings.AllSpreadSpectrumUnits.Count);
            listItems[AppSettings.AllSpreadSpectrumUnits.Count] = new StringAndTagClass<SpreadSpectrumUnit>("[Add new unit]", null);
            unitsListBox.Items.AddRange(listItems);

            // The handler cancels every DelayDiskWritesEnding notification for as long as the form
            // is open, and DelayDiskWrites is switched on; OnFormClosing removes the handler
            // before switching it off again.
            AppSettings.DelayDiskWritesEnding += new CancelEventHandler(AppSettings_DelayDiskWritesEnding);
            AppSettings.DelayDiskWrites = true;
            // Makes the current unit state the baseline for NewChangesCount, which OnFormClosing
            // checks to decide whether to ask about saving.
            AppSettings.AllSpreadSpectrumUnits.TrackNewChanges();
            // Unit changes raised by the collection refresh the on-period labels when they concern
            // the selected unit.
            AppSettings.AllSpreadSpectrumUnits.SpreadSpectrumUnitChanged += new SpreadSpectrumUnitChangedEventHandler(AllSpreadSpectrumUnits_SpreadSpectrumUnitChanged);

            // Goes through the property setter so the labels and splitter start in their idle
            // state.
            this.CurrentState = ImportState.Inactive;

            this.tpfImporter = new Tpp.SstTpfReader(this);
            // One result callback plus three failure callbacks (no SST units, file inaccessible,
            // load failure), all of which return CurrentState to Inactive.
            this.tpfImporter.HandleTpfRead = UpdateUnits;
            this.tpfImporter.HandleNoUnits = OnNoSstUnits;
            this.tpfImporter.HandleTpfInaccessible = OnTpfInaccessible;
            this.tpfImporter.HandleTpfLoadFailure = OnTpfLoadFailure;
            
            this.tpfOnTimeCalculator = new Tpp.SstTpfReader(this);
            this.tpfOnTimeCalculator.HandleTpfRead = UpdateOnTime;

            // Stretch window if necessary
            this.MaximumSize = Size.Empty;
            this.MinimumSize = Size.Empty;
            // The size to stretch from is the window less its slack. With the designer sizes, the
            // gap between the two on-period labels (323 - 306 = 17) less the gap between the help
            // button and the SST label (95 - 84 = 11) takes 6 pixels off the width. The settings
            // group and the Delete button both end at 332, so the height loses nothing.
            if(TDC.StetchMode)
            {
                Size stretcedSize = new Size(this.Width - (vhfOnPeriodLabel.Left - sstOnPeriodLabel.Right - (sstOnPeriodLabel.Left - helpButton.Right)),
                                             this.Height - (otherSessionSettingsGroup.Bottom - deleteButton.Bottom));

                StretchHelper.Stretch(this, stretcedSize, 100, 100);
            }
        }

        /// <summary>
        /// The list is owner-drawn with a fixed item height, which this override scales along with
        /// the form, rounding up: 13 pixels at a factor of 1.25 gives 16.25 and becomes 17. Nothing
        /// changes when height is not being scaled or the factor is 1.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);

            if ((specified & BoundsSpecified.Height) == BoundsSpecified.Height && factor.Height != 1)
                unitsListBox.ItemHeight = (int)Math.Ceiling(unitsListBox.ItemHeight * factor.Height);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Minimum size uses the same slack sums as the constructor, and the maximum keeps that
            // height, so the window can only grow in width, up to Int16.MaxValue.
            MinimumSize = new Size(this.Width - (vhfOnPeriodLabel.Left - sstOnPeriodLabel.Right - (sstOnPeriodLabel.Left - helpButton.Right)),
                                   this.Height - (otherSessionSettingsGroup.Bottom - deleteButton.Bottom));
            MaximumSize = new Size(Int16.MaxValue, MinimumSize.Height);

            // Left panel wide enough for the Import and Delete buttons, with Import's left margin
            // repeated after Delete: 6 + 156 + SplitterWidth with the designer positions.
            windowSplitter.SplitterDistance = importButton.Left + deleteButton.Right + windowSplitter.SplitterWidth;

            // Restores saved bounds only when some were stored; OnFormClosing saves them only from
            // the Normal window state.
            Rectangle storedBounds = AppSettings.MySstUnitsFormBounds;
            if (storedBounds != Rectangle.Empty)
                WindowHelper.RestoreStoredFormBounds(this, storedBounds);

            // Raises SelectedIndexChanged and so loads the first unit, or the add entry when there
            // are no units.
            unitsListBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Finds the entry whose Tag is this same unit object and selects it. Only the first Count
        /// entries, the units, are searched, so the add entry with its null Tag is never matched.
        /// An unlisted unit leaves the selection as it was.
        /// </summary>
        public void SelectUnit(SpreadSpectrumUnit unit)
        {
            for (int index = 0; index < AppSettings.AllSpreadSpectrumUnits.Count; index++)
            {
                if (((StringAndTagClass<SpreadSpectrumUnit>)unitsListBox.Items[index]).Tag == unit)
                {
                    unitsListBox.SelectedIndex = index;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets or clears the error icon for one of four controls, where an empty text clears it.
        /// No error is shown while selectedUnit is null, so the add entry and an empty selection
        /// never flag their blank fields. The date range is checked only when download by date
        /// range is chosen, and its icon sits on downloadDataCheckbox.
        /// </summary>
        private void SetErrorProvider(Control control)
        {
            String errorText = String.Empty;
            if (control == ctnTB)
            {
                if ((selectedUnit != null) && !IsCtnValid(ctnTB.Text))
                    errorText = "CTN is invalid.";
            }
            else if (control == passwordTB)
            {
                if ((selectedUnit != null) && !IsPasswordValid(passwordTB.Text))
                    errorText = "Invalid password.";
            }
            else if (control == vhfTB)
            {
                if ((selectedUnit != null) && !IsVhfValid(vhfTB.Text))
                    errorText = "Invalid VHF frequency.";
            }
            else if (control == downloadDataCheckbox)
            {
                if ((selectedUnit != null) && downloadDataCheckbox.Checked && dataDateRangeRadio.Checked)
                {
                    if (!IsDateRangeValid(fromDate.Value.Ticks, toDate.Value.Ticks))
                        errorText = "Invalid date range.";
                }
            }

            errorProvider.SetError(control, errorText);
        }

        /// <summary>
        /// A CTN is 6 or 7 characters whose first six parse as an integer, and the seventh is not
        /// checked. "123456A" and "123456" pass, while "12345" and "12A456" fail. Also decides
        /// whether the update-from-TPF link is enabled.
        /// </summary>
        private Boolean IsCtnValid(String ctn)
        {
            int bind;
            return ((ctn.Length >= 6) &&
                    Int32.TryParse(ctn.Substring(0, 6), NumberStyles.Integer, CultureInfo.InvariantCulture, out bind) &&
                    ((ctn.Length == 6) || (ctn.Length == 7)));
        }

        /// <summary>
        /// Passes a blank password or one of at least six characters: "" and "secret" pass, "abc"
        /// fails.
        /// </summary>
        private Boolean IsPasswordValid(String password)
        {
            Boolean valid = ((password.Length == 0) || (password.Length >= 6));

            password = password.ToUpperInvariant();
            for (int index = 0; valid && (index < password.Length); index++)
            {
            }

            return valid;
        }

        /// <summary>
        /// Empty passes, since the field is optional. Otherwise the text must parse with the
        /// invariant culture to a value from 100 to 300 inclusive: "165.15479" passes, while "99.5"
        /// and "300.1" fail.
        /// </summary>
        private Boolean IsVhfValid(String vhf)
        {
            double tryParseTarget = 0.0;
            return ((vhf.Length == 0) || (Double.TryParse(vhf, NumberStyles.Any, CultureInfo.InvariantCulture, out tryParseTarget) &&
                                          (tryParseTarget >= 100) && (tryParseTarget <= 300)));
        }

        /// <summary>
        /// Ticks are compared directly; equal dates pass, so a single-day range is allowed.
        /// </summary>
        private Boolean IsDateRangeValid(Int64 fromDate, Int64 toDate)
        {
            return (fromDate <= toDate);
        }

        /// <summary>
        /// Checks units in list order, the sorted display order, and stops at the first problem.
        /// The order is blank CTN, malformed CTN, the same CTN on a later entry, then password, VHF
        /// and date range. Only that one problem is shown, in a warning box. Returning false makes
        /// OK and the save path of OnFormClosing keep the form open.
        /// </summary>
        private Boolean ValidateSettings()
        {
            Boolean valid = true;
            String errorMessage = String.Empty;
            String errorTitle = String.Empty;

            for (int index = 0; valid && (index < AppSettings.AllSpreadSpectrumUnits.Count); index++)
            {
                String nth;
                // Ordinal for the message, e.g. index 0 gives "1st" and index 3 gives "4th".
                switch (index + 1)
                {
                    case 1: nth = "1st"; break;
                    case 2: nth = "2nd"; break;
                    case 3: nth = "3rd"; break;
                    default: nth = String.Format(CultureInfo.InvariantCulture, "{0}th", index + 1); break;
                }

                SpreadSpectrumUnit unit = ((StringAndTagClass<SpreadSpectrumUnit>)unitsListBox.Items[index]).Tag;
                // Tested before IsCtnValid so a blank CTN gets its own message rather than the
                // malformed-CTN one.
                if(valid && (unit.Ctn.Length == 0))
                {
                    errorMessage = String.Format(CultureInfo.InvariantCulture, "The {0} unit in the list has a blank CTN.{1}You must enter a CTN or delete this unit.", nth, Environment.NewLine);
                    errorTitle = "Blank CTN";
                    valid = false;
                }                

                if (valid && !IsCtnValid(unit.Ctn))
                {
                    errorMessage = String.Format(CultureInfo.InvariantCulture, "The {0} unit in the list has an invalid CTN (\"{1}\").", nth, unit.Ctn);
                    errorTitle = "Bad CTN";
                    valid = false;
                }

                // Each unit is compared only with the entries after it, so every pair is seen
                // once. The comparison is exact, so "123456a" and "123456A" count as different.
                for (int index2 = (index + 1); valid && (index2 < AppSettings.AllSpreadSpectrumUnits.Count); index2++)
                {
                    if (unit.Ctn == ((StringAndTagClass<SpreadSpectrumUnit>)unitsListBox.Items[index2]).Tag.Ctn)
                    {
                        valid = false;
                        errorMessage = String.Format(CultureInfo.InvariantCulture, "CTN \"{0}\" is listed more than once.", unit.Ctn);
                        errorTitle = "Duplicate Unit";
                        break;
                    }
                }

                if (valid && !IsPasswordValid(unit.Password))
                {
                    errorMessage = String.Format(CultureInfo.InvariantCulture, "The {0} unit in the list has an invalid password (\"{1}\").", nth, unit.Password);
                    errorTitle = "Bad Password";
                    valid = false;
                }

                if (valid && !IsVhfValid(unit.Vhf))
                {
                    errorMessage = String.Format(CultureInfo.InvariantCulture, "The {0} unit in the list has an invalid vhf frequency (\"{1}\").", nth, unit.Vhf);
                    errorTitle = "Bad VHF Frequency";
                    valid = false;
                }

                // Dates matter only for units that download by date range; other units' stored
                // dates are not checked.
                if (valid && (unit.DownloadData == DownloadDataType.ByDateRange) && !IsDateRangeValid(unit.DownloadFromDate, unit.DownloadToDate))
                {
                    errorMessage = String.Format(CultureInfo.InvariantCulture, "The {0} unit in the list has invalid download dates (\"{1} - {2}\").",
                                                 nth, new DateTime(unit.DownloadFromDate).ToString(DATE_RANGE_FORMAT, CultureInfo.InvariantCulture),
                                                 new DateTime(unit.DownloadToDate).ToString(DATE_RANGE_FORMAT, CultureInfo.InvariantCulture));
                    errorTitle = "Invalid Download Dates";
                    valid = false;
                }
            }

            if (!valid)
                MessageBox.Show(this, errorMessage, "Zennetia Data Converter - " + errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            return valid;
        }

        /// <summary>
        /// TrackNewChanges makes the accepted edits the new baseline before Close, and
        /// OnFormClosing asks about saving only when NewChangesCount is non-zero.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            if(ValidateSettings())
            {
                AppSettings.AllSpreadSpectrumUnits.TrackNewChanges();
                Close();
            }
        }

        /// <summary>
        /// Close runs OnFormClosing, which asks whether to save any changes tracked since the last
        /// baseline.
        /// </summary>
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// With tracked changes, Yes keeps them only if ValidateSettings passes and otherwise
        /// cancels the close after its warning; No rolls them back through CancelChanges; Cancel
        /// keeps the form open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            int changeCount = AppSettings.AllSpreadSpectrumUnits.NewChangesCount;
            if (changeCount != 0)
            {
                String message = String.Format(CultureInfo.InvariantCulture, "Would you like to save the change{0} you made{1}to your unit and session settings?", changeCount == 1 ? String.Empty : "s", Environment.NewLine);
                DialogResult result = MessageBox.Show(this, message, String.Format(CultureInfo.InvariantCulture, "{0} - Save Change{1}?", "Zennetia Data Converter", changeCount == 1 ? String.Empty : "s"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result == DialogResult.No)
                {
                    AppSettings.AllSpreadSpectrumUnits.CancelChanges();
                }
                else if (result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (!ValidateSettings())
                {
                    e.Cancel = true;
                }
                else
                {
                    AppSettings.AllSpreadSpectrumUnits.TrackNewChanges();
                }
            }

            // Teardown runs only for a close that goes ahead. The DelayDiskWritesEnding handler is
            // removed before DelayDiskWrites is cleared, because that handler cancels every such
            // notification.
            if (!e.Cancel)
            {
                AppSettings.DelayDiskWritesEnding -= new CancelEventHandler(AppSettings_DelayDiskWritesEnding);
                AppSettings.DelayDiskWrites = false;
                tpfImporter.Dispose();
                tpfOnTimeCalculator.Dispose();
                AppSettings.AllSpreadSpectrumUnits.SpreadSpectrumUnitChanged -= new SpreadSpectrumUnitChangedEventHandler(AllSpreadSpectrumUnits_SpreadSpectrumUnitChanged);

                // Bounds of a minimized or maximized window are not stored.
                if (WindowState == FormWindowState.Normal)
                    AppSettings.MySstUnitsFormBounds = Bounds;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Sets Cancel on every DelayDiskWritesEnding notification while the form is subscribed.
        /// </summary>
        private void AppSettings_DelayDiskWritesEnding(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// A unit whose LastAttemptTime is 0 is deleted without asking; any other needs Yes in a
        /// dialog whose default button is the second one, No.
        /// </summary>
        private void deleteButton_Click(object sender, System.EventArgs e)
        {
            if (selectedUnit.LastAttemptTime == 0 ||
                MessageBox.Show(this, String.Format(CultureInfo.InvariantCulture,
                                                    "Are you sure you want to delete the connection{0}and session settings for this unit?{0}{0}This action cannot be undone.", Environment.NewLine),
                                "Zennetia Data Converter - Delete Unit",
                                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                int index = unitsListBox.SelectedIndex;
                SpreadSpectrumUnit unit = ((StringAndTagClass<SpreadSpectrumUnit>)unitsListBox.Items[index]).Tag;

                // Clearing the selection first runs OnSelectedUnitChanged, which nulls
                // selectedUnit before emptying the panel, so the emptying handlers don't write
                // blanks into the unit being deleted.
                unitsListBox.SelectedIndex = -1;

                unitsListBox.Items.RemoveAt(index);
                unit.Delete();
                
                // The entry that moves into the freed slot is selected. With units at 0 to 2 and
                // the add entry at 3, deleting index 2 leaves three entries, and Math.Min(2, 3)
                // selects index 2, the add entry.
                unitsListBox.SelectedIndex = Math.Min(index, unitsListBox.Items.Count);
            }
        }

        /// <summary>
        /// Only a change to the unit the panel shows refreshes the on-period labels.
        /// </summary>
        private void AllSpreadSpectrumUnits_SpreadSpectrumUnitChanged(object sender, SpreadSpectrumUnitEventArgs e)
        {
            if (e.SpreadSpectrumUnit == selectedUnit)
                SetOnPeriodLabels();
        }

        /// <summary>
        /// Runs when tpfOnTimeCalculator has read a TPF. It copies the file's SST and VHF
        /// on-periods into the selected unit only if that unit's CTN is listed in the file. The
        /// stamp makes SetOnPeriodLabels treat the values as current until the stored TPF is
        /// rewritten. If the selection has moved to a unit not in that file, nothing changes.
        /// </summary>
        private void UpdateOnTime(Tpp.SstTpfReader reader, Tpp.SstTpfReader.TpfDetails tpfDetails)
        {
            if (selectedUnit != null)
            {
                for (int index = 0; index < tpfDetails.Units.Length; index++)
                {
                    if (selectedUnit.Ctn == tpfDetails.Units[index].Ctn)
                    {
                        selectedUnit.SstStartOnTime = tpfDetails.SstStartOnTime;
                        selectedUnit.SstEndOnTime = tpfDetails.SstEndOnTime;
                        selectedUnit.VhfStartOnTime = tpfDetails.VhfStartOnTime;
                        selectedUnit.VhfEndOnTime = tpfDetails.VhfEndOnTime;
                        selectedUnit.OnTimeCalculationTimeStamp = DateTime.UtcNow.Ticks; // if it's here, then its up-to-date

                        SetOnPeriodLabels();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Result of tpfImporter, handled according to CurrentState. The state is reset to Inactive
        /// first, so the import display returns to idle. A result arriving in any other state is
        /// ignored.
        /// </summary>
        private void UpdateUnits(Tpp.SstTpfReader reader, Tpp.SstTpfReader.TpfDetails tpfDetails)
        {
            if (CurrentState == ImportState.ImportNew)
            {
                CurrentState = ImportState.Inactive;

                int unitsImported = 0;
                object selectedItem = unitsListBox.SelectedItem;
                for (int index = 0; index < tpfDetails.Units.Length; index++)
                {
                    // Only CTNs not yet known are added. VHF and frequency set come per unit from
                    // the TPF, while password, coding, blackout duration and on-periods are shared
                    // by all its units. Session settings start from the same defaults the add
                    // entry shows.
                    if (Array.IndexOf(AppSettings.AllSpreadSpectrumUnits.Ctns, tpfDetails.Units[index].Ctn) == -1)
                    {
                        SpreadSpectrumUnit newUnit = AppSettings.AllSpreadSpectrumUnits.Add(tpfDetails.Units[index].Ctn);
                        newUnit.Vhf = tpfDetails.Units[index].Vhf;
                        newUnit.FrequencySet = tpfDetails.Units[index].FrequencySet;
                        newUnit.Password = tpfDetails.Password;
                        newUnit.Coding = tpfDetails.Coding;
                        newUnit.DefaultBlackoutDuration = tpfDetails.DefaultBlackoutDuration;
                        newUnit.SstStartOnTime = tpfDetails.SstStartOnTime;
                        newUnit.SstEndOnTime = tpfDetails.SstEndOnTime;
                        newUnit.VhfStartOnTime = tpfDetails.VhfStartOnTime;
                        newUnit.VhfEndOnTime = tpfDetails.VhfEndOnTime;                        
                        newUnit.Comment = String.Empty;
                        newUnit.DownloadData = DownloadDataType.Unreported;
                        // Ticks of DEFAULT_START_DATE and DEFAULT_END_DATE, which the date pickers
                        // can show without clamping.
                        newUnit.DownloadFromDate = DEFAULT_START_DATE.Ticks;
                        newUnit.DownloadToDate = DEFAULT_END_DATE.Ticks;
                        newUnit.DownloadTestFile = DownloadTestFileType.None;
                        newUnit.DownloadSystemEvents = false;
                        newUnit.AcquireNewPosition = false;
                        newUnit.BlackoutPeriodEndTime = 0;
                        newUnit.ParametersTranfer = ParameterTranferType.None;
                        newUnit.UploadFilePath = String.Empty;
                        // Inserted before the add entry, which keeps the last position.
                        unitsListBox.Items.Insert(unitsListBox.Items.Count - 1, new StringAndTagClass<SpreadSpectrumUnit>(IdentifySSTUnit(newUnit), newUnit));

                        ++unitsImported;

                        // save a copy of the tpf into the SST folder
                        UpdateCurrentTpf(tpfDetails.Tpf, newUnit.Ctn);
                    }
                }

                // The selection stays on the item the panel edits, whether or not the list moved it
                // on insert.
                unitsListBox.SelectedItem = selectedItem;

                // Shown when every unit in the file was already listed.
                if (unitsImported == 0)
                    MessageBox.Show(this, "The selected TPF File does not contain connection parameters for any new units.",
                                    "Zennetia Data Converter - No New Units", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (CurrentState == ImportState.ImportExisting)
            {
                CurrentState = ImportState.Inactive;

                // The panel controls are set rather than the unit, so their change handlers write
                // the values into selectedUnit and the panel shows them. The blackout duration and
                // on-periods have no control and go into the unit directly. The split panel was
                // disabled while the read ran, so the selection could not change in between.
                if (selectedUnit != null)
                {
                    Boolean found = false;
                    for (int index = 0; index < tpfDetails.Units.Length; index++)
                    {
                        if (selectedUnit.Ctn == tpfDetails.Units[index].Ctn)
                        {
                            FrequencySetSelection = tpfDetails.Units[index].FrequencySet;
                            vhfTB.Text = tpfDetails.Units[index].Vhf;
                            CodingTypeSelection = tpfDetails.Coding;
                            passwordTB.Text = tpfDetails.Password;
                            selectedUnit.DefaultBlackoutDuration = tpfDetails.DefaultBlackoutDuration;
                            // Same label texts as OnSelectedUnitChanged: a duration of "2 days"
                            // gives "( for 2 days )" and "( 2 days )".
                            if (selectedUnit.DefaultBlackoutDuration.Length > 0)
                            {
                                customerBlackoutDurationLabel.Text = "( for " + selectedUnit.DefaultBlackoutDuration + " )";
                                factoryBlackoutDurationLabel.Text = "( " + selectedUnit.DefaultBlackoutDuration + " )";
                            }
                            else
                            {
                                customerBlackoutDurationLabel.Text = CUSTOMER_DEFAULT_BLACKOUT;
                                factoryBlackoutDurationLabel.Text = FACTORY_DEFAULT_BLACKOUT;
                            }
                            selectedUnit.SstStartOnTime = tpfDetails.SstStartOnTime;
                            selectedUnit.SstEndOnTime = tpfDetails.SstEndOnTime;
                            selectedUnit.VhfStartOnTime = tpfDetails.VhfStartOnTime;
                            selectedUnit.VhfEndOnTime = tpfDetails.VhfEndOnTime;

                            found = true;

                            // save a copy of the tpf into the SST folder
                            UpdateCurrentTpf(tpfDetails.Tpf, selectedUnit.Ctn);

                            break;
                        }
                    }

                    if (!found)
                        MessageBox.Show(this, "The selected TPF File does not contain connection parameters for this unit.",
                                        "Zennetia Data Converter - No New Units", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// The previous state is kept before the reset because the setter overwrites it; the
        /// warning appears only if an import was pending.
        /// </summary>
        private void OnNoSstUnits(Tpp.SstTpfReader reader, String tpf, String errorMessage)
        {
            ImportState previousState = CurrentState;
            CurrentState = ImportState.Inactive;
            if (previousState == ImportState.ImportNew || previousState == ImportState.ImportExisting)
            {
                MessageBox.Show(this, "The selected parameter file does not contain connection parameters for any SST units.",
                                "Zennetia Data Converter - No SST Units", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Under the same rule, reports a TPF that could not be opened, with its path.
        /// </summary>
        private void OnTpfInaccessible(Tpp.SstTpfReader reader, String tpf, String errorMessage)
        {
            ImportState previousState = CurrentState;
            CurrentState = ImportState.Inactive;
            if (previousState == ImportState.ImportNew || previousState == ImportState.ImportExisting)
            {
                MessageBox.Show(this, "TDC could not open the following TPF File:" + Environment.NewLine + Environment.NewLine + tpf,
                                "Zennetia Data Converter - No SST Units", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Under the same rule, reports a TPF that opened but could not be loaded.
        /// </summary>
        private void OnTpfLoadFailure(Tpp.SstTpfReader reader, String tpf, String errorMessage)
        {
            ImportState previousState = CurrentState;
            CurrentState = ImportState.Inactive;
            if (previousState == ImportState.ImportNew || previousState == ImportState.ImportExisting)
            {
                MessageBox.Show(this, String.Format(CultureInfo.InvariantCulture,
                                                    "TDC could not load the following TPF File:{0}{1}{0}{0}A newer version of TDC may be required to open this file.",
                                                    Environment.NewLine, tpf),
                                "Zennetia Data Converter - No SST Units", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// CurrentState is set before SetTpf so UpdateUnits and the failure callbacks find an
        /// import pending when the read reports back; a cancelled dialog leaves the state
        /// unchanged.
        /// </summary>
        private void importButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // AddExtension with DefaultExt appends ".tpf" to a name typed without an
                // extension, and DereferenceLinks returns the target of a chosen shortcut.
                dialog.AddExtension = true;
                dialog.DereferenceLinks = true;
                dialog.DefaultExt = ".tpf";
                dialog.Filter = "TPF Files (*.tpf)|*.tpf";
                dialog.Title = String.Format(CultureInfo.InvariantCulture, "{0} - Import Units from TPF file", "Zennetia Data Converter", ctnTB.Text);

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    CurrentState = ImportState.ImportNew;

                    tpfImporter.SetTpf(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// The importing label occupies the same spot as the on-period labels, so exactly one of
        /// the two is visible. Disabling windowSplitter locks the list and the panel while a read
        /// is pending, and the timer animates the label.
        /// </summary>
        private ImportState CurrentState
        {
            get { return this.currentState; }
            set
            {
                this.currentState = value;
                switch (this.currentState)
                {
                    case ImportState.Inactive:
                        importingLabelTimer.Enabled = false;
                        importingLabel.Text = String.Empty;
                        importingLabel.Visible = false;
                        sstOnPeriodLabel.Visible = true;
                        vhfOnPeriodLabel.Visible = true;
                        windowSplitter.Enabled = true;
                        break;
                    case ImportState.ImportNew:
                    case ImportState.ImportExisting:
                        importingLabel.Text = "Importing";
                        importingLabelTimer.Enabled = true;
                        importingLabel.Visible = true;
                        sstOnPeriodLabel.Visible = false;
                        vhfOnPeriodLabel.Visible = false;
                        windowSplitter.Enabled = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Appends " ." on each tick while importing, so three ticks give "Importing . . ."; the
        /// setter clears the text when the import ends.
        /// </summary>
        private void importingLabelTimer_Tick(object sender, EventArgs e)
        {
            if (this.CurrentState == ImportState.ImportNew || this.CurrentState == ImportState.ImportExisting)
                importingLabel.Text += " .";
        }

        /// <summary>
        /// Like the Import button, but starts ImportExisting, which refreshes only the selected
        /// unit; the link is enabled only while the CTN text is valid.
        /// </summary>
        private void updateFromTPFLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.AddExtension = true;
                dialog.DereferenceLinks = true;
                dialog.DefaultExt = ".tpf";
                dialog.Filter = "TPF Files (*.tpf)|*.tpf";
                dialog.Title = String.Format(CultureInfo.InvariantCulture, "{0} - Update Unit ({1}) from TPF file",
                                             "Zennetia Data Converter", ctnTB.Text);

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    CurrentState = ImportState.ImportExisting;

                    tpfImporter.SetTpf(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Copies a TPF into TDC.TDC_SST_DATA as "&lt;CTN&gt;.tpf", creating the folder if needed.
        /// The copy's write time and the unit's OnTimeCalculationTimeStamp get the same instant, so
        /// the file is not newer than the stamp and the on-periods just taken from it count as
        /// current. Any failure is swallowed and leaves the stamp as it was.
        /// </summary>
        private static void UpdateCurrentTpf(String sourcePath, String ctn)
        {
            String destinationPath = Path.Combine(TDC.TDC_SST_DATA, ctn + ".tpf");
            try
            {
                if (!Directory.Exists(TDC.TDC_SST_DATA))
                    Directory.CreateDirectory(TDC.TDC_SST_DATA);

                DateTime now = DateTime.UtcNow;
                // Overwriting is allowed, so a later import or update replaces the unit's earlier
                // copy.
                File.Copy(sourcePath, destinationPath, true);
                File.SetLastWriteTimeUtc(destinationPath, now);

                AppSettings.AllSpreadSpectrumUnits[ctn].OnTimeCalculationTimeStamp = now.Ticks;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Asks tpfOnTimeCalculator to recalculate in three cases: the stored TPF is newer than the
        /// last calculation, an SST or VHF period has ended, or the SST period starts before the
        /// unit's blackout end. An end time of 0 skips its check. The result arrives later through
        /// UpdateOnTime. The labels are refreshed now either way and stay blank while the stored
        /// values are stale.
        /// </summary>
        private void UpdateOnTimesForSelectedUnit()
        {
            if (selectedUnit != null && tpfOnTimeCalculator != null)
            {
                long now = DateTime.UtcNow.Ticks;
                String thisTpfPath = Path.Combine(TDC.TDC_SST_DATA, selectedUnit.Ctn + ".tpf");
                if (File.Exists(thisTpfPath))
                {
                    try
                    {
                        if (File.GetLastWriteTimeUtc(thisTpfPath).Ticks > selectedUnit.OnTimeCalculationTimeStamp ||
                            (selectedUnit.SstEndOnTime != 0 && (selectedUnit.SstEndOnTime < now ||
                                                                selectedUnit.SstStartOnTime < selectedUnit.Results.BlackoutEndTime)) ||
                            (selectedUnit.VhfEndOnTime != 0 && selectedUnit.VhfEndOnTime < now))
                        {
                            // The blackout end is passed as Unix time, or as 0 when there is none
                            // or it falls outside the convertible range.
                            UInt32 blackoutPeriodEndTime = 0;
                            if (selectedUnit.Results.BlackoutEndTime > 0)
                            {
                                try { blackoutPeriodEndTime = UnixTime.ConvertDateTimeEx(new DateTime(selectedUnit.Results.BlackoutEndTime)); }
                                catch (ArgumentOutOfRangeException) { }
                            }

                            tpfOnTimeCalculator.SetTpf(thisTpfPath, blackoutPeriodEndTime);
                        }
                    }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }

            SetOnPeriodLabels();
        }

        /// <summary>
        /// Shows both periods only when the stored TPF exists, is not newer than the last
        /// calculation, and both end times are still in the future; otherwise both labels are
        /// blank. End times of 0 and file access errors therefore also blank them.
        /// </summary>
        private void SetOnPeriodLabels()
        {
            Boolean showLabels = false;

            long now = DateTime.UtcNow.Ticks;

            if (selectedUnit != null)
            {
                String thisTpfPath = Path.Combine(TDC.TDC_SST_DATA, selectedUnit.Ctn + ".tpf");
                if (File.Exists(thisTpfPath))
                {
                    try
                    {
                        // A copy made by UpdateCurrentTpf has a write time equal to the stamp and
                        // so passes this test.
                        if (File.GetLastWriteTimeUtc(thisTpfPath).Ticks <= selectedUnit.OnTimeCalculationTimeStamp &&
                            selectedUnit.SstEndOnTime > now &&
                            selectedUnit.VhfEndOnTime > now)
                        {
                            showLabels = true;
                        }
                    }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }

            if (showLabels)
            {                
                sstOnPeriodLabel.Text = "SST: " + DataFormat.FormatTransmitterOnTimes(now, selectedUnit.SstStartOnTime, selectedUnit.SstEndOnTime);
                vhfOnPeriodLabel.Text = "VHF: " + DataFormat.FormatTransmitterOnTimes(now, selectedUnit.VhfStartOnTime, selectedUnit.VhfEndOnTime);
            }
            else
            {
                sstOnPeriodLabel.Text = String.Empty;
                vhfOnPeriodLabel.Text = String.Empty;
            }
        }

        /// <summary>
        /// Builds a unit's list text. For comment "North", CTN "123456A" and VHF "165.15479" it
        /// gives "North (123456A, VHF:165.15479)". Without the comment it gives "123456A,
        /// VHF:165.15479", and with only a VHF "VHF:165.15479". In any other case it is the CTN
        /// alone, which may be empty.
        /// </summary>
        private String IdentifySSTUnit(SpreadSpectrumUnit unit)
        {
            String unitString = String.Empty;
            if (unit.Comment.Length > 0)
            {
                unitString = unit.Comment;

                if (unit.Ctn.Length > 0 && unit.Vhf.Length > 0)
                    unitString += String.Format(CultureInfo.InvariantCulture, " ({0}, VHF:{1})", unit.Ctn, unit.Vhf);
                else if (unit.Ctn.Length > 0)
                    unitString += String.Format(CultureInfo.InvariantCulture, " ({0})", unit.Ctn);
                else if (unit.Vhf.Length > 0)
                    unitString += String.Format(CultureInfo.InvariantCulture, " (VHF:{0})", unit.Vhf);
            }
            else if (unit.Ctn.Length > 0 && unit.Vhf.Length > 0)
            {
                unitString = String.Format(CultureInfo.InvariantCulture, "{0}, VHF:{1}", unit.Ctn, unit.Vhf);
            }
            else if (unit.Vhf.Length > 0)
            {
                unitString = "VHF:" + unit.Vhf;
            }
            else
            {
                unitString = unit.Ctn;
            }
            return unitString;
        }
        /// <summary>
        /// Rewrites the selected entry's text after its CTN, comment or VHF changed. Invalidate
        /// repaints the owner-drawn list, since changing a property of an item raises no list
        /// change.
        /// </summary>
        private void UpdateSelectedUnitIDString()
        {
            if (selectedUnit != null)
            {
                ((StringAndTagClass<SpreadSpectrumUnit>)unitsListBox.Items[unitsListBox.SelectedIndex]).DisplayString = IdentifySSTUnit(selectedUnit);
                unitsListBox.Invalidate();
            }
        }

        /// <summary>
        /// Draws entries in window text and the last entry, the add entry, in the hot-track color,
        /// all of them gray while the list is disabled, as during an import.
        /// </summary>
        private void unitsListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            TextRenderer.DrawText(e.Graphics, unitsListBox.Items[e.Index].ToString(), e.Font, e.Bounds,
                                  unitsListBox.Enabled ? (e.Index == unitsListBox.Items.Count - 1) ? SystemColors.HotTrack : SystemColors.WindowText : SystemColors.GrayText,
                                  TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
        }

        private void unitsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedUnitChanged();
        }

        private void OnSelectedUnitChanged()
        {
            // The add entry is dropped from a multiple selection so it never goes along with
            // units.
            if ((unitsListBox.SelectedIndices.Count > 1)
                && unitsListBox.SelectedIndices.Contains(unitsListBox.Items.Count - 1))
            {
                unitsListBox.SelectedIndices.Remove(unitsListBox.Items.Count - 1);
            }

            // Nulled before any control is loaded and set only after the last one, so the change
            // handlers those controls fire don't write loaded or default values into any unit.
            selectedUnit = null;
            // The add entry shows defaults in an enabled panel, and typing a CTN creates the unit
            // (see ctnTB_TextChanged); Delete is off since nothing exists to delete.
            if (unitsListBox.SelectedIndex == unitsListBox.Items.Count - 1)
            {
                deleteButton.Enabled = false;
                windowSplitter.Panel2.Enabled = true;
                ctnTB.Text = String.Empty;
                commentTB.Text = String.Empty;

                passwordTB.Text = String.Empty;
                CodingTypeSelection = CodingType.NRZHamming;

                vhfTB.Text = String.Empty;
                FrequencySetSelection = FrequencySetType.Set1;

                customerBlackoutDurationLabel.Text = CUSTOMER_DEFAULT_BLACKOUT;
                factoryBlackoutDurationLabel.Text = FACTORY_DEFAULT_BLACKOUT;

                DownloadDataTypeSelection = DownloadDataType.Unreported;
                fromDate.Value = DEFAULT_START_DATE;
                toDate.Value = DEFAULT_END_DATE;

                TestFileSelection = DownloadTestFileType.None;
                downloadSystemEventLog.Checked = false;
                gpsCheckBox.Checked = false;

                BlackoutPeriodSelection = 0;

                ParameterTransferSelection = ParameterTranferType.None;
                uploadPathAndFileTB.Text = String.Empty;
            }
            else if (unitsListBox.SelectedIndex == -1)
            {
                deleteButton.Enabled = true;
                windowSplitter.Panel2.Enabled = false;
                ctnTB.Text = String.Empty;
                commentTB.Text = String.Empty;

                passwordTB.Text = String.Empty;
                CodingTypeSelection = CodingType.NRZHamming;

                vhfTB.Text = String.Empty;
                FrequencySetSelection = FrequencySetType.Set1;

                customerBlackoutDurationLabel.Text = CUSTOMER_DEFAULT_BLACKOUT;
                factoryBlackoutDurationLabel.Text = FACTORY_DEFAULT_BLACKOUT;

                DownloadDataTypeSelection = DownloadDataType.Unreported;
                fromDate.Value = DEFAULT_START_DATE;
                toDate.Value = DEFAULT_END_DATE;

                TestFileSelection = DownloadTestFileType.None;
                downloadSystemEventLog.Checked = false;
                gpsCheckBox.Checked = false;

                BlackoutPeriodSelection = 0;

                ParameterTransferSelection = ParameterTranferType.None;
                uploadPathAndFileTB.Text = String.Empty;
            }
            else
            {
                SpreadSpectrumUnit unit = ((StringAndTagClass<SpreadSpectrumUnit>)unitsListBox.Items[unitsListBox.SelectedIndex]).Tag;
                deleteButton.Enabled = true;
                windowSplitter.Panel2.Enabled = true;
                ctnTB.Text = unit.Ctn;
                commentTB.Text = unit.Comment;

                passwordTB.Text = unit.Password;
                CodingTypeSelection = unit.Coding;

                vhfTB.Text = unit.Vhf;
                FrequencySetSelection = unit.FrequencySet;
                if (unit.DefaultBlackoutDuration.Length > 0)
                {
                    customerBlackoutDurationLabel.Text = "( for " + unit.DefaultBlackoutDuration + " )";
                    factoryBlackoutDurationLabel.Text = "( " + unit.DefaultBlackoutDuration + " )";
                }
                else
                {
                    customerBlackoutDurationLabel.Text = CUSTOMER_DEFAULT_BLACKOUT;
                    factoryBlackoutDurationLabel.Text = FACTORY_DEFAULT_BLACKOUT;
                }

                DownloadDataTypeSelection = unit.DownloadData;
                // Stored dates are clamped to the pickers' range for display: a stored 0 shows as
                // 2000-01-01 and anything after 2099-12-31 as that day. The unit keeps its stored
                // value because selectedUnit is still null here.
                DateTime tryPick = new DateTime(unit.DownloadFromDate, DateTimeKind.Utc);
                if (tryPick < fromDate.MinDate)
                    tryPick = fromDate.MinDate;
                else if (tryPick > fromDate.MaxDate)
                    tryPick = fromDate.MaxDate;
                fromDate.Value = tryPick;
                tryPick = new DateTime(unit.DownloadToDate, DateTimeKind.Utc);
                if (tryPick < toDate.MinDate)
                    tryPick = toDate.MinDate;
                else if (tryPick > toDate.MaxDate)
                    tryPick = toDate.MaxDate;
                toDate.Value = tryPick;

                TestFileSelection = unit.DownloadTestFile;
                downloadSystemEventLog.Checked = unit.DownloadSystemEvents;
                gpsCheckBox.Checked = unit.AcquireNewPosition;

                BlackoutPeriodSelection = unit.BlackoutPeriodEndTime;

                ParameterTransferSelection = unit.ParametersTranfer;
                uploadPathAndFileTB.Text = unit.UploadFilePath;

                selectedUnit = unit;
            }

            // Error icons and on-periods are refreshed after selectedUnit is set, so they describe
            // the newly shown unit.
            SetErrorProvider(ctnTB);
            SetErrorProvider(passwordTB);
            SetErrorProvider(vhfTB);
            SetErrorProvider(downloadDataCheckbox);

            UpdateOnTimesForSelectedUnit();
        }

        /// <summary>
        /// The update-from-TPF link is enabled only for a valid CTN. With a unit selected, the text
        /// is written through to it. With the add entry selected, any non-empty text creates a unit
        /// from all current panel values, so a CTN of "1" exists while the rest is typed. Emptying
        /// the field on the add entry creates nothing.
        /// </summary>
        private void ctnTB_TextChanged(object sender, EventArgs e)
        {
            SetErrorProvider(ctnTB);

            updateFromTPFLinkLabel.Enabled = IsCtnValid(ctnTB.Text);

            if (selectedUnit != null)
            {
                selectedUnit.Ctn = ctnTB.Text;
                UpdateSelectedUnitIDString();
            }
            else if (unitsListBox.SelectedIndex == unitsListBox.Items.Count - 1 && ctnTB.Text.Length > 0)
            {
                // Copies every panel value, because selectedUnit is null until the new entry is
                // selected and loaded below.
                SpreadSpectrumUnit thisUnit = AppSettings.AllSpreadSpectrumUnits.Add(ctnTB.Text);
                thisUnit.Comment = commentTB.Text;
                thisUnit.Password = passwordTB.Text;
                thisUnit.Coding = CodingTypeSelection;
                thisUnit.Vhf = vhfTB.Text;
                thisUnit.FrequencySet = FrequencySetSelection;

                thisUnit.DownloadData = DownloadDataTypeSelection;
                thisUnit.DownloadFromDate = fromDate.Value.Ticks;
                thisUnit.DownloadToDate = toDate.Value.Ticks;
                thisUnit.DownloadTestFile = TestFileSelection;
                thisUnit.DownloadSystemEvents = downloadSystemEventLog.Checked;
                thisUnit.AcquireNewPosition = gpsCheckBox.Checked;

                thisUnit.BlackoutPeriodEndTime = BlackoutPeriodSelection;

                thisUnit.ParametersTranfer = ParameterTransferSelection;
                thisUnit.UploadFilePath = uploadPathAndFileTB.Text;

                // Inserted just before "[Add new unit]". Whether the selection follows that entry
                // down differs between list implementations (Mono's stays on the new unit without
                // an event), so the new unit is selected explicitly and loaded, which sets
                // selectedUnit.
                unitsListBox.Items.Insert(unitsListBox.Items.Count - 1,
                                          new StringAndTagClass<SpreadSpectrumUnit>(IdentifySSTUnit(thisUnit), thisUnit));
                if (unitsListBox.SelectedIndex == unitsListBox.Items.Count - 2)
                    OnSelectedUnitChanged();
                else
                    unitsListBox.SelectedIndex = unitsListBox.Items.Count - 2;
            }
        }

        private void commentTB_TextChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.Comment = commentTB.Text;
                UpdateSelectedUnitIDString();
            }
        }

        private void vhfTB_TextChanged(object sender, EventArgs e)
        {
            SetErrorProvider(vhfTB);

            if (selectedUnit != null)
            {
                selectedUnit.Vhf = vhfTB.Text;
                UpdateSelectedUnitIDString();
            }
        }

        /// <summary>
        /// When focus leaves, a valid VHF is rewritten with five decimals: "165.2" becomes
        /// "165.20000", nine characters. The rewrite fires vhfTB_TextChanged, which stores the
        /// formatted text.
        /// </summary>
        private void vhfTB_Validated(object sender, EventArgs e)
        {
            if (vhfTB.Text.Length > 0 && IsVhfValid(vhfTB.Text))
                vhfTB.Text = Double.Parse(vhfTB.Text, CultureInfo.InvariantCulture).ToString("##0.00000", CultureInfo.InvariantCulture);
        }

        private void passwordTB_TextChanged(object sender, EventArgs e)
        {
            SetErrorProvider(passwordTB);

            if (selectedUnit != null)
            {
                selectedUnit.Password = passwordTB.Text;
            }
        }

        /// <summary>
        /// Maps the three coding types to list positions 0 to 2. No selection reads as NRZHamming,
        /// and a value outside the switch clears the selection.
        /// </summary>
        private CodingType CodingTypeSelection
        {
            get
            {
                CodingType result = CodingType.NRZHamming;
                switch (bitCodingCB.SelectedIndex)
                {
                    case 0:
                        result = CodingType.NRZHamming;
                        break;

                    case 1:
                        result = CodingType.NRZReedSolomon;
                        break;

                    case 2:
                        result = CodingType.BiphaseLReedSolomon;
                        break;
                }
                return result;
            }
            set
            {
                int index = -1;
                switch (value)
                {
                    case CodingType.NRZHamming:
                        index = 0;
                        break;
                    case CodingType.NRZReedSolomon:
                        index = 1;
                        break;
                    case CodingType.BiphaseLReedSolomon:
                        index = 2;
                        break;
                }
                bitCodingCB.SelectedIndex = index;
            }
        }

        private void bitCodingCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.Coding = CodingTypeSelection;
            }
        }

        /// <summary>
        /// Maps sets 1 to 4 to positions 0 to 3; no selection reads as Set1.
        /// </summary>
        private FrequencySetType FrequencySetSelection
        {
            get
            {
                FrequencySetType result = FrequencySetType.Set1;
                switch (frequencySet.SelectedIndex)
                {
                    case -1: result = FrequencySetType.Set1; break;
                    case 0: result = FrequencySetType.Set1; break;
                    case 1: result = FrequencySetType.Set2; break;
                    case 2: result = FrequencySetType.Set3; break;
                    case 3: result = FrequencySetType.Set4; break;
                }
                return result;
            }
            set
            {
                int index = -1;
                switch (value)
                {
                    case FrequencySetType.Set1: index = 0; break;
                    case FrequencySetType.Set2: index = 1; break;
                    case FrequencySetType.Set3: index = 2; break;
                    case FrequencySetType.Set4: index = 3; break;
                }
                frequencySet.SelectedIndex = index;
            }
        }

        private void frequencySet_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.FrequencySet = FrequencySetSelection;
            }
        }

        /// <summary>
        /// An unticked download box reads as None whatever radio is set. Setting None still checks
        /// the All radio, so a choice is in place when the box is ticked again. The setter calls
        /// OnDowloadDataCheckboxChange itself because CheckedChanged fires only when the value
        /// changes.
        /// </summary>
        private DownloadDataType DownloadDataTypeSelection
        {
            get
            {
                DownloadDataType result = DownloadDataType.None;
                if (downloadDataCheckbox.Checked)
                {
                    if (dataAllRadio.Checked)
                        result = DownloadDataType.All;
                    else if (dataUnreportedRadio.Checked)
                        result = DownloadDataType.Unreported;
                    else if (dataDateRangeRadio.Checked)
                        result = DownloadDataType.ByDateRange;
                }

                return result;
            }
            set
            {
                switch (value)
                {
                    case DownloadDataType.None:
                        downloadDataCheckbox.Checked = false;
                        dataAllRadio.Checked = true;
                        break;
                    case DownloadDataType.All:
                        downloadDataCheckbox.Checked = true;
                        dataAllRadio.Checked = true;
                        break;
                    case DownloadDataType.Unreported:
                        downloadDataCheckbox.Checked = true;
                        dataUnreportedRadio.Checked = true;
                        break;
                    case DownloadDataType.ByDateRange:
                        downloadDataCheckbox.Checked = true;
                        dataDateRangeRadio.Checked = true;
                        break;
                }

                OnDowloadDataCheckboxChange();
            }
        }

        private void downloadDataCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.DownloadData = DownloadDataTypeSelection;
            }

            OnDowloadDataCheckboxChange();
        }

        /// <summary>
        /// Radios are usable only while download is ticked, and the date pickers only while the
        /// date-range radio is also chosen; the date-range error is rechecked at the same time.
        /// </summary>
        private void OnDowloadDataCheckboxChange()
        {
            SetErrorProvider(downloadDataCheckbox);

            dataAllRadio.Enabled = downloadDataCheckbox.Checked;
            dataUnreportedRadio.Enabled = downloadDataCheckbox.Checked;
            dataDateRangeRadio.Enabled = downloadDataCheckbox.Checked;

            toLabel.Enabled = dataDateRangeRadio.Checked && downloadDataCheckbox.Checked;
            toDate.Enabled = dataDateRangeRadio.Checked && downloadDataCheckbox.Checked;
            fromDate.Enabled = dataDateRangeRadio.Checked && downloadDataCheckbox.Checked;
        }

        /// <summary>
        /// Radio handlers store the whole selection rather than their own state, so whichever radio
        /// fires, the unit ends up with the current choice.
        /// </summary>
        private void dataAllRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.DownloadData = DownloadDataTypeSelection;
            }
        }

        private void dataUnreportedRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.DownloadData = DownloadDataTypeSelection;
            }
        }

        /// <summary>
        /// Repeats the picker enabling from OnDowloadDataCheckboxChange, since switching radios
        /// does not run it.
        /// </summary>
        private void dataDateRangeRadio_CheckedChanged(object sender, EventArgs e)
        {
            toLabel.Enabled = dataDateRangeRadio.Checked && downloadDataCheckbox.Checked;
            toDate.Enabled = dataDateRangeRadio.Checked && downloadDataCheckbox.Checked;
            fromDate.Enabled = dataDateRangeRadio.Checked && downloadDataCheckbox.Checked;

            SetErrorProvider(downloadDataCheckbox);

            if (selectedUnit != null)
            {
                selectedUnit.DownloadData = DownloadDataTypeSelection;
            }
        }

        /// <summary>
        /// The date-range icon is rechecked on every date change, so it clears as soon as the range
        /// becomes valid.
        /// </summary>
        private void fromDate_ValueChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.DownloadFromDate = fromDate.Value.Ticks;
            }

            SetErrorProvider(downloadDataCheckbox);
        }

        private void toDate_ValueChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.DownloadToDate = toDate.Value.Ticks;
            }

            SetErrorProvider(downloadDataCheckbox);
        }

        /// <summary>
        /// Unticked reads as None; positions 0 to 5 map to Small, Medium, Large and the three write
        /// sizes.
        /// </summary>
        private DownloadTestFileType TestFileSelection
        {
            get
            {
                DownloadTestFileType result = DownloadTestFileType.None;

                if (testFileCheckbox.Checked)
                {
                    switch (testFileComboBox.SelectedIndex)
                    {
                        case -1: result = DownloadTestFileType.None; break;
                        case 0: result = DownloadTestFileType.Small; break;
                        case 1: result = DownloadTestFileType.Medium; break;
                        case 2: result = DownloadTestFileType.Large; break;
                        case 3: result = DownloadTestFileType.SmallWrite; break;
                        case 4: result = DownloadTestFileType.MediumWrite; break;
                        case 5: result = DownloadTestFileType.LargeWrite; break;
                    }
                }

                return result;
            }
            set
            {
                switch (value)
                {
                    case DownloadTestFileType.None:
                        testFileCheckbox.Checked = false;
                        testFileComboBox.SelectedIndex = 0;
                        break;
                    case DownloadTestFileType.Small:
                        testFileCheckbox.Checked = true;
                        testFileComboBox.SelectedIndex = 0;
                        break;
                    case DownloadTestFileType.Medium:
                        testFileCheckbox.Checked = true;
                        testFileComboBox.SelectedIndex = 1;
                        break;
                    case DownloadTestFileType.Large:
                        testFileCheckbox.Checked = true;
                        testFileComboBox.SelectedIndex = 2;
                        break;
                    case DownloadTestFileType.SmallWrite:
                    case DownloadTestFileType.MediumWrite:
                    case DownloadTestFileType.LargeWrite:
                        // Only three entries means a non-factory user. A stored write type then
                        // shows as unticked Small, and the unit keeps that stored type unless the
                        // user changes the test file settings.
                        if (testFileComboBox.Items.Count <= 3)
                        {
                            testFileCheckbox.Checked = false;
                            testFileComboBox.SelectedIndex = 0;
                        }
                        else
                        {
                            testFileCheckbox.Checked = true;
                            switch (value)
                            {
                                case DownloadTestFileType.SmallWrite: testFileComboBox.SelectedIndex = 3; break;
                                case DownloadTestFileType.MediumWrite: testFileComboBox.SelectedIndex = 4; break;
                                case DownloadTestFileType.LargeWrite: testFileComboBox.SelectedIndex = 5; break;
                            }
                        }
                        break;
                }

                OnTestFileCheckboxChange();
            }
        }

        private void testFileCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.DownloadTestFile = TestFileSelection;
            }

            OnTestFileCheckboxChange();
        }

        private void OnTestFileCheckboxChange()
        {
            testFileComboBox.Enabled = testFileCheckbox.Checked;
        }

        private void testFileComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.DownloadTestFile = TestFileSelection;
            }
        }

        private void downloadSystemEventLog_CheckedChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.DownloadSystemEvents = downloadSystemEventLog.Checked;
            }
        }

        private void gpsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.AcquireNewPosition = gpsCheckBox.Checked;
            }
        }

        /// <summary>
        /// Encodes the blackout choice as one number: 0 when unticked, 1 for Default, 2 for the
        /// second choice, and otherwise the override date as Unix time from
        /// UnixTime.ConvertDateTimeEx.
        /// </summary>
        private UInt32 BlackoutPeriodSelection
        {
            get
            {
                UInt32 result = 0; // disable
                if (blackoutPeriodCheckbox.Checked)
                {
                    switch (blackoutTypeComboBox.SelectedIndex)
                    {
                        case 0: result = 1; break; // default
                        case 1: result = 2; break; // now
                        default: result = UnixTime.ConvertDateTimeEx(blackoutOverrideDate.Value); break; // override time
                    }
                }
                return result;
            }
            set
            {
                // Non-factory users have only on or off. A value of 1 ticks the box, and any other
                // value, including a stored override time, shows as off.
                if (!Authorization.IsFactoryUser)
                {
                    blackoutPeriodCheckbox.Checked = (value == 1);
                    blackoutTypeComboBox.SelectedIndex = 0;
                }
                else if (Enum.IsDefined(typeof(BlackoutPeriodType), value))
                {
                    blackoutOverrideDate.Value = DateTime.UtcNow;

                    blackoutPeriodCheckbox.Checked = (value != (UInt32)BlackoutPeriodType.Disabled);
                    if (value == (UInt32)BlackoutPeriodType.Cancel)
                        blackoutTypeComboBox.SelectedIndex = 1;
                    else
                        blackoutTypeComboBox.SelectedIndex = 0; // automatic sets the date and we don't need to show and update it anymore
                }
                else
                {
                    blackoutOverrideDate.Value = UnixTime.ConvertUnixTimeEx(value);

                    blackoutTypeComboBox.SelectedIndex = 2;
                    blackoutPeriodCheckbox.Checked = true;
                }

                // Called directly because setting the checkbox or list fires no event when the
                // value doesn't change.
                OnBlackoutPeriodCheckboxChange();
            }
        }

        private void blackoutPeriodCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.BlackoutPeriodEndTime = BlackoutPeriodSelection;
            }

            OnBlackoutPeriodCheckboxChange();
        }

        /// <summary>
        /// The override picker is usable only with the box ticked and Override chosen. The picker
        /// and the factory label follow blackoutTypeComboBox's visibility, which the constructor
        /// turns off for non-factory users, so those two never appear for them.
        /// </summary>
        private void OnBlackoutPeriodCheckboxChange()
        {
            blackoutTypeComboBox.Enabled = blackoutPeriodCheckbox.Checked;
            blackoutOverrideDate.Enabled = blackoutPeriodCheckbox.Checked && blackoutTypeComboBox.SelectedIndex == 2;
            blackoutOverrideDate.Visible = blackoutTypeComboBox.Visible && blackoutTypeComboBox.SelectedIndex == 2;            
            factoryBlackoutDurationLabel.Enabled = blackoutPeriodCheckbox.Checked;
            factoryBlackoutDurationLabel.Visible = blackoutTypeComboBox.Visible && blackoutTypeComboBox.SelectedIndex == 0;
        }

        /// <summary>
        /// Unticked reads as None; position 1 is Upload, while 0 or no selection is Download. The
        /// setter runs both refresh methods itself since the change events may not fire.
        /// </summary>
        private ParameterTranferType ParameterTransferSelection
        {
            get
            {
                ParameterTranferType type = ParameterTranferType.None;

                if (downloadUploadParametersCheckbox.Checked)
                {
                    switch (downloadUploadCombobox.SelectedIndex)
                    {
                        case -1: type = ParameterTranferType.Download; break;
                        case 0: type = ParameterTranferType.Download; break;
                        case 1: type = ParameterTranferType.Upload; break;
                    }
                }

                return type;
            }
            set
            {
                switch (value)
                {
                    case ParameterTranferType.None:
                        downloadUploadParametersCheckbox.Checked = false;
                        downloadUploadCombobox.SelectedIndex = 0;
                        break;
                    case ParameterTranferType.Download:
                        downloadUploadParametersCheckbox.Checked = true;
                        downloadUploadCombobox.SelectedIndex = 0;
                        break;
                    case ParameterTranferType.Upload:
                        downloadUploadParametersCheckbox.Checked = true;
                        downloadUploadCombobox.SelectedIndex = 1;
                        break;
                }

                OnDownloadUploadParametersCheckboxChange();
                OnDownloadUploadComboboxChange();
            }
        }

        private void downloadUploadParametersCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.ParametersTranfer = ParameterTransferSelection;
            }

            OnDownloadUploadParametersCheckboxChange();
        }

        private void OnDownloadUploadParametersCheckboxChange()
        {
            downloadUploadCombobox.Enabled = downloadUploadParametersCheckbox.Checked;
            uploadPathAndFileTB.Enabled = downloadUploadParametersCheckbox.Checked;
            uploadBrowseButton.Enabled = downloadUploadParametersCheckbox.Checked;
        }

        private void downloadUploadCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.ParametersTranfer = ParameterTransferSelection;
            }

            OnDownloadUploadComboboxChange();
        }

        /// <summary>
        /// The upload path box and Browse button show only for Upload; Download or no choice hides
        /// them.
        /// </summary>
        private void OnDownloadUploadComboboxChange()
        {
            if (downloadUploadCombobox.SelectedIndex == 0)
            {
                uploadPathAndFileTB.Visible = false;
                uploadBrowseButton.Visible = false;
            }
            else
            {
                uploadPathAndFileTB.Visible = true;
                uploadBrowseButton.Visible = true;
            }
        }

        private void uploadPathAndFileTB_TextChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.UploadFilePath = uploadPathAndFileTB.Text;
            }
        }

        /// <summary>
        /// Opens at the current path when that file exists; a chosen file goes into the text box,
        /// whose handler stores it in the unit.
        /// </summary>
        private void uploadBrowseButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.AddExtension = true;
                dialog.DereferenceLinks = true;
                dialog.DefaultExt = ".tpf";
                dialog.Filter = "TPP Parameter Files (*.tpf)|*.tpf";
                dialog.Title = "Zennetia Data Converter - Upload Parameters";
                if (File.Exists(uploadPathAndFileTB.Text))
                {
                    dialog.FileName = uploadPathAndFileTB.Text;
                }

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    uploadPathAndFileTB.Text = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// While Override is chosen, each picker change recomputes the stored Unix time.
        /// </summary>
        private void blackoutOverrideDate_ValueChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.BlackoutPeriodEndTime = BlackoutPeriodSelection;
            }
        }

        /// <summary>
        /// Switching type recomputes the stored value and shows or hides the override picker and
        /// factory label.
        /// </summary>
        private void blackoutTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (selectedUnit != null)
            {
                selectedUnit.BlackoutPeriodEndTime = BlackoutPeriodSelection;
            }

            OnBlackoutPeriodCheckboxChange();
        }

        /// <summary>
        /// Handled stops the help request from being passed on to the parent after the help file is
        /// opened.
        /// </summary>
        private void MySstUnits_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
            hlpevent.Handled = true;
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Opens the help file at its contents, then at the topic for this window.
        /// </summary>
        private void ShowHelp()
        {
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
            Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - SST Unit and Session Settings.htm");
        }

        /// <summary>
        /// Disposes the designer components; the TPF readers are disposed in OnFormClosing instead.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MySstUnits));
            this.deleteButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.windowSplitter = new System.Windows.Forms.SplitContainer();
            this.unitsListBox = new System.Windows.Forms.ListBox();
            this.importButton = new System.Windows.Forms.Button();
            this.unitGroup = new System.Windows.Forms.GroupBox();
            this.commentLabel = new System.Windows.Forms.Label();
            this.frequencySet = new System.Windows.Forms.ComboBox();
            this.frequencySetLabel = new System.Windows.Forms.Label();
            this.bitCodingLabel = new System.Windows.Forms.Label();
            this.vhfLabel = new System.Windows.Forms.Label();
            this.bitCodingCB = new System.Windows.Forms.ComboBox();
            this.vhfTB = new System.Windows.Forms.TextBox();
            this.commentTB = new System.Windows.Forms.TextBox();
            this.ctnLabel = new System.Windows.Forms.Label();
            this.ctnTB = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordTB = new System.Windows.Forms.TextBox();
            this.updateFromTPFLinkLabel = new System.Windows.Forms.LinkLabel();
            this.otherSessionSettingsGroup = new System.Windows.Forms.GroupBox();
            this.factoryBlackoutDurationLabel = new System.Windows.Forms.Label();
            this.customerBlackoutDurationLabel = new System.Windows.Forms.Label();
            this.blackoutTypeComboBox = new System.Windows.Forms.ComboBox();
            this.blackoutOverrideDate = new System.Windows.Forms.DateTimePicker();
            this.downloadSystemEventLog = new System.Windows.Forms.CheckBox();
            this.toLabel = new System.Windows.Forms.Label();
            this.testFileCheckbox = new System.Windows.Forms.CheckBox();
            this.toDate = new System.Windows.Forms.DateTimePicker();
            this.fromDate = new System.Windows.Forms.DateTimePicker();
            this.blackoutPeriodCheckbox = new System.Windows.Forms.CheckBox();
            this.dataDateRangeRadio = new System.Windows.Forms.RadioButton();
            this.downloadUploadParametersCheckbox = new System.Windows.Forms.CheckBox();
            this.dataUnreportedRadio = new System.Windows.Forms.RadioButton();
            this.testFileComboBox = new System.Windows.Forms.ComboBox();
            this.dataAllRadio = new System.Windows.Forms.RadioButton();
            this.uploadBrowseButton = new System.Windows.Forms.Button();
            this.gpsCheckBox = new System.Windows.Forms.CheckBox();
            this.uploadPathAndFileTB = new System.Windows.Forms.TextBox();
            this.downloadDataCheckbox = new System.Windows.Forms.CheckBox();
            this.downloadUploadCombobox = new System.Windows.Forms.ComboBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.vhfOnPeriodLabel = new System.Windows.Forms.Label();
            this.sstOnPeriodLabel = new System.Windows.Forms.Label();
            this.importingLabel = new System.Windows.Forms.Label();
            this.importingLabelTimer = new System.Windows.Forms.Timer(this.components);
            this.helpButton = new System.Windows.Forms.Button();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.windowSplitter.Panel1.SuspendLayout();
            this.windowSplitter.Panel2.SuspendLayout();
            this.windowSplitter.SuspendLayout();
            this.unitGroup.SuspendLayout();
            this.otherSessionSettingsGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // deleteButton
            // 
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deleteButton.BackColor = System.Drawing.SystemColors.Control;
            this.deleteButton.Location = new System.Drawing.Point(84, 309);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(72, 23);
            this.deleteButton.TabIndex = 2;
            this.deleteButton.Text = "&Delete";
            this.tt.SetToolTip(this.deleteButton, "Delete the currently selected SST unit");
            this.deleteButton.UseVisualStyleBackColor = false;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(626, 358);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(72, 24);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.tt.SetToolTip(this.cancelButton, "Close window and discard all changes");
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(546, 358);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(72, 24);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.tt.SetToolTip(this.okButton, "Save changes and close window");
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // windowSplitter
            // 
            this.windowSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.windowSplitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.windowSplitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.windowSplitter.IsSplitterFixed = true;
            this.windowSplitter.Location = new System.Drawing.Point(12, 8);
            this.windowSplitter.Name = "windowSplitter";
            // 
            // windowSplitter.Panel1
            // 
            this.windowSplitter.Panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.windowSplitter.Panel1.Controls.Add(this.deleteButton);
            this.windowSplitter.Panel1.Controls.Add(this.unitsListBox);
            this.windowSplitter.Panel1.Controls.Add(this.importButton);
            // 
            // windowSplitter.Panel2
            // 
            this.windowSplitter.Panel2.Controls.Add(this.unitGroup);
            this.windowSplitter.Panel2.Controls.Add(this.otherSessionSettingsGroup);
            this.windowSplitter.Size = new System.Drawing.Size(686, 344);
            this.windowSplitter.SplitterDistance = 168;
            this.windowSplitter.TabIndex = 0;
            // 
            // unitsListBox
            // 
            this.unitsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.unitsListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.unitsListBox.FormattingEnabled = true;
            this.unitsListBox.Location = new System.Drawing.Point(0, 0);
            this.unitsListBox.Name = "unitsListBox";
            this.unitsListBox.Size = new System.Drawing.Size(164, 303);
            this.unitsListBox.TabIndex = 4;
            this.tt.SetToolTip(this.unitsListBox, "List of all known SST units");
            this.unitsListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.unitsListBox_DrawItem);
            this.unitsListBox.SelectedIndexChanged += new System.EventHandler(this.unitsListBox_SelectedIndexChanged);
            // 
            // importButton
            // 
            this.importButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.importButton.BackColor = System.Drawing.SystemColors.Control;
            this.importButton.Location = new System.Drawing.Point(6, 309);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(72, 23);
            this.importButton.TabIndex = 1;
            this.importButton.Text = "&Import...";
            this.tt.SetToolTip(this.importButton, "Import SST units from a TPF File");
            this.importButton.UseVisualStyleBackColor = false;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // unitGroup
            // 
            this.unitGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.unitGroup.Controls.Add(this.commentLabel);
            this.unitGroup.Controls.Add(this.frequencySet);
            this.unitGroup.Controls.Add(this.frequencySetLabel);
            this.unitGroup.Controls.Add(this.bitCodingLabel);
            this.unitGroup.Controls.Add(this.vhfLabel);
            this.unitGroup.Controls.Add(this.bitCodingCB);
            this.unitGroup.Controls.Add(this.vhfTB);
            this.unitGroup.Controls.Add(this.commentTB);
            this.unitGroup.Controls.Add(this.ctnLabel);
            this.unitGroup.Controls.Add(this.ctnTB);
            this.unitGroup.Controls.Add(this.passwordLabel);
            this.unitGroup.Controls.Add(this.passwordTB);
            this.unitGroup.Controls.Add(this.updateFromTPFLinkLabel);
            this.unitGroup.Location = new System.Drawing.Point(8, 4);
            this.unitGroup.Name = "unitGroup";
            this.unitGroup.Size = new System.Drawing.Size(496, 108);
            this.unitGroup.TabIndex = 0;
            this.unitGroup.TabStop = false;
            this.unitGroup.Text = "Unit";
            // 
            // commentLabel
            // 
            this.commentLabel.Location = new System.Drawing.Point(167, 23);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.Size = new System.Drawing.Size(78, 13);
            this.commentLabel.TabIndex = 2;
            this.commentLabel.Text = "Comment:";
            this.commentLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.tt.SetToolTip(this.commentLabel, "Optional name for the unit");
            // 
            // frequencySet
            // 
            this.frequencySet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.frequencySet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.frequencySet.FormattingEnabled = true;
            this.frequencySet.Items.AddRange(new object[] {
            "Set 1: 902-907MHz",
            "Set 2: 908-913MHz",
            "Set 3: 915-920MHz",
            "Set 4: 923-928MHz"});
            this.frequencySet.Location = new System.Drawing.Point(251, 48);
            this.frequencySet.Name = "frequencySet";
            this.frequencySet.Size = new System.Drawing.Size(122, 21);
            this.frequencySet.TabIndex = 7;
            this.frequencySet.SelectedIndexChanged += new System.EventHandler(this.frequencySet_SelectedIndexChanged);
            // 
            // frequencySetLabel
            // 
            this.frequencySetLabel.Location = new System.Drawing.Point(164, 51);
            this.frequencySetLabel.Name = "frequencySetLabel";
            this.frequencySetLabel.Size = new System.Drawing.Size(81, 13);
            this.frequencySetLabel.TabIndex = 6;
            this.frequencySetLabel.Text = "Frequency Set:";
            this.frequencySetLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // bitCodingLabel
            // 
            this.bitCodingLabel.Location = new System.Drawing.Point(167, 79);
            this.bitCodingLabel.Name = "bitCodingLabel";
            this.bitCodingLabel.Size = new System.Drawing.Size(78, 13);
            this.bitCodingLabel.TabIndex = 10;
            this.bitCodingLabel.Text = "Coding:";
            this.bitCodingLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // vhfLabel
            // 
            this.vhfLabel.Location = new System.Drawing.Point(4, 79);
            this.vhfLabel.Name = "vhfLabel";
            this.vhfLabel.Size = new System.Drawing.Size(79, 13);
            this.vhfLabel.TabIndex = 8;
            this.vhfLabel.Text = "VHF (MHz):";
            this.vhfLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.tt.SetToolTip(this.vhfLabel, "Optional field that specifies the VHF frequency of the unit");
            // 
            // bitCodingCB
            // 
            this.bitCodingCB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bitCodingCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.bitCodingCB.Enabled = false;
            this.bitCodingCB.FormattingEnabled = true;
            this.bitCodingCB.Items.AddRange(new object[] {
            "Default",
            "Reed-Solomon",
            "Biphase-L"});
            this.bitCodingCB.Location = new System.Drawing.Point(251, 76);
            this.bitCodingCB.Name = "bitCodingCB";
            this.bitCodingCB.Size = new System.Drawing.Size(83, 21);
            this.bitCodingCB.TabIndex = 11;
            this.bitCodingCB.SelectedIndexChanged += new System.EventHandler(this.bitCodingCB_SelectedIndexChanged);
            // 
            // vhfTB
            // 
            this.vhfTB.Location = new System.Drawing.Point(89, 76);
            this.vhfTB.MaxLength = 9;
            this.vhfTB.Name = "vhfTB";
            this.vhfTB.Size = new System.Drawing.Size(69, 20);
            this.vhfTB.TabIndex = 9;
            this.vhfTB.Text = "165.15479";
            this.tt.SetToolTip(this.vhfTB, "Optional field that specifies the VHF frequency of the unit");
            this.vhfTB.TextChanged += new System.EventHandler(this.vhfTB_TextChanged);
            this.vhfTB.Validated += new System.EventHandler(this.vhfTB_Validated);
            // 
            // commentTB
            // 
            this.commentTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.commentTB.Location = new System.Drawing.Point(251, 20);
            this.commentTB.MaxLength = 230;
            this.commentTB.Name = "commentTB";
            this.commentTB.Size = new System.Drawing.Size(236, 20);
            this.commentTB.TabIndex = 3;
            this.commentTB.Text = "Unit1";
            this.tt.SetToolTip(this.commentTB, "Optional name for the unit");
            this.commentTB.TextChanged += new System.EventHandler(this.commentTB_TextChanged);
            // 
            // ctnLabel
            // 
            this.ctnLabel.Location = new System.Drawing.Point(1, 23);
            this.ctnLabel.Name = "ctnLabel";
            this.ctnLabel.Size = new System.Drawing.Size(82, 13);
            this.ctnLabel.TabIndex = 0;
            this.ctnLabel.Text = "Zennetia CTN:";
            this.ctnLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.tt.SetToolTip(this.ctnLabel, "Unique ID that TDC uses to connect to the unit and assign names to downloaded fil" +
                    "es");
            // 
            // ctnTB
            // 
            this.ctnTB.Location = new System.Drawing.Point(89, 20);
            this.ctnTB.MaxLength = 7;
            this.ctnTB.Name = "ctnTB";
            this.ctnTB.Size = new System.Drawing.Size(69, 20);
            this.ctnTB.TabIndex = 1;
            this.ctnTB.Text = "123456A";
            this.tt.SetToolTip(this.ctnTB, "Unique ID that TDC uses to connect to the unit and assign names to downloaded fil" +
                    "es");
            this.ctnTB.TextChanged += new System.EventHandler(this.ctnTB_TextChanged);
            // 
            // passwordLabel
            // 
            this.passwordLabel.Location = new System.Drawing.Point(4, 51);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(79, 13);
            this.passwordLabel.TabIndex = 4;
            this.passwordLabel.Text = "Password:";
            this.passwordLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.tt.SetToolTip(this.passwordLabel, "Connection password for the unit, or blank if the unit doesn\'t require a password" +
                    "");
            // 
            // passwordTB
            // 
            this.passwordTB.Location = new System.Drawing.Point(89, 48);
            this.passwordTB.MaxLength = 15;
            this.passwordTB.Name = "passwordTB";
            this.passwordTB.Size = new System.Drawing.Size(69, 20);
            this.passwordTB.TabIndex = 5;
            this.passwordTB.Text = "password";
            this.tt.SetToolTip(this.passwordTB, "Connection password for the unit, or blank if the unit doesn\'t require a password" +
                    "");
            this.passwordTB.TextChanged += new System.EventHandler(this.passwordTB_TextChanged);
            // 
            // updateFromTPFLinkLabel
            // 
            this.updateFromTPFLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.updateFromTPFLinkLabel.AutoSize = true;
            this.updateFromTPFLinkLabel.Location = new System.Drawing.Point(383, 79);
            this.updateFromTPFLinkLabel.Name = "updateFromTPFLinkLabel";
            this.updateFromTPFLinkLabel.Size = new System.Drawing.Size(104, 13);
            this.updateFromTPFLinkLabel.TabIndex = 12;
            this.updateFromTPFLinkLabel.TabStop = true;
            this.updateFromTPFLinkLabel.Text = "Update from TPF file";
            this.tt.SetToolTip(this.updateFromTPFLinkLabel, "Use a TPF File to update the connection settings (password, frequency set, coding" +
                    ", and VHF frequency) for the currently selected unit");
            this.updateFromTPFLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.updateFromTPFLinkLabel_LinkClicked);
            // 
            // otherSessionSettingsGroup
            // 
            this.otherSessionSettingsGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.otherSessionSettingsGroup.Controls.Add(this.factoryBlackoutDurationLabel);
            this.otherSessionSettingsGroup.Controls.Add(this.customerBlackoutDurationLabel);
            this.otherSessionSettingsGroup.Controls.Add(this.blackoutTypeComboBox);
            this.otherSessionSettingsGroup.Controls.Add(this.blackoutOverrideDate);
            this.otherSessionSettingsGroup.Controls.Add(this.downloadSystemEventLog);
            this.otherSessionSettingsGroup.Controls.Add(this.toLabel);
            this.otherSessionSettingsGroup.Controls.Add(this.testFileCheckbox);
            this.otherSessionSettingsGroup.Controls.Add(this.toDate);
            this.otherSessionSettingsGroup.Controls.Add(this.fromDate);
            this.otherSessionSettingsGroup.Controls.Add(this.blackoutPeriodCheckbox);
            this.otherSessionSettingsGroup.Controls.Add(this.dataDateRangeRadio);
            this.otherSessionSettingsGroup.Controls.Add(this.downloadUploadParametersCheckbox);
            this.otherSessionSettingsGroup.Controls.Add(this.dataUnreportedRadio);
            this.otherSessionSettingsGroup.Controls.Add(this.testFileComboBox);
            this.otherSessionSettingsGroup.Controls.Add(this.dataAllRadio);
            this.otherSessionSettingsGroup.Controls.Add(this.uploadBrowseButton);
            this.otherSessionSettingsGroup.Controls.Add(this.gpsCheckBox);
            this.otherSessionSettingsGroup.Controls.Add(this.uploadPathAndFileTB);
            this.otherSessionSettingsGroup.Controls.Add(this.downloadDataCheckbox);
            this.otherSessionSettingsGroup.Controls.Add(this.downloadUploadCombobox);
            this.otherSessionSettingsGroup.Location = new System.Drawing.Point(8, 124);
            this.otherSessionSettingsGroup.Name = "otherSessionSettingsGroup";
            this.otherSessionSettingsGroup.Size = new System.Drawing.Size(496, 208);
            this.otherSessionSettingsGroup.TabIndex = 1;
            this.otherSessionSettingsGroup.TabStop = false;
            this.otherSessionSettingsGroup.Text = "Next Transfer Session";
            // 
            // factoryBlackoutDurationLabel
            // 
            this.factoryBlackoutDurationLabel.AutoSize = true;
            this.factoryBlackoutDurationLabel.Location = new System.Drawing.Point(343, 150);
            this.factoryBlackoutDurationLabel.Name = "factoryBlackoutDurationLabel";
            this.factoryBlackoutDurationLabel.Size = new System.Drawing.Size(86, 13);
            this.factoryBlackoutDurationLabel.TabIndex = 21;
            this.factoryBlackoutDurationLabel.Text = FACTORY_DEFAULT_BLACKOUT;
            this.tt.SetToolTip(this.factoryBlackoutDurationLabel, "Duration of the blackout period");
            // 
            // customerBlackoutDurationLabel
            // 
            this.customerBlackoutDurationLabel.AutoSize = true;
            this.customerBlackoutDurationLabel.Location = new System.Drawing.Point(254, 151);
            this.customerBlackoutDurationLabel.Name = "customerBlackoutDurationLabel";
            this.customerBlackoutDurationLabel.Size = new System.Drawing.Size(186, 13);
            this.customerBlackoutDurationLabel.TabIndex = 20;
            this.customerBlackoutDurationLabel.Text = CUSTOMER_DEFAULT_BLACKOUT;
            this.tt.SetToolTip(this.customerBlackoutDurationLabel, "Duration of the blackout period");
            // 
            // blackoutTypeComboBox
            // 
            this.blackoutTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.blackoutTypeComboBox.FormattingEnabled = true;
            this.blackoutTypeComboBox.Items.AddRange(new object[] {
            "Default",
            "Cancel",
            "Override"});
            this.blackoutTypeComboBox.Location = new System.Drawing.Point(265, 147);
            this.blackoutTypeComboBox.Name = "blackoutTypeComboBox";
            this.blackoutTypeComboBox.Size = new System.Drawing.Size(72, 21);
            this.blackoutTypeComboBox.TabIndex = 19;
            this.tt.SetToolTip(this.blackoutTypeComboBox, "Type of blackout period");
            this.blackoutTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.blackoutTypeComboBox_SelectedIndexChanged);
            // 
            // blackoutOverrideDate
            // 
            this.blackoutOverrideDate.CustomFormat = "yyyy.MM.dd HH:mm:ss";
            this.blackoutOverrideDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.blackoutOverrideDate.Location = new System.Drawing.Point(345, 148);
            this.blackoutOverrideDate.MaxDate = new System.DateTime(2100, 1, 1, 0, 0, 0, 0);
            this.blackoutOverrideDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.blackoutOverrideDate.Name = "blackoutOverrideDate";
            this.blackoutOverrideDate.ShowUpDown = true;
            this.blackoutOverrideDate.Size = new System.Drawing.Size(128, 20);
            this.blackoutOverrideDate.TabIndex = 18;
            this.tt.SetToolTip(this.blackoutOverrideDate, "End time for the blackout period");
            this.blackoutOverrideDate.ValueChanged += new System.EventHandler(this.blackoutOverrideDate_ValueChanged);
            // 
            // downloadSystemEventLog
            // 
            this.downloadSystemEventLog.AutoSize = true;
            this.downloadSystemEventLog.Location = new System.Drawing.Point(13, 96);
            this.downloadSystemEventLog.Name = "downloadSystemEventLog";
            this.downloadSystemEventLog.Size = new System.Drawing.Size(254, 17);
            this.downloadSystemEventLog.TabIndex = 9;
            this.downloadSystemEventLog.Text = "Factory diagnostic data (for troubleshooting only)";
            this.tt.SetToolTip(this.downloadSystemEventLog, "Check this box if Zennetia instructed you to download diagnostic data from the un" +
                    "it");
            this.downloadSystemEventLog.UseVisualStyleBackColor = true;
            this.downloadSystemEventLog.CheckedChanged += new System.EventHandler(this.downloadSystemEventLog_CheckedChanged);
            // 
            // toLabel
            // 
            this.toLabel.AutoSize = true;
            this.toLabel.Location = new System.Drawing.Point(339, 44);
            this.toLabel.Name = "toLabel";
            this.toLabel.Size = new System.Drawing.Size(50, 13);
            this.toLabel.TabIndex = 5;
            this.toLabel.Text = "Through:";
            this.toLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.tt.SetToolTip(this.toLabel, "End date of the data to download");
            // 
            // testFileCheckbox
            // 
            this.testFileCheckbox.AutoSize = true;
            this.testFileCheckbox.Location = new System.Drawing.Point(13, 69);
            this.testFileCheckbox.Name = "testFileCheckbox";
            this.testFileCheckbox.Size = new System.Drawing.Size(113, 17);
            this.testFileCheckbox.TabIndex = 7;
            this.testFileCheckbox.Text = "Download test file:";
            this.tt.SetToolTip(this.testFileCheckbox, "Check this box to download a test file during the next SST transfer session");
            this.testFileCheckbox.UseVisualStyleBackColor = true;
            this.testFileCheckbox.CheckedChanged += new System.EventHandler(this.testFileCheckbox_CheckedChanged);
            // 
            // toDate
            // 
            this.toDate.CustomFormat = "yyyy.MM.dd";
            this.toDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.toDate.Location = new System.Drawing.Point(395, 40);
            this.toDate.MaxDate = new System.DateTime(2099, 12, 31, 0, 0, 0, 0);
            this.toDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.toDate.Name = "toDate";
            this.toDate.ShowUpDown = true;
            this.toDate.Size = new System.Drawing.Size(80, 20);
            this.toDate.TabIndex = 6;
            this.tt.SetToolTip(this.toDate, "End date of the data to download");
            this.toDate.ValueChanged += new System.EventHandler(this.toDate_ValueChanged);
            // 
            // fromDate
            // 
            this.fromDate.CustomFormat = "yyyy.MM.dd";
            this.fromDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.fromDate.Location = new System.Drawing.Point(254, 40);
            this.fromDate.MaxDate = new System.DateTime(2099, 12, 31, 0, 0, 0, 0);
            this.fromDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.fromDate.Name = "fromDate";
            this.fromDate.ShowUpDown = true;
            this.fromDate.Size = new System.Drawing.Size(80, 20);
            this.fromDate.TabIndex = 4;
            this.tt.SetToolTip(this.fromDate, "Start date of the data to download");
            this.fromDate.ValueChanged += new System.EventHandler(this.fromDate_ValueChanged);
            // 
            // blackoutPeriodCheckbox
            // 
            this.blackoutPeriodCheckbox.AutoSize = true;
            this.blackoutPeriodCheckbox.Location = new System.Drawing.Point(13, 150);
            this.blackoutPeriodCheckbox.Name = "blackoutPeriodCheckbox";
            this.blackoutPeriodCheckbox.Size = new System.Drawing.Size(236, 17);
            this.blackoutPeriodCheckbox.TabIndex = 11;
            this.blackoutPeriodCheckbox.Text = "Black out SST communications after session";
            this.tt.SetToolTip(this.blackoutPeriodCheckbox, resources.GetString("blackoutPeriodCheckbox.ToolTip"));
            this.blackoutPeriodCheckbox.UseVisualStyleBackColor = true;
            this.blackoutPeriodCheckbox.CheckedChanged += new System.EventHandler(this.blackoutPeriodCheckbox_CheckedChanged);
            // 
            // dataDateRangeRadio
            // 
            this.dataDateRangeRadio.AutoSize = true;
            this.dataDateRangeRadio.Location = new System.Drawing.Point(197, 41);
            this.dataDateRangeRadio.Name = "dataDateRangeRadio";
            this.dataDateRangeRadio.Size = new System.Drawing.Size(51, 17);
            this.dataDateRangeRadio.TabIndex = 3;
            this.dataDateRangeRadio.Text = "From:";
            this.tt.SetToolTip(this.dataDateRangeRadio, "Download data that was logged within the specified date range");
            this.dataDateRangeRadio.UseVisualStyleBackColor = true;
            this.dataDateRangeRadio.CheckedChanged += new System.EventHandler(this.dataDateRangeRadio_CheckedChanged);
            // 
            // downloadUploadParametersCheckbox
            // 
            this.downloadUploadParametersCheckbox.AutoSize = true;
            this.downloadUploadParametersCheckbox.Location = new System.Drawing.Point(13, 177);
            this.downloadUploadParametersCheckbox.Name = "downloadUploadParametersCheckbox";
            this.downloadUploadParametersCheckbox.Size = new System.Drawing.Size(110, 17);
            this.downloadUploadParametersCheckbox.TabIndex = 13;
            this.downloadUploadParametersCheckbox.Text = "Transfer TPF File:";
            this.tt.SetToolTip(this.downloadUploadParametersCheckbox, "Check this box to download the TPF File during the next transfer session");
            this.downloadUploadParametersCheckbox.UseVisualStyleBackColor = true;
            this.downloadUploadParametersCheckbox.CheckedChanged += new System.EventHandler(this.downloadUploadParametersCheckbox_CheckedChanged);
            // 
            // dataUnreportedRadio
            // 
            this.dataUnreportedRadio.AutoSize = true;
            this.dataUnreportedRadio.Location = new System.Drawing.Point(78, 41);
            this.dataUnreportedRadio.Name = "dataUnreportedRadio";
            this.dataUnreportedRadio.Size = new System.Drawing.Size(109, 17);
            this.dataUnreportedRadio.TabIndex = 2;
            this.dataUnreportedRadio.Text = "Unreported (New)";
            this.tt.SetToolTip(this.dataUnreportedRadio, "Download only datat that has been logged since your last transfer session (downl" +
                    "oad)");
            this.dataUnreportedRadio.UseVisualStyleBackColor = true;
            this.dataUnreportedRadio.CheckedChanged += new System.EventHandler(this.dataUnreportedRadio_CheckedChanged);
            // 
            // testFileComboBox
            // 
            this.testFileComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.testFileComboBox.FormattingEnabled = true;
            this.testFileComboBox.Items.AddRange(new object[] {
            "Small (0.2 kB)",
            "Medium (1.6 kB)",
            "Large (32 kB)",
            "Write-S (0.2 kB)",
            "Write-M (1.6 kB)",
            "Write-L (32 kB)"});
            this.testFileComboBox.Location = new System.Drawing.Point(132, 67);
            this.testFileComboBox.Name = "testFileComboBox";
            this.testFileComboBox.Size = new System.Drawing.Size(106, 21);
            this.testFileComboBox.TabIndex = 8;
            this.tt.SetToolTip(this.testFileComboBox, "Size of the test file to download");
            this.testFileComboBox.SelectedIndexChanged += new System.EventHandler(this.testFileComboBox_SelectedIndexChanged);
            // 
            // dataAllRadio
            // 
            this.dataAllRadio.AutoSize = true;
            this.dataAllRadio.Checked = true;
            this.dataAllRadio.Location = new System.Drawing.Point(32, 41);
            this.dataAllRadio.Name = "dataAllRadio";
            this.dataAllRadio.Size = new System.Drawing.Size(36, 17);
            this.dataAllRadio.TabIndex = 1;
            this.dataAllRadio.TabStop = true;
            this.dataAllRadio.Text = "All";
            this.tt.SetToolTip(this.dataAllRadio, "Download all data from the SST unit, including data you have already downloaded");
            this.dataAllRadio.UseVisualStyleBackColor = true;
            this.dataAllRadio.CheckedChanged += new System.EventHandler(this.dataAllRadio_CheckedChanged);
            // 
            // uploadBrowseButton
            // 
            this.uploadBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.uploadBrowseButton.Location = new System.Drawing.Point(415, 174);
            this.uploadBrowseButton.Name = "uploadBrowseButton";
            this.uploadBrowseButton.Size = new System.Drawing.Size(72, 24);
            this.uploadBrowseButton.TabIndex = 16;
            this.uploadBrowseButton.Text = "&Browse...";
            this.uploadBrowseButton.Visible = false;
            this.uploadBrowseButton.Click += new System.EventHandler(this.uploadBrowseButton_Click);
            // 
            // gpsCheckBox
            // 
            this.gpsCheckBox.AutoSize = true;
            this.gpsCheckBox.Enabled = false;
            this.gpsCheckBox.Location = new System.Drawing.Point(13, 123);
            this.gpsCheckBox.Name = "gpsCheckBox";
            this.gpsCheckBox.Size = new System.Drawing.Size(304, 17);
            this.gpsCheckBox.TabIndex = 10;
            this.gpsCheckBox.Text = "Acquire new GPS position (adds about 1 minute to session)";
            this.tt.SetToolTip(this.gpsCheckBox, "Check this box to instruct the unit to acquire a new GPS fix during the SST sessi" +
                    "on");
            this.gpsCheckBox.UseVisualStyleBackColor = true;
            this.gpsCheckBox.CheckedChanged += new System.EventHandler(this.gpsCheckBox_CheckedChanged);
            // 
            // uploadPathAndFileTB
            // 
            this.uploadPathAndFileTB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.uploadPathAndFileTB.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.uploadPathAndFileTB.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.uploadPathAndFileTB.Location = new System.Drawing.Point(245, 176);
            this.uploadPathAndFileTB.Name = "uploadPathAndFileTB";
            this.uploadPathAndFileTB.Size = new System.Drawing.Size(161, 20);
            this.uploadPathAndFileTB.TabIndex = 15;
            this.uploadPathAndFileTB.Visible = false;
            this.uploadPathAndFileTB.TextChanged += new System.EventHandler(this.uploadPathAndFileTB_TextChanged);
            // 
            // downloadDataCheckbox
            // 
            this.downloadDataCheckbox.AutoSize = true;
            this.downloadDataCheckbox.Location = new System.Drawing.Point(13, 19);
            this.downloadDataCheckbox.Name = "downloadDataCheckbox";
            this.downloadDataCheckbox.Size = new System.Drawing.Size(101, 17);
            this.downloadDataCheckbox.TabIndex = 0;
            this.downloadDataCheckbox.Text = "Download data:";
            this.tt.SetToolTip(this.downloadDataCheckbox, "Check this box to download data during the next SST transfer session");
            this.downloadDataCheckbox.UseVisualStyleBackColor = true;
            this.downloadDataCheckbox.CheckedChanged += new System.EventHandler(this.downloadDataCheckbox_CheckedChanged);
            // 
            // downloadUploadCombobox
            // 
            this.downloadUploadCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.downloadUploadCombobox.FormattingEnabled = true;
            this.downloadUploadCombobox.Items.AddRange(new object[] {
            "Download",
            "Upload"});
            this.downloadUploadCombobox.Location = new System.Drawing.Point(132, 175);
            this.downloadUploadCombobox.Name = "downloadUploadCombobox";
            this.downloadUploadCombobox.Size = new System.Drawing.Size(106, 21);
            this.downloadUploadCombobox.TabIndex = 14;
            this.downloadUploadCombobox.SelectedIndexChanged += new System.EventHandler(this.downloadUploadCombobox_SelectedIndexChanged);
            // 
            // errorProvider
            // 
            this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider.ContainerControl = this;
            // 
            // vhfOnPeriodLabel
            // 
            this.vhfOnPeriodLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.vhfOnPeriodLabel.AutoSize = true;
            this.vhfOnPeriodLabel.Location = new System.Drawing.Point(323, 364);
            this.vhfOnPeriodLabel.Name = "vhfOnPeriodLabel";
            this.vhfOnPeriodLabel.Size = new System.Drawing.Size(211, 13);
            this.vhfOnPeriodLabel.TabIndex = 6;
            this.vhfOnPeriodLabel.Text = "VHF: 2009.05.08 20:40 - 2009.06.01 00:00";
            this.tt.SetToolTip(this.vhfOnPeriodLabel, "Next time (in UTC) that the VHF beacon will be active");
            // 
            // sstOnPeriodLabel
            // 
            this.sstOnPeriodLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.sstOnPeriodLabel.AutoSize = true;
            this.sstOnPeriodLabel.Location = new System.Drawing.Point(95, 364);
            this.sstOnPeriodLabel.Name = "sstOnPeriodLabel";
            this.sstOnPeriodLabel.Size = new System.Drawing.Size(211, 13);
            this.sstOnPeriodLabel.TabIndex = 7;
            this.sstOnPeriodLabel.Text = "SST: 2009.08.08 20:58 - 2009.09.08 00:00";
            this.tt.SetToolTip(this.sstOnPeriodLabel, "Next time (in UTC) that the unit is scheduled to listen for SST communications");
            // 
            // importingLabel
            // 
            this.importingLabel.Location = new System.Drawing.Point(95, 364);
            this.importingLabel.Name = "importingLabel";
            this.importingLabel.Size = new System.Drawing.Size(439, 13);
            this.importingLabel.TabIndex = 8;
            this.importingLabel.Text = "Importing . . . . .";
            // 
            // importingLabelTimer
            // 
            this.importingLabelTimer.Tick += new System.EventHandler(this.importingLabelTimer_Tick);
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.helpButton.Location = new System.Drawing.Point(12, 358);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(72, 24);
            this.helpButton.TabIndex = 14;
            this.helpButton.Text = "&Help";
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // MySstUnits
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(710, 394);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.vhfOnPeriodLabel);
            this.Controls.Add(this.windowSplitter);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.sstOnPeriodLabel);
            this.Controls.Add(this.importingLabel);
            this.Name = "MySstUnits";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Spread Spectrum Unit and Session Settings";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MySstUnits_HelpRequested);
            this.windowSplitter.Panel1.ResumeLayout(false);
            this.windowSplitter.Panel2.ResumeLayout(false);
            this.windowSplitter.ResumeLayout(false);
            this.unitGroup.ResumeLayout(false);
            this.unitGroup.PerformLayout();
            this.otherSessionSettingsGroup.ResumeLayout(false);
            this.otherSessionSettingsGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.SplitContainer windowSplitter;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.GroupBox otherSessionSettingsGroup;
        private System.Windows.Forms.CheckBox gpsCheckBox;
        private System.Windows.Forms.TextBox uploadPathAndFileTB;
        private System.Windows.Forms.Label toLabel;
        private System.Windows.Forms.DateTimePicker toDate;
        private System.Windows.Forms.DateTimePicker fromDate;
        private System.Windows.Forms.RadioButton dataDateRangeRadio;
        private System.Windows.Forms.RadioButton dataUnreportedRadio;
        private System.Windows.Forms.RadioButton dataAllRadio;
        private System.Windows.Forms.ComboBox testFileComboBox;
        private System.Windows.Forms.GroupBox unitGroup;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.TextBox passwordTB;
        private System.Windows.Forms.Label ctnLabel;
        private System.Windows.Forms.TextBox ctnTB;
        private System.Windows.Forms.ComboBox bitCodingCB;
        private System.Windows.Forms.Label bitCodingLabel;
        private System.Windows.Forms.Label commentLabel;
        private System.Windows.Forms.TextBox commentTB;
        private System.Windows.Forms.Button uploadBrowseButton;
        private System.Windows.Forms.CheckBox downloadUploadParametersCheckbox;
        private System.Windows.Forms.CheckBox testFileCheckbox;
        private System.Windows.Forms.CheckBox blackoutPeriodCheckbox;
        private System.Windows.Forms.CheckBox downloadDataCheckbox;
        private System.Windows.Forms.ComboBox downloadUploadCombobox;
        private System.Windows.Forms.ComboBox frequencySet;
        private System.Windows.Forms.Label frequencySetLabel;
        private System.Windows.Forms.Label vhfLabel;
        private System.Windows.Forms.TextBox vhfTB;
        /// <summary>
        /// Holds one entry per unit in sorted order plus a final "[Add new unit]" entry with a null
        /// Tag.
        /// </summary>
        private System.Windows.Forms.ListBox unitsListBox;
        /// <summary>
        /// Its icons are set and cleared only through SetErrorProvider.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.CheckBox downloadSystemEventLog;
        private System.Windows.Forms.Label sstOnPeriodLabel;
        private System.Windows.Forms.Label vhfOnPeriodLabel;
        private System.Windows.Forms.Label importingLabel;
        /// <summary>
        /// Runs only while an import is pending; CurrentState switches it on and off.
        /// </summary>
        private System.Windows.Forms.Timer importingLabelTimer;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.DateTimePicker blackoutOverrideDate;
        private System.Windows.Forms.ComboBox blackoutTypeComboBox;
        private System.Windows.Forms.Label customerBlackoutDurationLabel;
        private System.Windows.Forms.Label factoryBlackoutDurationLabel;
        private System.Windows.Forms.LinkLabel updateFromTPFLinkLabel;
        private System.Windows.Forms.ToolTip tt;
    }
}
