using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;

namespace Zennetia.Tdc.Reports
{
	/// <summary>
	/// This class creates reports using a Tph instance that contains packets, ArgosData records, or GpsData
	/// records. The structure accepts records from packet / record set containers with the AddRecordSet()
	/// function, which determines the columns needed for the given report. Records must be added
	/// in order of ascending time. GetFormattedData formats the data into a string which is then formatted into
	/// CSV or XML file format by StringToFile. Combined, GetFormattedData and StringToFile create the file,
	/// but this control is separate so that individual dialogs can e.g. add multiple record sets in a
	/// time sorted order (this function is quite slow).
	/// </summary>
	public partial class Report
	{
		#region Delegates
		//need both an internal delegate and a public event because the public event uses event args,
		//but I want to force users to pass an array up, not copy into an event arg.
        public delegate void AppendError(Report report, string[] filesWithError);
        /// <summary>
        /// These are plain delegate fields rather than events, so any holder can assign or replace
        /// them. Leaving one null suppresses that kind of notification.
        /// </summary>
        public AppendError HandleDifferentDataSource;
        public AppendError HandleIncompleteOrInvalidReport;
        public AppendError HandleReadError;
        #endregion

		#region Member variables

		//unique to all report formats, including Comma and Tab separated
		private List<string> uniqueErrorStrings;
		private List<string> uniqueExtraInfoStrings;
		private string ctn;
		private string vhfFrequency;
		private List<string> decimalIds;
		private List<uint> globalstarEsns;
		private List<string> globalstarEsnPackedStrings;
		private List<string> globalstarEsnFormattedStrings;
		private List<long> iridiumImeis;
		private string unitComment;
		private string dataSourceName;
		private string sourceFile;
		private string tpfPath;
		private DateTime tpfModifiedTime;
		private DateTime tpfProgrammingTime;
		/// <summary>
		/// The constructor never sets this field, so it stays null until the SmartIntegrateApiKey
		/// property is assigned.
		/// </summary>
		private string smartIntegrateApiKey; // used only for SMART servers report generation
		private GpsDirectionFormat gpsFormatChoice;
		private GpsDatumClass.DatumTypes gpsDatumChoice;
		private ReportFormat reportFormat;
		private bool repeatUnitId;
		private bool showSeparateTimeColumns;
		private bool discardCondensedErrors;
		private bool discardSensorData;
		private bool showSystemEvents;
		private bool showArgosDiagInfo;
		private bool geofenceEnabledFlag;
		private int eventNumber;						//incremented for each record; will only be seen if user enables 'Unit ID column' option
		private bool generateGoogleEarth;				//whether to generate google earth .kml files
		private bool showGoogleEarthLocationNames;		//every knot in the track will be number in order, if unchecked

		private List<string> fileNamesForType;			//current file number for each type -- prepended to file name
		private List<GeneratedFile> generatedFiles;		//contains formatted file strings and filenames

		//unique to Excel
		private DataColumn[] iridiumStatsColumnsToShow;
		private List<ReportRow> iridiumStatsPeriodicRows;
		private List<ReportRow> iridiumStatsCumulativeRows;
		/// <summary>
		/// This is the default row cap per page. The constructor lowers it to 65,000 when
		/// limitRows65k is passed, and it is fixed after that.
		/// </summary>
		private readonly int MAX_ROWS_PER_PAGE = 1000000;

		//used for main reports
		private DataColumn[] columnsToShow;									//calculated from datarows
		private List<ReportRow> dataRows;									//rows to output in main report
		private List<ReportRow> condensedRows;								//rows used for "Condensed Errors"
		private List<ReportRow> appendCondensedRows;						//rows optimized for appending: like condensedRows
		private List<ReportRow> appendCompleteRows;							//rows optimized for appending: normal time order
		private List<ReportRow> gpsRows;
		private List<ReportRow> temperatureRows;
		private List<ReportRow> activityRows;
		private List<ReportRow> statUnderwaterRows;
		private List<ReportRow> diveUnderwaterRows;
		private List<ReportRow> remoteAnalogRows;
		private List<ReportRow> proximityRows;
		private List<ReportRow> messageRows;

		//used only for SST/Datalog reports
		private List<ReportRow> gpsDatalogRows;
		private List<ReportRow> diveDatalogRows;
		private List<ReportRow> statUnderwaterDatalogRows;
		private List<ReportRow> activityDatalogRows;
		private List<ReportRow> externalInputDatalogRows;
		private List<ReportRow> temperatureDatalogRows;
		private List<ReportRow> digitalInputDatalogRows;
		private List<ReportRow> actuatorCommandDatalogRows;
		private List<ReportRow> uhfTxDatalogRows;
		private List<ReportRow> waypointEventDatalogRows;
		private List<ReportRow> iridiumCommandDatalogRows;
		private List<ReportRow> iridiumSessionDatalogRows;
		private List<ReportRow> mortalityDatalogRows;
		private List<ReportRow> motionDetectedDatalogRows;
		private List<ReportRow> swsEventDatalogRows;
		private List<ReportRow> trapTriggeredDatalogRows;
		private List<ReportRow> vhfDetectedDatalogRows;
		private List<ReportRow> invalidDatalogRows;
		private List<ReportRow> eventlogRows;

		//it's easier to remove the rows when the list is the same length
		private List<ReportRow>[] contributors;

		//track DataType resolutions and ranges, to determine number of decimal places and numeral width
		private ResolutionAndRange resAndRange;
		private bool modelSupportsQfpLogging;

		//X-Attempt start dates can be printed as regular time, unix time, or separate columns
		//used to determine when, during report generation, they are actually formatted
		private DateType recentDiveStartDateType;
		private DateType compressedDiveStartDateType;

		//for cross-platform csv reports. It would've been nice if .NET implemented an "OnProgress" event,
		//but no background workers here...
		private ISynchronizeInvoke sync;
		/// <summary>
		/// This is read in OnAppendError on whatever thread raises the error. Volatile makes each
		/// read see the latest write instead of a cached value.
		/// </summary>
		private volatile bool aborted;
		private ManualResetEvent safeToAbort;

		//saves garbage collection on generating reports
		//also simplifies calling Begin/EndInvoke to the thread passed in
		private ReportCallback EndAddCallback;
		private AddRecordSetDelegate AddRecordSetDel;
		private AddRecordSetDelegate AddRecordSetFromFileDel;
		private ReportCallback EndWriteCallback;
		private WriteToDiskDelegate WriteToDiskDel;

		#endregion


		#region Static Constructor

		/// <summary>
		/// Creates an Argos Report using the structure's default values
		/// </summary>
		public static Report CreateArgosReport(string ctn, string decimalId, string unitComment, string tpfPath, DateTime tpfModifiedTime,
            DateTime tpfProgrammingTime, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId,
            bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, 
			bool showArgosDiagInfo, ISynchronizeInvoke sync)
		{
            // The "Argos" string becomes dataSourceName. Only this factory forwards
            // showArgosDiagInfo.
            return CreateArgosOrUplinkReport(ctn, decimalId, unitComment, "Argos", tpfPath, tpfModifiedTime, tpfProgrammingTime, gpsFormat, datumType, reportFormat, repeatUnitId,
                showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, showArgosDiagInfo, sync);
		}


        /// <summary>
        /// Uplink reports can be used to create Argos reports.
        /// </summary>
        /// <param name="ctn">ctn of source data.</param>
        /// <param name="decimalId">decimalId of source data.</param>
        /// <param name="unitComment">the unit comment in the TPF used to decode the data, if original TPF was used.</param>
        /// <param name="tpfPath">the TPF used to decode the data, if original TPF was used.</param>
        /// <param name="tpfModifiedTime">the modified time of the TPF file.</param>
        /// <param name="tpfProgrammingTime">the programming end time of the TPF.</param>
        /// <param name="gpsFormat">the gps format for reporting condensed data from ArgosProcessor.</param>
        /// <param name="datumType">the datum type for reporting condensed data from ArgosProcessor.</param>
        /// <param name="reportFormat">the format of the report, like Excel.</param>
        /// <param name="repeatUnitId">true includes unit uplinkId with each record.</param>
        /// <param name="showSeparateTimeColumns">true to show unix time and separate date/time portions in their own columns.</param>
        /// <param name="discardCondensedErrors">pass true when the report will be sent to a third party and you don't want to mislead them.</param>
        /// <param name="generateGoogleEarth">generates goggle earth .kml files.</param>
        /// <param name="showGoogleEarthLocationNames">puts locations number in order of appearance in the kml files, if false, just shows lat/lon of the location.</param>
        /// <param name="sync">pass a form to have this control call your sender's BeginInvoke on long operations like generating the earth files, so the UI can remain responsive.</param>
        public static Report CreateUplinkReport(string ctn, string decimalId, string unitComment, string tpfPath, DateTime tpfModifiedTime,
            DateTime tpfProgrammingTime, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId,
            bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, ISynchronizeInvoke sync)
		{
            // Uplink reports reuse the Argos path under a different source name, with Argos
            // diagnostic info always off.
            return CreateArgosOrUplinkReport(ctn, decimalId, unitComment, "Uplink Receiver", tpfPath, tpfModifiedTime, tpfProgrammingTime, gpsFormat, datumType, reportFormat, 
                repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, false, sync);
		}

        private static Report CreateArgosOrUplinkReport(string ctn, string decimalId, string unitComment, string dataSourceName, string tpfPath, DateTime tpfModifiedTime,
            DateTime tpfProgrammingTime, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId,
            bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames,
			bool showArgosDiagInfo, ISynchronizeInvoke sync)
		{
			bool discardSensorData = false;
            // Argos and Uplink reports carry only a decimal ID. The VHF frequency and source file
            // are empty, the ESN is uint.MaxValue and the IMEI is -1. System events are off and
            // sensor data is never discarded.
            return new Report(ctn, string.Empty, decimalId, uint.MaxValue, -1, unitComment, dataSourceName, tpfPath, tpfModifiedTime, tpfProgrammingTime, 
                string.Empty, gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, discardSensorData, limitRows65k,
                generateGoogleEarth, showGoogleEarthLocationNames, false, showArgosDiagInfo, sync);
			//not passing showSystemEvents
		}

        /// <summary>
        /// Creates a Globalstar Report using the structure's default values.
        /// </summary>
        /// <param name="ctn">ctn of source data.</param>
        /// <param name="vhfFrequency">VHF Frequency of source data.</param>
        /// <param name="globalstarEsn">globalstarEsn of source data.</param>
        /// <param name="unitComment">the unit comment in the TPF used to decode the data, if original TPF was used.</param>
        /// <param name="tpfPath">the TPF used to decode the data, if original TPF was used.</param>
        /// <param name="tpfModifiedTime">the modified time of the TPF file.</param>
        /// <param name="tpfProgrammingTime">the programming end time of the TPF.</param>
        /// <param name="gpsFormat">the gps format for reporting condensed data from ArgosProcessor.</param>
        /// <param name="datumType">the datum type for reporting condensed data from ArgosProcessor.</param>
        /// <param name="reportFormat">the format of the report, like Excel.</param>
        /// <param name="repeatUnitId">true includes unit uplinkId with each record.</param>
        /// <param name="showSeparateTimeColumns">true to show unix time and separate date/time portions in their own columns.</param>
        /// <param name="discardCondensedErrors">pass true when the report will be sent to a third party and you don't want to mislead them.</param>
        /// <param name="generateGoogleEarth">generates goggle earth .kml files.</param>
        /// <param name="showGoogleEarthLocationNames">puts locations number in order of appearance in the kml files, if false, just shows lat/lon of the location.</param>
        /// <param name="sync">pass a form to have this control call your sender's BeginInvoke on long operations like generating the earth files, so the UI can remain responsive.</param>
        public static Report CreateGlobalstarReport(string ctn, string vhfFrequency, uint globalstarEsn, string unitComment, string tpfPath, DateTime tpfModifiedTime,
            DateTime tpfProgrammingTime, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId,
            bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, ISynchronizeInvoke sync)
        {
			bool discardSensorData = false;
            // Globalstar reports pass no decimal ID, the -1 "no IMEI" marker and no source file.
            // Argos diagnostics and system events are forced off.
            return new Report(ctn, vhfFrequency, string.Empty, globalstarEsn, -1, unitComment, "Globalstar", tpfPath, tpfModifiedTime, tpfProgrammingTime, 
                string.Empty, gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, discardSensorData, limitRows65k, 
                generateGoogleEarth, showGoogleEarthLocationNames, false, false, sync);
			//not passing showArgosDiagInfo or showSystemEvents
        }

        /// <summary>
        /// Creates an Iridium Report using the structure's default values
        /// </summary>
        /// <param name="ctn">ctn of source data.</param>
        /// <param name="vhfFrequency">VHF Frequency of source data.</param>
        /// <param name="iridiumImei">iridiumImei of source data.</param>
        /// <param name="unitComment">the unit comment in the TPF used to decode the data, if original TPF was used.</param>
        /// <param name="tpfPath">the TPF used to decode the data, if original TPF was used.</param>
        /// <param name="tpfModifiedTime">the modified time of the TPF file.</param>
        /// <param name="tpfProgrammingTime">the programming end time of the TPF.</param>
        /// <param name="gpsFormat">the gps format for reporting condensed data from ArgosProcessor.</param>
        /// <param name="datumType">the datum type for reporting condensed data from ArgosProcessor.</param>
        /// <param name="reportFormat">the format of the report, like Excel.</param>
        /// <param name="repeatUnitId">true includes unit uplinkId with each record.</param>
        /// <param name="showSeparateTimeColumns">true to show unix time and separate date/time portions in their own columns.</param>
        /// <param name="discardCondensedErrors">pass true when the report will be sent to a third party and you don't want to mislead them.</param>
        /// <param name="generateGoogleEarth">generates goggle earth .kml files.</param>
        /// <param name="showGoogleEarthLocationNames">puts locations number in order of appearance in the kml files, if false, just shows lat/lon of the location.</param>
        /// <param name="sync">pass a form to have this control call your sender's BeginInvoke on long operations like generating the earth files, so the UI can remain responsive.</param>
        public static Report CreateIridiumReport(string ctn, string vhfFrequency, long iridiumImei, string unitComment, string tpfPath, DateTime tpfModifiedTime,
            DateTime tpfProgrammingTime, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId,
            bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, ISynchronizeInvoke sync)
        {
			bool discardSensorData = false;
            // Iridium reports pass uint.MaxValue as the "no ESN" marker and no decimal ID. The
            // IMEI arrives as given, and only a value of 0 or more is recorded.
            return new Report(ctn, vhfFrequency, string.Empty, uint.MaxValue, iridiumImei, unitComment, "Iridium", tpfPath, tpfModifiedTime, tpfProgrammingTime, 
                string.Empty, gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, discardSensorData, limitRows65k, 
                generateGoogleEarth, showGoogleEarthLocationNames, false, false, sync);
			//not passing showArgosDiagInfo or showSystemEvents
        }

		/// <summary>
		/// Unix time parameters are applied only when a report type supporting it is selected.
		/// All time parameters are overridden if the report writes data to a SMART server, which
		/// supports only UTC regardless of the settings. Google Earth hyperlink format for exceeding
		/// 65,000 rows is written regardless of the settings.
		/// </summary>
		public static Report CreateDatalogReport(string ctn, string vhfFrequency, string unitComment, string sourceFile, 
            GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, bool repeatUnitId,
            bool showSeparateTimeColumns, bool discardSensorData, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames,
			bool showSystemEvents, ISynchronizeInvoke sync)
		{
			// Datalog reports keep the caller's VHF frequency, unlike SST.
			return CreateDatalogOrSstReport(ctn, vhfFrequency, unitComment, sourceFile, "Datalog", gpsFormat, datumType, ReportFormat.Datalog, repeatUnitId,
                showSeparateTimeColumns, discardSensorData, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, showSystemEvents, sync);
			//not passing discardCondensedErrors and showArgosDiagInfo
		}

		public static Report CreateSstReport(string ctn, string unitComment, string sourceFile, 
            GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, bool repeatUnitId,
            bool showSeparateTimeColumns, bool discardSensorData, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames,
			bool showSystemEvents, ISynchronizeInvoke sync)
		{
			// SST reports pass an empty VHF frequency. Per the constructor's doc, that frequency
			// is needed only to resolve retransmit events from datalog or SST reads.
			return CreateDatalogOrSstReport(ctn, string.Empty, unitComment, sourceFile, "SST", gpsFormat, datumType, ReportFormat.Sst, repeatUnitId,
                showSeparateTimeColumns, discardSensorData, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, showSystemEvents, sync);
			//not passing discardCondensedErrors and showArgosDiagInfo
		}

		private static Report CreateDatalogOrSstReport(string ctn, string vhfFrequency, string unitComment, string sourceFile, string dataSourceName,
            GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId,
            bool showSeparateTimeColumns, bool discardSensorData, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames,
			bool showSystemEvents, ISynchronizeInvoke sync)
		{
            // Condensed errors and Argos diagnostic info do not apply to logged data, so both are
            // fixed off whatever the caller wants.
            bool discardCondensedErrors = false;
            bool showArgosDiagInfo = false;

			// Datalog and SST reports have no TPF. The path is empty and both TPF times are
			// DateTime.MinValue, while sourceFile names the log instead.
			return new Report(ctn, vhfFrequency, string.Empty, uint.MaxValue, -1, unitComment, dataSourceName, string.Empty, DateTime.MinValue, DateTime.MinValue, 
                sourceFile, gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, discardSensorData, limitRows65k, 
                generateGoogleEarth, showGoogleEarthLocationNames, showSystemEvents, showArgosDiagInfo, sync);
		}

		/// <summary>
		/// This ctor can add multiple record sets for the same CTN.
		/// </summary>
		/// <param name="vhfFrequency">Required only when reading datalog or SST to resolve retransmit events.</param>
		/// <param name="globalstarEsn">Pass 0xffffffff if not reporting from a Globalstar unit.</param>
		private Report(string ctn, string vhfFrequency, string decimalId, uint globalstarEsn, long iridiumImei, string unitComment, string dataSourceName,
            string tpfPath, DateTime tpfModifiedTime, DateTime tpfProgrammingTime, string sourceFile, GpsDirectionFormat gpsFormat,
            GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns,
            bool discardCondensedErrors, bool discardSensorData, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, 
			bool showSystemEvents, bool showArgosDiagInfo, ISynchronizeInvoke sync)
		{
			// for Cross-Platform certification -- provides almost zero-overhead on thread-safe calls, so we can pass null for the UI thread
			this.sync = sync;
			// A new report starts un-aborted, so error notifications are raised until aborted is
			// set.
			aborted = false;
			// The event starts signaled, so a wait on it returns at once while no error
			// notification is in flight.
			safeToAbort = new ManualResetEvent(true);

			this.ctn = ctn;
			this.vhfFrequency = vhfFrequency;
			this.decimalIds = new List<string>();
			// An empty decimalId adds nothing, so DecimalIds stays empty for non-Argos reports.
			// The string must not be null, or Length throws.
			if (decimalId.Length > 0)
				this.decimalIds.Add(decimalId);

			this.globalstarEsns = new List<uint>();
			this.globalstarEsnPackedStrings = new List<string>();
			this.globalstarEsnFormattedStrings = new List<string>();

			// uint.MaxValue is the "no Globalstar ESN" marker that every non-Globalstar factory
			// passes. The three ESN lists gain entries together, so a given index refers to the
			// same unit in all three.
			if (globalstarEsn != uint.MaxValue)
			{
				this.globalstarEsns.Add(globalstarEsn);
				// The packed form uses the invariant culture, so it has no group separators
				// whatever the user's locale. For example, 123 becomes "123".
				this.globalstarEsnPackedStrings.Add(globalstarEsn.ToString(CultureInfo.InvariantCulture));
				// The formatted form always carries one leading space ahead of DataFormat's
				// output.
				this.globalstarEsnFormattedStrings.Add(' ' + DataFormat.FormatGlobalstarEsn(globalstarEsn));
			}

			this.iridiumImeis = new List<long>();
			// Any negative IMEI means "no Iridium unit". The non-Iridium factories pass -1, so the
			// list starts empty.
			if (iridiumImei >= 0)
				this.iridiumImeis.Add(iridiumImei);

			this.unitComment = unitComment;
			this.dataSourceName = dataSourceName;
			this.sourceFile = sourceFile;
			this.tpfPath = tpfPath;
			this.tpfModifiedTime = tpfModifiedTime;
			this.tpfProgrammingTime = tpfProgrammingTime;
			this.fileNamesForType = new List<string>();
			this.reportFormat = reportFormat;
			this.gpsFormatChoice = gpsFormat;
			this.gpsDatumChoice = datumType;
			this.repeatUnitId = repeatUnitId;
			this.showSeparateTimeColumns = showSeparateTimeColumns;
			this.discardCondensedErrors = discardCondensedErrors;
			// A readonly field may still be assigned inside a constructor, so this replaces the
			// 1,000,000 default with 65,000. It is the only place the cap changes, and it cannot
			// change after construction.
			if (limitRows65k)
				this.MAX_ROWS_PER_PAGE = 65000;
			this.discardSensorData = discardSensorData;
			// Event numbering starts at 1, not 0, for the first record.
			this.eventNumber = 1;
			this.showSystemEvents = showSystemEvents;
			this.showArgosDiagInfo = showArgosDiagInfo;
			// The geofence flag always starts false here.
			this.geofenceEnabledFlag = false;
			this.generateGoogleEarth = generateGoogleEarth;
			this.showGoogleEarthLocationNames = showGoogleEarthLocationNames;
			// The initial capacity of 3 only sizes the list; it grows as more files are generated.
			this.generatedFiles = new List<GeneratedFile>(3);

			#region Add columns which are always shown in IridiumStats
			List<DataColumn> list = new List<DataColumn>();

			if (repeatUnitId)
			{
				list.Add(DataColumn.Ctn);
				list.Add(DataColumn.IridiumImei);				// Note: Iridium behaves as the gateway name does for Argos in Argos timing reports - we want the fourth column to always be the same.
			}

			list.Add(DataColumn.IridiumTxSessionsAttempted);
			list.Add(DataColumn.IridiumTxSessionsPercentSuccessful);
			list.Add(DataColumn.IridiumSessionsSuccessful);
			list.Add(DataColumn.IridiumSessionsUnsuccessful);

			list.Add(DataColumn.IridiumBuffersTxSuccessful);
			list.Add(DataColumn.IridiumBuffersTxUnsuccessful);
			list.Add(DataColumn.IridiumRetryFactor);
			list.Add(DataColumn.IridiumRetryAccountBalance);
			list.Add(DataColumn.IridiumBuffersRxSuccessful);
			list.Add(DataColumn.IridiumBuffersRxUnsuccessful);

			list.Add(DataColumn.IridiumSigStrAvg);
			list.Add(DataColumn.IridiumSigStrAvgSuccessful);
			list.Add(DataColumn.IridiumSigStrAvgUnsuccessful);
			list.Add(DataColumn.IridiumSigStrStdev);
			list.Add(DataColumn.IridiumSigStrStdevSuccessful);
			list.Add(DataColumn.IridiumSigStrStdevUnsuccessful);
			list.Add(DataColumn.IridiumSigStrMinimumLevel);
			list.Add(DataColumn.IridiumSigStrTotal);
			list.Add(DataColumn.IridiumSigStrSuccessfulTotal);
			list.Add(DataColumn.IridiumSigStrUnsuccessfulTotal);
			list.Add(DataColumn.IridiumSigStrSuccessfulCounts);
			list.Add(DataColumn.IridiumSigStrUnsuccessfulCounts);

			list.Add(DataColumn.IridiumBytesTxSuccessful);
			list.Add(DataColumn.IridiumBytesTxUnsuccessful);
			list.Add(DataColumn.IridiumBytesRxSuccessful);
			list.Add(DataColumn.IridiumBytesRxUnsuccessful);
			list.Add(DataColumn.IridiumModuleSigStrTime);
			list.Add(DataColumn.IridiumModuleSessionTime);
			list.Add(DataColumn.IridiumModuleOnTime);
			list.Add(DataColumn.IridiumModulePowerCycles);
			list.Add(DataColumn.IridiumModuleAverageSigStrTime);
			list.Add(DataColumn.IridiumModuleAverageSessionTime);
			list.Add(DataColumn.IridiumBytesBufferedForTx);
			list.Add(DataColumn.IridiumBuffersQueued);
			list.Add(DataColumn.IridiumBuffersTxRetried);
			list.Add(DataColumn.IridiumBuffersUndeliverable);
			list.Add(DataColumn.IridiumMinimumVoltageLastSession);
			list.Add(DataColumn.IridiumAverageVoltageLastSession);
			list.Add(DataColumn.IridiumMaximumVoltageLastSession);
			list.Add(DataColumn.ReceiveTime);

			if (showSeparateTimeColumns)		// show after ReceiveTime
			{
				list.Add(DataColumn.StartUnixTime);
				list.Add(DataColumn.StartYear);
				list.Add(DataColumn.StartMonth);
				list.Add(DataColumn.StartDay);
				list.Add(DataColumn.StartHour);
				list.Add(DataColumn.StartMinute);
				list.Add(DataColumn.StartSecond);
				list.Add(DataColumn.StopUnixTime);
				list.Add(DataColumn.StopYear);
				list.Add(DataColumn.StopMonth);
				list.Add(DataColumn.StopDay);
				list.Add(DataColumn.StopHour);
				list.Add(DataColumn.StopMinute);
				list.Add(DataColumn.StopSecond);
			}

			list.Add(DataColumn.Error);		// show last

			// Sorting reorders the list by the numeric value of each DataColumn, not by the order
			// added here. So the "show after ReceiveTime" and "show last" placements hold only
			// while the enum declares those members in that order. Moving an enum member moves its
			// column in the IridiumStats output.
			list.Sort();
			iridiumStatsColumnsToShow = list.ToArray();
			#endregion

			iridiumStatsPeriodicRows = new List<ReportRow>();
			iridiumStatsCumulativeRows = new List<ReportRow>();
			// The array starts empty rather than null, so anything reading it before rows are
			// formatted sees zero columns.
			this.columnsToShow = new DataColumn[0];					// fully initialize columns when rows are formatted for output
			this.dataRows = new List<ReportRow>();
			this.condensedRows = new List<ReportRow>();
			this.appendCondensedRows = new List<ReportRow>();
			this.appendCompleteRows = new List<ReportRow>();
			this.gpsRows = new List<ReportRow>();
			this.temperatureRows = new List<ReportRow>();
			this.activityRows = new List<ReportRow>();
			this.statUnderwaterRows = new List<ReportRow>();
			this.diveUnderwaterRows = new List<ReportRow>();
			this.remoteAnalogRows = new List<ReportRow>();
			this.proximityRows = new List<ReportRow>();
			this.messageRows = new List<ReportRow>();

			this.gpsDatalogRows = new List<ReportRow>();
			this.diveDatalogRows = new List<ReportRow>();
			this.statUnderwaterDatalogRows = new List<ReportRow>();
			this.activityDatalogRows = new List<ReportRow>();
			this.externalInputDatalogRows = new List<ReportRow>();
			this.temperatureDatalogRows = new List<ReportRow>();
			this.digitalInputDatalogRows = new List<ReportRow>();
			this.actuatorCommandDatalogRows = new List<ReportRow>();
			this.uhfTxDatalogRows = new List<ReportRow>();
			this.waypointEventDatalogRows = new List<ReportRow>();
			this.iridiumCommandDatalogRows = new List<ReportRow>();
			this.iridiumSessionDatalogRows = new List<ReportRow>();
			this.mortalityDatalogRows = new List<ReportRow>();
			this.motionDetectedDatalogRows = new List<ReportRow>();
			this.swsEventDatalogRows = new List<ReportRow>();
			this.trapTriggeredDatalogRows = new List<ReportRow>();
			this.vhfDetectedDatalogRows = new List<ReportRow>();
			this.invalidDatalogRows = new List<ReportRow>();
			this.eventlogRows = new List<ReportRow>();

			uniqueErrorStrings = new List<string>();
			// The first slot of this list always holds the empty string, so a row with no error
			// maps to that first entry.
			uniqueErrorStrings.Add(string.Empty);			//row without error
			uniqueExtraInfoStrings = new List<string>();
			// The extra-info list is seeded the same way, with the empty string first for rows
			// without private bytes.
			uniqueExtraInfoStrings.Add(string.Empty);		//row without private bytes

			//for removal
			contributors = new List<ReportRow>[]
			{
				gpsRows, activityRows, statUnderwaterRows, diveUnderwaterRows, temperatureRows, remoteAnalogRows, messageRows,
				gpsDatalogRows, diveDatalogRows, statUnderwaterDatalogRows, activityDatalogRows, externalInputDatalogRows, temperatureDatalogRows, 
				digitalInputDatalogRows, actuatorCommandDatalogRows, uhfTxDatalogRows, waypointEventDatalogRows, iridiumCommandDatalogRows, 
				iridiumSessionDatalogRows, mortalityDatalogRows, swsEventDatalogRows, trapTriggeredDatalogRows, vhfDetectedDatalogRows, 
				motionDetectedDatalogRows, invalidDatalogRows, eventlogRows, appendCompleteRows
			};

			//must set up structures above before initializing these two
			resAndRange = new ResolutionAndRange();
			// Both dive start dates begin as plain date/time. They are decided later, when report
			// generation formats them.
			recentDiveStartDateType = DateType.DateTime;
			compressedDiveStartDateType = DateType.DateTime;

			//also initialize callbacks
			this.AddRecordSetDel = AddRecordSet;
			this.AddRecordSetFromFileDel = AddRecordSetFromFile;
			this.WriteToDiskDel = WriteToDisk;
		}

		/// <summary>Notify user the same data source (TPF, firmware, channel, duty cycle) was not used for each selected file.</summary>
		/// <param name="fileList">Which files have the error.</param>
		void OnDifferentDataSource(List<string> fileList)
		{
			OnAppendError(HandleDifferentDataSource, fileList);
		}

		/// <summary>Notify user he is trying to append to an incomplete or invalid report.</summary>
		/// <param name="fileList">Which files have the error.</param>
		void OnIncompleteOrInvalidReport(List<string> fileList)
		{
			OnAppendError(HandleIncompleteOrInvalidReport, fileList);
		}

		/// <summary>
		/// Notifies Report users when the last selected reading file had a different ctn, unit comment, vhf frequency, or esn from the last that are
		/// containability for the contents of a report, or when file to be appended to for an incomplete or invalid report.
		/// </summary>
		/// <param name="fileList">Which files have the error.</param>
		void OnReadError(List<string> fileList)
		{
			OnAppendError(HandleReadError, fileList);
		}


		/// <summary>
		/// Params fileList isn't copied to a string[]
		/// when this class is asynchronous, because it just happens once.
		/// </summary>
		void OnAppendError(AppendError delegateToCall, List<string> fileList)
		{
			// A null handler means no one listens. Nothing is posted and safeToAbort is left
			// untouched.
			if (delegateToCall != null)
			{
				//see where aborted is set False in AddRecordSetFromFile
				//Only an exception (or nothing) is caused when app is closed
				safeToAbort.Reset();

				try
				{
					// Once aborted is true, no further error notifications are raised, though the
					// event is still reset and set around the check.
					if (! aborted)
					{
						// ToArray copies the list, so the handler receives a snapshot. Later
						// changes to fileList do not reach it, even when the call is posted
						// asynchronously.
						string[] filesWithError = fileList.ToArray();

                        // With a sync object the handler is queued onto that object's thread and
                        // this call returns without waiting for it. With no sync object, the
                        // handler runs inline on the calling thread before returning.
                        if (sync != null)
                            sync.BeginInvoke(delegateToCall, new object[] { this, filesWithError });
						else
							delegateToCall(this, filesWithError);
					}
				}
				catch (InvalidOperationException) { }
				catch (NullReferenceException) { }		//reload when closed

				safeToAbort.Set();
			}
		}

		#endregion


		#region Properties

		/// <summary>Unit ID that reset events, cleared flash memory events, replies from commands, and other errors are parsed from.</summary>
		public string Ctn
		{
			get { return this.ctn; }
		}

		/// <summary>Unit decimal IDs recently decoded from by this report.</summary>
		public string[] DecimalIds
		{
			// A fresh copy is returned on each read, so callers cannot change the report's own
			// list.
			get { return this.decimalIds.ToArray(); }
		}

		/// <summary>Globalstar ESNs recently decoded from by this report.</summary>
		public uint[] GlobalstarEsns
		{
			get { return this.globalstarEsns.ToArray(); }
		}

		/// <summary>Iridium IMEIs recently decoded from by this report.</summary>
		public long[] IridiumImeis
		{
			get { return this.iridiumImeis.ToArray(); }
		}
		
		/// <summary>An optional string that is prepended to the first line of each report.</summary>
		public string UnitComment
		{
			get { return this.unitComment; }
		}

		/// <summary>Used to upload data to a SMART server. Used only for SMART servers reports.</summary>
		public string SmartIntegrateApiKey
		{
			get { return this.smartIntegrateApiKey; }
			set { this.smartIntegrateApiKey = value; }
		}

		public GeneratedFile[] GeneratedFiles
		{
			// Each read returns a new array. Entries added to the report afterwards do not show up
			// in an array already handed out.
			get { return this.generatedFiles.ToArray(); }
		}

		public string[] GenericFileNames
		{
			get
			{
				// The result runs parallel to GeneratedFiles, one DisplayName per generated file
				// at the same index.
				string[] genericFileNames = new string[this.generatedFiles.Count];

				for (int i = 0; i < this.generatedFiles.Count; i++)
					genericFileNames[i] = this.generatedFiles[i].DisplayName;

				return genericFileNames;
			}
		}

		public string CurrentFileName
		{
			get
			{
				// Null, not an empty string, signals that no per-type file name has been recorded
				// yet.
				string fileName = null;

				//the generated files list is incremented only after multiple pages
				if (this.fileNamesForType != null &&
					this.fileNamesForType.Count > 0)
				{
					// Only the most recently added name counts as current.
					fileName = this.fileNamesForType[this.fileNamesForType.Count - 1];
				}

				return fileName;
			}
		}

		/// <summary>
		/// These will only be complete is called AFTER GetFormattedData,
		/// and some files don't use this incremental naming scheme.
		/// </summary>
		public string[] FileNames
		{
			get
			{
				List<string> fileNames = new List<string>();

				// Each generated file can hold several names, for example one per page. They are
				// flattened here in generatedFiles order, so the result can be longer than
				// GeneratedFiles.
				for (int i = 0; i < this.generatedFiles.Count; i++)
					fileNames.AddRange(this.generatedFiles[i].Filenames);

				return fileNames.ToArray();
			}
		}

		#endregion
	}
}
