/*
 * Keeps one XDocument whose root holds a Values element for simple settings and one element per
 * collection. SettingsValues and each collection work on their own element and are given Save as
 * their change callback. Init picks the document to Load and decides whether anything is
 * persistent, reporting what it found through the OnFile hooks. Save either writes at once or,
 * while DelayDiskWrites is on, marks writePending so the write happens when the delay is lifted or
 * in DisposeSingleton. Load swaps the document under the same collection instances, so references
 * to them stay valid across Init and ResetToDefaults.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Zennetia.Tdc.Reports;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Everything the user sets, kept in one XML file under TDC.TDC_APPLICATION_DATA. Each change
    /// is written at once, unless DelayDiskWrites holds it back or the settings are not
    /// Persistent.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Must stay the first static field: static initializers run in text order, and values
        /// reads document.Root while being built. Load later replaces this document.
        /// </summary>
        private static XDocument document = NewDocument();
        /// <summary>
        /// Starts on the first document's Values element; Load re-points it at each new document,
        /// so this one instance serves every later load.
        /// </summary>
        private static readonly SettingsValues values = new SettingsValues(document.Root.Element("Values"), () => Save());
        /// <summary>
        /// Each collection gets Save as its change callback and keeps its identity for the
        /// program's life; Load only refills it from a new element.
        /// </summary>
        private static readonly PttParametersCollection allPttParameters = new PttParametersCollection(Save);
        private static readonly TransmitterCommentCollection transmitterComments = new TransmitterCommentCollection(Save);
        private static readonly SpreadSpectrumUnitCollection allSpreadSpectrumUnits = new SpreadSpectrumUnitCollection(Save);
        private static readonly StoredForwardEmailCollection storedForwardEmailGroups = new StoredForwardEmailCollection(Save);
        /// <summary>
        /// Points at storedForwardEmailGroups unless Init runs with defaults in memory, when a
        /// temporary collection outside the document takes its place.
        /// </summary>
        private static ForwardEmailGroupCollection allForwardEmailGroups = storedForwardEmailGroups;
        /// <summary>
        /// Cleared when Init works in memory, or when the file cannot be created, read or opened
        /// for writing; Save then does nothing.
        /// </summary>
        private static bool persistent = true;
        private static bool delayDiskWrites;
        /// <summary>
        /// Set by Save while writes are delayed and cleared only by a successful Write, so a failed
        /// write stays pending for the end of a delay or for DisposeSingleton.
        /// </summary>
        private static bool writePending;

        /// <summary>
        /// Called inside Init when the file was missing and has been created with defaults.
        /// </summary>
        public static Action OnFileWasMissing;

        /// <summary>
        /// Called inside Init when the file held settings this program does not know or cannot
        /// read; they have been removed.
        /// </summary>
        public static Action OnFileDataResolved;

        /// <summary>
        /// Called inside Init when the file is not a settings file; defaults are used in memory.
        /// </summary>
        public static Action OnFileIsCorrupt;

        /// <summary>
        /// Called inside Init when the file can be read but not written; changes are not saved.
        /// </summary>
        public static Action OnFileReadOnly;

        /// <summary>
        /// Raised when all settings were replaced, as by ResetToDefaults.
        /// </summary>
        public static event EventHandler Reloaded;

        /// <summary>
        /// Raised when DelayDiskWrites is being turned off. Cancel keeps writes delayed.
        /// </summary>
        public static event CancelEventHandler DelayDiskWritesEnding;

        public static string FileName
        {
            // Built on each call, so it follows TDC.TDC_APPLICATION_DATA as it is at the moment of
            // reading.
            get { return Path.Combine(TDC.TDC_APPLICATION_DATA, "Settings.xml"); }
        }

        /// <summary>
        /// False keeps every change in memory only.
        /// </summary>
        public static bool Persistent
        {
            get { return persistent; }
            // Changing this neither writes nor drops a pending write; it only governs later Save
            // and DisposeSingleton calls.
            set { persistent = value; }
        }

        /// <summary>
        /// While set, changes wait in memory and are written when it is cleared.
        /// </summary>
        public static bool DelayDiskWrites
        {
            get { return delayDiskWrites; }
            set
            {
                // Only the change from on to off needs work; setting true, or setting false while
                // already off, falls through to the plain assignment.
                if (!value && delayDiskWrites)
                {
                    CancelEventArgs e = new CancelEventArgs();
                    // The sender is null because the class is static; any handler may set Cancel,
                    // and one Cancel keeps the delay on.
                    DelayDiskWritesEnding?.Invoke(null, e);
                    if (e.Cancel)
                    {
                        return;
                    }
                    // Cleared before Save, which would otherwise see the delay still on and only
                    // mark the write as pending again.
                    delayDiskWrites = false;
                    if (writePending)
                    {
                        Save();
                    }
                }
                delayDiskWrites = value;
            }
        }

        /// <summary>
        /// Reads the settings file, or with useDefaultsInMemory uses defaults that are never
        /// written. Returns false when the file can be neither read nor created; the settings are
        /// then defaults in memory.
        /// </summary>
        public static bool Init(bool useDefaultsInMemory)
        {
            // Nothing is read or written in this mode, and persistent stays false unless set again
            // through Persistent.
            if (useDefaultsInMemory)
            {
                persistent = false;
                allForwardEmailGroups = new TemporaryForwardEmailCollection();
                Load(NewDocument());
                return true;
            }
            // A missing file is replaced by defaults written at once. The hook runs even when that
            // write fails, and the write's result decides whether later changes are saved and what
            // Init returns.
            if (!File.Exists(FileName))
            {
                Load(NewDocument());
                bool created = Write();
                OnFileWasMissing?.Invoke();
                persistent = created;
                return created;
            }
            XDocument read;
            try
            {
                read = XDocument.Load(FileName);
            }
            catch (XmlException)
            {
                // Text that is not XML gets defaults, but persistent stays set, so the next Save
                // overwrites the unreadable file with those defaults.
                Load(NewDocument());
                OnFileIsCorrupt?.Invoke();
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // The file exists but cannot be opened: no hook is called, and the program
                // continues with defaults that are never saved.
                persistent = false;
                Load(NewDocument());
                return false;
            }
            // Well-formed XML of another shape, without a Settings root holding Values, is handled
            // like unreadable text.
            if (read.Root.Name != "Settings" || read.Root.Element("Values") == null)
            {
                Load(NewDocument());
                OnFileIsCorrupt?.Invoke();
                return true;
            }
            // Cleaned before Load, so SettingsValues never sees the removed attributes.
            bool resolved = RemoveUnknownValues(read.Root.Element("Values"));
            Load(read);
            if (resolved)
            {
                OnFileDataResolved?.Invoke();
            }
            try
            {
                // Opens the file for reading and writing and closes it at once, only to learn
                // whether later writes can succeed; the loaded settings stay in use either way.
                using (File.Open(FileName, FileMode.Open, FileAccess.ReadWrite))
                {
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                persistent = false;
                OnFileReadOnly?.Invoke();
            }
            // True also after the corrupt and read-only cases; false is returned only when the
            // file can be neither read nor created.
            return true;
        }

        /// <summary>
        /// Replaces every setting with its default, writes them and raises Reloaded.
        /// </summary>
        public static void ResetToDefaults()
        {
            // Save honours Persistent and DelayDiskWrites, so in memory mode or while delayed the
            // defaults do not reach the disk here; Reloaded still fires, with a null sender.
            Load(NewDocument());
            Save();
            Reloaded?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Writes what is still waiting; called as the program ends.
        /// </summary>
        public static void DisposeSingleton()
        {
            // Uses Write rather than Save, so a pending change is written even while
            // DelayDiskWrites is on; DelayDiskWritesEnding is not raised.
            if (writePending && persistent)
            {
                Write();
            }
            delayDiskWrites = false;
        }

        public static PttParametersCollection AllPttParameters
        {
            get { return allPttParameters; }
        }

        public static TransmitterCommentCollection TransmitterComments
        {
            get { return transmitterComments; }
        }

        public static SpreadSpectrumUnitCollection AllSpreadSpectrumUnits
        {
            get { return allSpreadSpectrumUnits; }
        }

        /// <summary>
        /// The forwarding rules: stored with the settings, or in memory only when the settings
        /// were started with defaults in memory.
        /// </summary>
        public static ForwardEmailGroupCollection AllForwardEmailGroups
        {
            get { return allForwardEmailGroups; }
        }

        /// <summary>
        /// The transmitters of a type whose property of that name equals the value.
        /// </summary>
        public static PttParameters[] SelectPttParameters(TxParametersType type, string property, object value)
        {
            // The property is looked up by name on each call, matching case. Values are compared
            // with object.Equals, so boxed values match by value and type: an int 5 matches a
            // stored int 5 but not a long 5L.
            PropertyInfo info = typeof(PttParameters).GetProperty(property);
            return allPttParameters.Where(p => p.TxType == type && Equals(info.GetValue(p, null), value)).ToArray();
        }

        /// <summary>
        /// The alerts the user asked not to see again.
        /// </summary>
        public static bool CheckAlertToIgnore(int alertNumber)
        {
            // Alert numbers are kept as invariant-culture decimal strings, so 42 is looked up as
            // "42".
            return Array.IndexOf(IgnoredAlerts, alertNumber.ToString(System.Globalization.CultureInfo.InvariantCulture)) >= 0;
        }

        public static void AddAlertToIgnore(int alertNumber)
        {
            if (!CheckAlertToIgnore(alertNumber))
            {
                // Builds a new array and assigns it back through the setter, since the stored list
                // changes only on assignment; a number already present is not added twice.
                IgnoredAlerts = IgnoredAlerts.Concat(new[] { alertNumber.ToString(System.Globalization.CultureInfo.InvariantCulture) }).ToArray();
            }
        }

        private static string[] IgnoredAlerts
        {
            get { return values.GetList(); }
            set { values.SetList(value); }
        }

        /// <summary>
        /// The authorization codes the user entered, kept for Authorization.
        /// </summary>
        internal static string[] AuthorizationCodes
        {
            get { return values.GetList(); }
            set { values.SetList(value); }
        }

        /// <summary>
        /// IMEIs whose mortality messages were already forwarded.
        /// </summary>
        public static string[] IridiumWorkaroundMortalities
        {
            get { return values.GetList(); }
            set { values.SetList(value); }
        }

        /// <summary>
        /// Writes the settings now, or marks them to be written when delays end. Returns false when
        /// they are not persistent or the file could not be written.
        /// </summary>
        internal static bool Save()
        {
            // In memory mode this returns false without writing, so callers see the change as
            // unsaved.
            if (!persistent)
            {
                return false;
            }
            // True here means accepted but not yet written; the file changes only when the delay
            // ends or DisposeSingleton runs.
            if (delayDiskWrites)
            {
                writePending = true;
                return true;
            }
            return Write();
        }

        private static bool Write()
        {
            try
            {
                // The whole document is written each time, not only the part that changed.
                document.Save(FileName);
                writePending = false;
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Only IO and access errors are turned into false; other exceptions reach whoever
                // called Save.
                return false;
            }
        }

        private static XDocument NewDocument()
        {
            // Holds Values and the four collection elements; Load finds each by name, not by
            // position.
            return new XDocument(new XElement("Settings", new XElement("Values"), new XElement("PttParameters"), new XElement("TransmitterComments"),
                new XElement("SpreadSpectrumUnits"), new XElement("ForwardEmailGroups")));
        }

        private static void Load(XDocument newDocument)
        {
            // Any of the five sections missing from the new document is copied from a fresh one,
            // so every collection below gets an element, even from a partial file.
            foreach (XElement part in NewDocument().Root.Elements().Where(e => newDocument.Root.Element(e.Name) == null))
            {
                newDocument.Root.Add(part);
            }
            document = newDocument;
            values.Element = document.Root.Element("Values");
            // The collections are refilled, not replaced, so callers holding AllPttParameters or
            // the others keep valid references.
            allPttParameters.Load(document.Root.Element("PttParameters"));
            transmitterComments.Load(document.Root.Element("TransmitterComments"));
            allSpreadSpectrumUnits.Load(document.Root.Element("SpreadSpectrumUnits"));
            storedForwardEmailGroups.Load(document.Root.Element("ForwardEmailGroups"));
        }

        /// <summary>
        /// Removes stored values that no setting has or that its type cannot read. Returns whether
        /// any was removed.
        /// </summary>
        private static bool RemoveUnknownValues(XElement stored)
        {
            bool removed = false;
            // ToList copies the attributes so they can be removed while looping.
            foreach (XAttribute attribute in stored.Attributes().ToList())
            {
                // Only public static properties of this class count. The attribute name must match
                // one exactly, and its text must parse as that property's type; for example,
                // GsEmailPort="abc" is removed because it is not an int.
                PropertyInfo property = typeof(AppSettings).GetProperty(attribute.Name.LocalName, BindingFlags.Public | BindingFlags.Static);
                object value;
                if (property == null || !SettingsValues.TryParse(attribute.Value, property.PropertyType, out value))
                {
                    attribute.Remove();
                    removed = true;
                }
            }
            return removed;
        }

        /// <summary>
        /// RemoveUnknownValues keeps a stored attribute only if a public static property below has
        /// its exact name and a type it parses as. Renaming a property or changing its type
        /// therefore makes Init remove the values stored for the old one.
        /// </summary>
        public static string ArgosFolderSourceDir
        {
            // The argument to Get is the value returned when none is stored; for this folder it is
            // an empty string.
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string ArgosFilesSourceDir
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string UplinkFilesSourceDir
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string GlobalstarFolderSourceDir
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string GlobalstarFilesSourceDir
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string IridiumFolderSourceDir
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string IridiumFilesSourceDir
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string DatalogSourceDir
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// AddParameters searches this folder by default and stores here the folder chosen there
        /// with Browse.
        /// </summary>
        public static string TpfSourceDir
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string SstDownloadFolder
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The folder reports are written to; empty until the user picks one.
        /// </summary>
        public static string ReportDestDir
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// Whether converted source files are moved to MoveSourceFilesDest.
        /// </summary>
        public static bool MoveSourceFiles
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static string MoveSourceFilesDest
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static SourceDataType LastDataSource
        {
            // ArgosFromFolder applies until a source has been stored.
            get { return values.Get(SourceDataType.ArgosFromFolder); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The source the program starts with; LastSelectedType starts with LastDataSource.
        /// </summary>
        public static SourceDataType StartupDataSource
        {
            get { return values.Get(SourceDataType.LastSelectedType); }
            set { values.Set(value); }
        }

        public static ReportFormat ReportFormat
        {
            get { return values.Get(ReportFormat.Both); }
            set { values.Set(value); }
        }

        public static GpsDirectionFormat GpsDirectionFormat
        {
            get { return values.Get(GpsDirectionFormat.Signed); }
            set { values.Set(value); }
        }

        public static GpsDatumClass.DatumTypes GpsUTMDatumType
        {
            get { return values.Get(GpsDatumClass.DatumTypes.WGS84); }
            set { values.Set(value); }
        }

        public static ReportFileMode ReportFileMode
        {
            get { return values.Get(ReportFileMode.Overwrite); }
            set { values.Set(value); }
        }

        public static bool RepeatUnitId
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool ShowSeparateTimeColumns
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool DiscardCondensedErrors
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool DiscardSensorData
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool LimitRows65K
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool ShowGoogleEarthLocationNames
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool ShowArgosDiagColumns
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool ShowEventColumns
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        /// <summary>
        /// True reads Argos message files in A1 mode.
        /// </summary>
        public static bool DecimalA1Mode
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static string SmartIntegrateApiKey
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// Where report locations are uploaded for SMART.
        /// </summary>
        public static string SmartIntegrateApiUrl
        {
            // A stored value replaces this default only while it parses as a string, which any
            // attribute text does.
            get { return values.Get("https://sensors.api.gundiservice.org/v2/observations/"); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The address of the Argos web service (DixService) that Argos data is downloaded from.
        /// </summary>
        public static string ArgosWebServiceUrl
        {
            get { return values.Get("https://ws-argos.cls.fr/argosDws/services/DixService"); }
            set { values.Set(value); }
        }

        public static string ArgosWebServiceUsername
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string ArgosWebServicePassword
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The folder the data downloaded from the Argos web service is saved in.
        /// </summary>
        public static string ArgosWebServiceDownloadFolder
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The end (UTC ticks) of the period of the last complete download from the Argos web
        /// service, where "new data only" starts; 0 before the first.
        /// </summary>
        public static long ArgosWebServiceLastDownloadTime
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        /// <summary>
        /// Where the update list (TdcUpdates.txt: "version,link") is read from.
        /// </summary>
        public static string UpdateFileUrl
        {
            get { return values.Get("https://updates.example/software/TdcUpdates.txt"); }
            set { values.Set(value); }
        }

        /// <summary>
        /// Gmail's IMAP and SMTP servers for e-mail download and forwarding, each "host" or
        /// "host:port" (993 and 587 when no port is given).
        /// </summary>
        public static string GmailImapServer
        {
            get { return values.Get("imap.gmail.com"); }
            set { values.Set(value); }
        }

        public static string GmailSmtpServer
        {
            get { return values.Get("smtp.gmail.com"); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The ZennetiaWeb sync service the Globalstar and Iridium data managers post their
        /// requests to.
        /// </summary>
        public static string ZennetiaWebSyncUrl
        {
            get { return values.Get("https://sync.tracking-service.example/get.php"); }
            set { values.Set(value); }
        }

        /// <summary>
        /// Where the alerts list (TdcAlerts.txt, XML) is read from, in the same web folder as the
        /// update list.
        /// </summary>
        public static string AlertsFileUrl
        {
            get { return values.Get("https://updates.example/software/TdcAlerts.txt"); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The web services Iridium and Globalstar data are downloaded from (see EmailDownloader).
        /// </summary>
        public static string LiNCServiceUrl
        {
            get { return values.Get("https://linc.joubeh.com/"); }
            set { values.Set(value); }
        }

        public static string ZennetiaWebDownloadUrl
        {
            get { return values.Get("https://sync.tracking-service.example/emaildownload.php"); }
            set { values.Set(value); }
        }

        public static Rectangle MainFormBounds
        {
            // Rectangle.Empty until bounds are stored, and a stored value that
            // SettingsValues.TryParse cannot read as a Rectangle is removed at Init.
            get { return values.Get(Rectangle.Empty); }
            set { values.Set(value); }
        }

        public static Rectangle CheckMagnetOnUnitFormBounds
        {
            get { return values.Get(Rectangle.Empty); }
            set { values.Set(value); }
        }

        public static Rectangle DataSourceFormBounds
        {
            get { return values.Get(Rectangle.Empty); }
            set { values.Set(value); }
        }

        public static Rectangle DownloadFormBounds
        {
            get { return values.Get(Rectangle.Empty); }
            set { values.Set(value); }
        }

        public static Rectangle EmailConfigureFormBounds
        {
            get { return values.Get(Rectangle.Empty); }
            set { values.Set(value); }
        }

        public static Rectangle EmailConfigureForwardingFormBounds
        {
            get { return values.Get(Rectangle.Empty); }
            set { values.Set(value); }
        }

        public static Rectangle EmailDownloadFormBounds
        {
            get { return values.Get(Rectangle.Empty); }
            set { values.Set(value); }
        }

        public static Rectangle EraseDatalogFormBounds
        {
            get { return values.Get(Rectangle.Empty); }
            set { values.Set(value); }
        }

        public static Rectangle LogGlobalstarFormBounds
        {
            get { return values.Get(Rectangle.Empty); }
            set { values.Set(value); }
        }

        public static Rectangle MySstUnitsFormBounds
        {
            get { return values.Get(Rectangle.Empty); }
            set { values.Set(value); }
        }

        public static int MainFormIDColumnWidth
        {
            // -1 when nothing is stored, a value no real width has.
            get { return values.Get(-1); }
            set { values.Set(value); }
        }

        public static int MainFormGsIDColumnWidth
        {
            get { return values.Get(-1); }
            set { values.Set(value); }
        }

        public static int MainFormIridiumIDColumnWidth
        {
            get { return values.Get(-1); }
            set { values.Set(value); }
        }

        public static string UplinkPort
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string UnitPort
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static bool UplinkUsePcTime
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static int TdcSecoRunOnce
        {
            get { return values.Get(0); }
            set { values.Set(value); }
        }

        public static string DeclinedUpdateVersionString
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// When the user declined DeclinedUpdateVersionString, in ticks.
        /// </summary>
        public static long DeclinedUpdateTime
        {
            // 0 ticks when nothing has been declined.
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public static EmailType GsEmailAccountType
        {
            get { return values.Get(EmailType.GmailImap); }
            set { values.Set(value); }
        }

        public static string GsEmailAddress
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string GsEmailPassword
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string GsEmailServer
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string GsEmailCustomUsername
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string GsEmailCustomImapFolder
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static bool GsEmailUseAddressAsUsername
        {
            get { return values.Get(true); }
            set { values.Set(value); }
        }

        public static bool GsEmailUseDefaultPort
        {
            get { return values.Get(true); }
            set { values.Set(value); }
        }

        public static bool GsEmailUseImapInbox
        {
            get { return values.Get(true); }
            set { values.Set(value); }
        }

        public static bool GsEmailDownloadNewDataOnly
        {
            get { return values.Get(true); }
            set { values.Set(value); }
        }

        public static bool GsEmailShowPasswordFlag
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool GsEmailDownloadContinuouslyFlag
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static int GsEmailPort
        {
            // -1 when no port is stored; GsEmailUseDefaultPort starts true beside it.
            get { return values.Get(-1); }
            set { values.Set(value); }
        }

        /// <summary>
        /// Seconds between continuous downloads.
        /// </summary>
        public static int GsEmailDownloadContinuouslyInterval
        {
            // 600 seconds, ten minutes, when nothing is stored.
            get { return values.Get(600); }
            set { values.Set(value); }
        }

        public static int GsEmailLastInboxMessageCount
        {
            get { return values.Get(0); }
            set { values.Set(value); }
        }

        public static long GsEmailLastDownloadTime
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public static long GsEmailLastMessageTime
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        /// <summary>
        /// 0 when nothing is stored, like the other download markers above.
        /// </summary>
        public static long GsEmailLastUidDownloaded
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public static EmailType IridiumEmailAccountType
        {
            get { return values.Get(EmailType.GmailImap); }
            set { values.Set(value); }
        }

        public static string IridiumEmailAddress
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string IridiumEmailPassword
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string IridiumEmailServer
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string IridiumEmailCustomUsername
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string IridiumEmailCustomImapFolder
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static bool IridiumEmailUseAddressAsUsername
        {
            get { return values.Get(true); }
            set { values.Set(value); }
        }

        public static bool IridiumEmailUseDefaultPort
        {
            get { return values.Get(true); }
            set { values.Set(value); }
        }

        public static bool IridiumEmailUseImapInbox
        {
            get { return values.Get(true); }
            set { values.Set(value); }
        }

        public static bool IridiumEmailDownloadNewDataOnly
        {
            get { return values.Get(true); }
            set { values.Set(value); }
        }

        public static bool IridiumEmailShowPasswordFlag
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool IridiumEmailDownloadContinuouslyFlag
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static int IridiumEmailPort
        {
            // -1 when no port is stored, as for Globalstar; IridiumEmailUseDefaultPort starts
            // true.
            get { return values.Get(-1); }
            set { values.Set(value); }
        }

        /// <summary>
        /// Seconds between continuous downloads.
        /// </summary>
        public static int IridiumEmailDownloadContinuouslyInterval
        {
            // 600 seconds, ten minutes, as for Globalstar.
            get { return values.Get(600); }
            set { values.Set(value); }
        }

        public static int IridiumEmailLastInboxMessageCount
        {
            get { return values.Get(0); }
            set { values.Set(value); }
        }

        public static long IridiumEmailLastDownloadTime
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public static long IridiumEmailLastMessageTime
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public static long IridiumEmailLastUidDownloaded
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public static long IridiumLincStartDate
        {
            // 0 when nothing is stored, as for the end date below.
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public static long IridiumLincEndDate
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public static string IridiumLiNCLastImeiList
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static EmailSenderType IridiumSendEmailAccountType
        {
            // None when no sending account has been stored.
            get { return values.Get(EmailSenderType.None); }
            set { values.Set(value); }
        }

        public static string IridiumSendEmailAddress
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string IridiumSendEmailPassword
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string IridiumSendEmailServer
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static string IridiumSendEmailCustomUsername
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public static int IridiumSendEmailPort
        {
            // -1 when no port is stored, with IridiumSendEmailUseDefaultPort starting true.
            get { return values.Get(-1); }
            set { values.Set(value); }
        }

        public static bool IridiumSendEmailUseDefaultPort
        {
            get { return values.Get(true); }
            set { values.Set(value); }
        }

        public static bool IridiumSendEmailUseAddressAsUsername
        {
            get { return values.Get(true); }
            set { values.Set(value); }
        }

        public static bool IridiumSendEmailSslFlag
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool IridiumSendEmailShowPasswordFlag
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public static bool IridiumSendEmailUseDefaultCredentials
        {
            // False by default, unlike the two default-port and user-name flags above, which start
            // true.
            get { return values.Get(false); }
            set { values.Set(value); }
        }
    }
}
