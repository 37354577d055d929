/*
 * Tests the settings store and the collections it holds, against a real settings file. The
 * constructor sets the store's write flags, loads it and resets it to defaults before each test.
 * Each test then changes values, reloads with Init or cancels tracked changes, and checks what
 * comes back. The store is static and shared, and the xUnit collection attribute keeps these tests
 * from running in parallel with one another.
 */
using System;
using System.IO;
using System.Linq;
using Zennetia.Tdc.Reports;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// The settings store as the main window starts it: Init reads the file under the program's
    /// application-data folder (a scratch folder in the test run) and every change is written
    /// through.
    /// </summary>
    [Collection("AppSettings")]
    public class AppSettingsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test;
        /// ResetToDefaults clears whatever an earlier test left in the shared static store.
        /// </summary>
        public AppSettingsTests()
        {
            AppSettings.Persistent = true;
            AppSettings.DelayDiskWrites = false;
            AppSettings.Init(false);
            AppSettings.ResetToDefaults();
        }

        [Fact]
        public void Settings_AreWrittenAndReadBackAfterReload()
        {
            AppSettings.ReportDestDir = "/reports";
            AppSettings.ReportFileMode = ReportFileMode.UniqueFileName;
            // 5,000,000,000 is above int's largest value of 2,147,483,647, so this checks that a
            // long survives the round trip.
            AppSettings.GsEmailLastUidDownloaded = 5000000000L;
            AppSettings.MainFormBounds = new System.Drawing.Rectangle(10, 20, 300, 400);
            AppSettings.TransmitterComments["123456"] = "Elk 7";
            AppSettings.AllSpreadSpectrumUnits.Add("654321A").Vhf = "165.20000";
            AppSettings.AllForwardEmailGroups.Add().DestinationAddresses = new[] { "a@example.org" };

            // Init reads the file again, so each value below must have come back from disk rather
            // than from memory.
            Assert.True(AppSettings.Init(false));

            Assert.Equal("/reports", AppSettings.ReportDestDir);
            Assert.Equal(ReportFileMode.UniqueFileName, AppSettings.ReportFileMode);
            Assert.Equal(5000000000L, AppSettings.GsEmailLastUidDownloaded);
            Assert.Equal(new System.Drawing.Rectangle(10, 20, 300, 400), AppSettings.MainFormBounds);
            Assert.Equal("Elk 7", AppSettings.TransmitterComments["123456"]);
            // A transmitter with no stored comment reads as an empty string, not as a missing key.
            Assert.Equal("", AppSettings.TransmitterComments["999999"]);
            Assert.Equal("165.20000", AppSettings.AllSpreadSpectrumUnits["654321A"].Vhf);
            Assert.Equal(new[] { "a@example.org" }, AppSettings.AllForwardEmailGroups[0].DestinationAddresses);
        }

        [Fact]
        public void DelayedWrites_WaitUntilTheDelayEndsUnlessItIsCancelled()
        {
            AppSettings.DelayDiskWrites = true;
            AppSettings.ReportDestDir = "/delayed";
            // A handler that cancels the ending keeps the delay on, so this first attempt to turn
            // delayed writes off must fail.
            System.ComponentModel.CancelEventHandler keepDelaying = (sender, e) => e.Cancel = true;
            AppSettings.DelayDiskWritesEnding += keepDelaying;
            AppSettings.DelayDiskWrites = false;
            // The handler is removed before the second attempt, so that attempt is not cancelled.
            AppSettings.DelayDiskWritesEnding -= keepDelaying;

            Assert.True(AppSettings.DelayDiskWrites);
            // While writes are delayed, the changed value must not reach the file yet.
            Assert.DoesNotContain("/delayed", File.ReadAllText(AppSettings.FileName));

            AppSettings.DelayDiskWrites = false;

            // Ending the delay writes the pending change.
            Assert.Contains("/delayed", File.ReadAllText(AppSettings.FileName));
        }

        [Fact]
        public void Init_ReportsACorruptFileAndRemovesUnknownSettings()
        {
            bool corrupt = false, resolved = false;
            AppSettings.OnFileIsCorrupt = () => corrupt = true;
            AppSettings.OnFileDataResolved = () => resolved = true;
            try
            {
                // A file that is not XML must be reported as corrupt and still load, with the
                // default empty ReportDestDir.
                File.WriteAllText(AppSettings.FileName, "not xml");
                Assert.True(AppSettings.Init(false));
                Assert.True(corrupt);
                Assert.Equal("", AppSettings.ReportDestDir);

                // The file has an unknown setting, an int setting that cannot be parsed ("wide")
                // and one valid value. The resolved callback must fire, the width must fall back
                // to -1, and "/kept" must survive.
                File.WriteAllText(AppSettings.FileName, "<Settings><Values NoSuchSetting=\"1\" MainFormIDColumnWidth=\"wide\" ReportDestDir=\"/kept\" /></Settings>");
                Assert.True(AppSettings.Init(false));
                Assert.True(resolved);
                Assert.Equal(-1, AppSettings.MainFormIDColumnWidth);
                Assert.Equal("/kept", AppSettings.ReportDestDir);
            }
            finally
            {
                // The callbacks are static, so they are cleared even when an assert fails, keeping
                // them out of later tests.
                AppSettings.OnFileIsCorrupt = null;
                AppSettings.OnFileDataResolved = null;
            }
        }

        [Fact]
        public void RetrieveAllActive_ReturnsOnlyActiveTransmittersOfTheType()
        {
            PttParameters active = AppSettings.AllPttParameters.Add(TxParametersType.Argos, "111111", "/tpf/a.tpf");
            // Of the three transmitters added, this one is the wrong state and the next is the
            // wrong type, so only the first should be returned.
            AppSettings.AllPttParameters.Add(TxParametersType.Argos, "222222", "/tpf/b.tpf").DecodingStatus = DecodingState.Inactive;
            AppSettings.AllPttParameters.Add(TxParametersType.Iridium, "333333", "/tpf/c.tpf");

            Assert.Equal(new[] { active }, AppSettings.AllPttParameters.RetrieveAllActive(TxParametersType.Argos));
        }

        [Fact]
        public void GlobalstarAndIridiumParameterFiles_AreAddedWithTheirIdOnTheirNetworkOnly()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // The Iridium file carries an imei and the Globalstar file an esn; both files sit in
            // the one folder each pass searches.
            File.WriteAllText(Path.Combine(folder, "ir.tpf"), "ZTPF 1\nmodel=IR-1\nproductType=2\nctn=800001\nimei=300234010000001\n");
            File.WriteAllText(Path.Combine(folder, "gs.tpf"), "ZTPF 1\nmodel=GS-1\nproductType=64\nctn=700001\nesn=1234567\n");

            // Iridium runs first, so the expected arrays list the Iridium entry before the
            // Globalstar one.
            foreach (TxParametersType type in new[] { TxParametersType.Iridium, TxParametersType.Globalstar })
            {
                using (AddParameters add = new AddParameters(type, null) { DirToSearch = folder, AutoAdd = AutoAddMode.AllFiles })
                {
                    add.ShowDialog();
                }
            }

            PttParameters[] added = AppSettings.AllPttParameters.ToArray();
            // Each pass sees both files, yet only one transmitter is added per network.
            Assert.Equal(new[] { "800001", "700001" }, added.Select(p => p.Ctn));
            // The IMEI is filled only for Iridium and the decimal id only for Globalstar.
            Assert.Equal(new[] { "300234010000001", "" }, added.Select(p => p.Imei));
            Assert.Equal(new[] { "", "1234567" }, added.Select(p => p.DecimalId));
        }

        [Fact]
        public void NewTemporarySstUnitWithoutACtn_GoesIntoASet()
        {
            // Adding a unit to the set hashes it, so this passes only if a unit with no CTN can be
            // hashed.
            Assert.Single(new System.Collections.Generic.HashSet<SpreadSpectrumUnit> { new TemporarySpreadSpectrumUnit() });
        }

        [Fact]
        public void CancelChanges_UndoesAddDeleteAndEditOfSstUnits()
        {
            AppSettings.AllSpreadSpectrumUnits.Add("100001").Comment = "kept";
            AppSettings.AllSpreadSpectrumUnits.Add("100002");
            // TrackNewChanges sets the baseline that CancelChanges returns to.
            AppSettings.AllSpreadSpectrumUnits.TrackNewChanges();

            AppSettings.AllSpreadSpectrumUnits["100001"].Comment = "edited";
            AppSettings.AllSpreadSpectrumUnits["100002"].Delete();
            AppSettings.AllSpreadSpectrumUnits.Add("100003");
            // One edit, one delete and one add count as three changes.
            Assert.Equal(3, AppSettings.AllSpreadSpectrumUnits.NewChangesCount);

            AppSettings.AllSpreadSpectrumUnits.CancelChanges();

            Assert.Equal(new[] { "100001", "100002" }, AppSettings.AllSpreadSpectrumUnits.Ctns);
            Assert.Equal("kept", AppSettings.AllSpreadSpectrumUnits["100001"].Comment);
            Assert.Equal(0, AppSettings.AllSpreadSpectrumUnits.NewChangesCount);
        }

        [Fact]
        public void CancelChanges_UndoesAddDeleteAndEditOfForwardingRules()
        {
            ForwardEmailGroupCollection groups = AppSettings.AllForwardEmailGroups;
            groups.Add().DestinationAddresses = new[] { "kept@example.org" };
            groups.Add().AddTransmitter("200002");
            groups.TrackNewChanges();

            groups[0].DestinationAddresses = new[] { "edited@example.org" };
            groups[1].Delete();
            groups.Add();

            groups.CancelChanges();

            Assert.Equal(2, groups.Count);
            Assert.Equal(new[] { "kept@example.org" }, groups[0].DestinationAddresses);
            // The deleted second group must come back with its transmitter.
            Assert.Equal("200002", groups[1].Transmitters[0].Ctn);
        }

        [Fact]
        public void MadeUpAuthorizationCode_IsRefusedAndTheLevelStaysNone()
        {
            // A made-up code must be refused, leaving no codes, an Unknown level, no factory
            // rights and evaluation mode.
            Assert.False(Authorization.AddCode("TDCTEST-12345-123456789"));

            Assert.Empty(Authorization.Codes);
            Assert.Equal(ProductModelType.Unknown, Authorization.AuthorizationLevel);
            Assert.False(Authorization.IsFactoryUser);
            Assert.True(Authorization.IsEvaluationUser());
        }
    }
}
