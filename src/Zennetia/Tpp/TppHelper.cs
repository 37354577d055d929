/*
 * Exposes the stdcall exports of tpp.dll as public static methods that callers drive by a session
 * name. Each wrapper forwards its arguments to a private extern declaration. Along the way it
 * casts enums to the byte or integer the export expects, passes IntPtr.Zero as the progress-state
 * pointer, and marshals strings as COM BSTRs in both directions. The wrappers hand back the
 * export's Int32 status unchanged, apart from GetLastError and GetLastWriteTime, and only
 * ConvertParameterStringToBytes acts on that status itself. The name given to CreateSession or
 * CreateSessionEx is the same key that DestroySession and the other session-taking calls pass back
 * to the DLL.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Zennetia.Tpp {

   /// <summary>
   /// Has no fields apart from a constant, so any state that carries from one call to the next can
   /// only be held inside the DLL under the session name. Callers must check each returned code
   /// themselves; nothing here throws on a nonzero result.
   /// </summary>
   internal class TppHelper {

      // This class imports "stdcall" functions from tpp.dll.

      private const Int32 MAX_SIZE_PARAMETERS = 65536;

      //--------------------------------------------------------------------------------------------
      // System level functions
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_createSession([MarshalAs(UnmanagedType.BStr)] String sessionName);

      /// <summary>
      /// Every string parameter is marked UnmanagedType.BStr. The runtime therefore builds a BSTR
      /// for each input string, and for out, ref and return strings it turns the BSTR that comes
      /// back into a managed String and frees the native copy with SysFreeString.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_createSessionAndExcludeFeatures([MarshalAs(UnmanagedType.BStr)] String sessionName, UInt32 exclude);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_destroySession([MarshalAs(UnmanagedType.BStr)] String sessionName);

      /// <summary>
      /// The error text comes back as the return value rather than as an out argument, so this is
      /// the one export whose result is a string instead of a status code.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      [return: MarshalAs(UnmanagedType.BStr)]
      private static extern String tppdll_getLastSessionErrorEx([MarshalAs(UnmanagedType.BStr)] String sessionName, Byte replaceDoubleQuotesFlag);

      /// <summary>
      /// The decimal id goes in by value and the converted id comes out through the Int32 out
      /// argument; the return value is only the status code.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_convertDecimalArgosIdToHex(Int32 decimalId, out Int32 hexArgosId);

      /// <summary>
      /// fileName is passed as a BSTR path and handed to the DLL as given, without any check by
      /// this class.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_readParameterFile([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String fileName);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getObject([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String objectName, [MarshalAs(UnmanagedType.BStr)] out String objectValue);

      /// <summary>
      /// tppdll_getParameterForModel below takes the same arguments plus a model name placed before
      /// the parameter name.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getParameter([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String parameterName, [MarshalAs(UnmanagedType.BStr)] out String parameterValue);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getParameterForModel([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String modelName, [MarshalAs(UnmanagedType.BStr)] String parameterName, [MarshalAs(UnmanagedType.BStr)] out String parameterValue);

      /// <summary>
      /// Takes no session name, so the value it returns does not depend on any session.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getParameterVersion();

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_setBaudRate([MarshalAs(UnmanagedType.BStr)] String sessionName, Int32 baudRate);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_setObject([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String objectName, [MarshalAs(UnmanagedType.BStr)] String objectValue);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_setParameter([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String parameterName, [MarshalAs(UnmanagedType.BStr)] String parameterValue);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getProductFamily([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] out String family);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getProductType([MarshalAs(UnmanagedType.BStr)] String sessionName, out UInt32 typeCode);

      /// <summary>
      /// The Argos, Globalstar, Iridium and datalog variants all return their result as one BSTR
      /// out string; this class does not parse it.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getArgosResolutionAndRange([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] out String parameterValue);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getGlobalstarResolutionAndRange([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] out String parameterValue);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getIridiumResolutionAndRange([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] out String parameterValue);

      /// <summary>
      /// No out argument: the Int32 return is the only result.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getIridiumPriorityBugType([MarshalAs(UnmanagedType.BStr)] string sessionName, [MarshalAs(UnmanagedType.BStr)] string ctn);

      /// <summary>
      /// UnmanagedType.I1 sends the Boolean as a single byte, 1 for true and 0 for false, rather
      /// than the four-byte Windows BOOL that is the default for P/Invoke.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getDatalogResolutionAndRange([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.I1)] Boolean useManuallyLoadedParameters, [MarshalAs(UnmanagedType.BStr)] String datalogFile, [MarshalAs(UnmanagedType.BStr)] out String parameterValue);

      /// <summary>
      /// records is a ref BSTR. The current string is sent in, and after the call the runtime
      /// copies whatever BSTR sits in that slot back into the caller's variable. The progress
      /// delegate is marshaled as a native function pointer.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_decodePackedMessageRecords([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] ref String records, IntPtr progressState, [MarshalAs(UnmanagedType.FunctionPtr)] TppProgressReporter progressUpdater);

      /// <summary>
      /// geofencesInDatalogFlag comes back as a raw byte rather than a Boolean, and the wrapper
      /// passes it on unchanged.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_decodePackedDatalogFile([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.I1)] Boolean useManuallyLoadedParameters, [MarshalAs(UnmanagedType.BStr)] String datalogFile, [MarshalAs(UnmanagedType.BStr)] String factoryReportFile, out Byte geofencesInDatalogFlag, IntPtr progressState, [MarshalAs(UnmanagedType.FunctionPtr)] TppProgressReporter progressUpdater);

      /// <summary>
      /// Like tppdll_getParameterVersion, this takes no arguments and returns a bare Int32.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getSecoNumber();

      /// <summary>
      /// Parameter and factory parameter bytes cross this boundary as Base64 strings. The Iridium
      /// variant below has the same shape with imei in place of esn.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_loadGlobalstarProgrammingInfo([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String model, [MarshalAs(UnmanagedType.BStr)] String ctn, [MarshalAs(UnmanagedType.BStr)] String esn, [MarshalAs(UnmanagedType.BStr)] String globalstarFirmwareVersion, [MarshalAs(UnmanagedType.BStr)] String gpsFirmwareVersion, [MarshalAs(UnmanagedType.BStr)] String firmwareVersion, UInt16 protocolVersion, [MarshalAs(UnmanagedType.BStr)] String parameterBytesBase64, [MarshalAs(UnmanagedType.BStr)] String factoryParameterBytesBase64);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_loadIridiumProgrammingInfo([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String model, [MarshalAs(UnmanagedType.BStr)] String ctn, [MarshalAs(UnmanagedType.BStr)] String imei, [MarshalAs(UnmanagedType.BStr)] String iridiumFirmwareVersion, [MarshalAs(UnmanagedType.BStr)] String gpsFirmwareVersion, [MarshalAs(UnmanagedType.BStr)] String firmwareVersion, UInt16 protocolVersion, [MarshalAs(UnmanagedType.BStr)] String parameterBytesBase64, [MarshalAs(UnmanagedType.BStr)] String factoryParameterBytesBase64);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_setPort([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String portName);

      //--------------------------------------------------------------------------------------------
      // Unit functions
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_retrieveParametersFromUnitEx([MarshalAs(UnmanagedType.BStr)] String sessionName, IntPtr progressState, [MarshalAs(UnmanagedType.FunctionPtr)] TppProgressReporter progressUpdater);

      /// <summary>
      /// Takes only the session name, with no progress callback, unlike
      /// tppdll_retrieveParametersFromUnitEx just above.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_retrieveFactoryParametersFromUnit([MarshalAs(UnmanagedType.BStr)] String sessionName);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_retrieveCtn([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] out String ctn);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_retrieveProductModel([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] out String modelName);

      /// <summary>
      /// Seven Int32 out values are written by one call. This class does not relate them to each
      /// other or to the start and end addresses used by tppdll_retrieveLogMemoryFromUnit2.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_retrieveLogMemoryInformation([MarshalAs(UnmanagedType.BStr)] String sessionName, out Int32 sizeOfPage, out Int32 startOfData, out Int32 endOfData, out Int32 startOfEventLog, out Int32 endOfEventLog, out Int32 dataPosition, out Int32 eventPosition);

      /// <summary>
      /// Both times come back as UInt32 values, which the wrapper passes through without
      /// converting.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_retrieveTimeFromUnit([MarshalAs(UnmanagedType.BStr)] String sessionName, out UInt32 pcTime, out UInt32 unitTime);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_sendTimeToUnit([MarshalAs(UnmanagedType.BStr)] String sessionName);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_writeParameterFile([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String filename);

      /// <summary>
      /// downloadType is a single byte, taken from DatalogDownloadType by RetrieveDatalog.
      /// completedFlag is a byte out value.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_retrieveLogMemoryFromUnit2([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String fileName, Byte downloadType, Int32 startAddress, Int32 endAddress, out Byte completedFlag, IntPtr progressState, [MarshalAs(UnmanagedType.FunctionPtr)] TppProgressReporter progressUpdater);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_checkConnectionToUnit([MarshalAs(UnmanagedType.BStr)] String sessionName);

      /// <summary>
      /// eraseType uses the same byte encoding as tppdll_eraseLogMemoryOnUnit, so the wrappers of
      /// both take DatalogEraseType.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_checkEraseResult([MarshalAs(UnmanagedType.BStr)] String sessionName, Byte eraseType);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_eraseLogMemoryOnUnit([MarshalAs(UnmanagedType.BStr)] String sessionName, Byte eraseType, IntPtr progressState, [MarshalAs(UnmanagedType.FunctionPtr)] TppProgressReporter progressUpdater);

      //--------------------------------------------------------------------------------------------
      // Job file functions
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_convertParameterBytesToString([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String modelName, [MarshalAs(UnmanagedType.BStr)] String ctn, Byte[] parameterBytes, UInt32 numberOfBytes, [MarshalAs(UnmanagedType.BStr)] out String parameterString);

      /// <summary>
      /// The DLL writes into the caller-supplied parameterBytes array and reports the count used
      /// through numberOfBytes. The signature carries no capacity for that array, which is why the
      /// wrapper allocates MAX_SIZE_PARAMETERS bytes.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_convertParameterStringToBytes([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String parameterString, UInt16 protocolVersion, Byte[] factoryBytes, UInt32 numberOfFactoryBytes, Byte[] parameterBytes, out UInt32 numberOfBytes);

      //--------------------------------------------------------------------------------------------
      // Receiver functions
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_getNextOnTimeForTransmitter([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String scheduleName, UInt32 earliestTime, out UInt32 startTime, out UInt32 endTime);

      /// <summary>
      /// Takes only the session name. The geofence test exports further down take the same session
      /// name.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_initializeGeofenceTester([MarshalAs(UnmanagedType.BStr)] String sessionName);

      //--------------------------------------------------------------------------------------------
      // Port-open functions
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_portOpenStart([MarshalAs(UnmanagedType.BStr)] String sessionName);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_portOpenStop([MarshalAs(UnmanagedType.BStr)] String sessionName);

      /// <summary>
      /// The trailing Byte is forwarded as a raw byte flag, not a Boolean, by
      /// PortOpenGetObjectValue and PortOpenSetObjectValue.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_portOpenGetObject([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String objectName, [MarshalAs(UnmanagedType.BStr)] out String objectValue, Byte leaveSessionOpenFlag);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_portOpenSetObject([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String objectName, [MarshalAs(UnmanagedType.BStr)] String objectValue, Byte leaveSessionOpenFlag);

      //--------------------------------------------------------------------------------------------
      // SST functions
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_sstDump901PacketLog([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String filename);

      /// <summary>
      /// The first argument is a ctn string, not a session name, unlike every other SST export
      /// here.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_sstDump901mPacketLog([MarshalAs(UnmanagedType.BStr)] String sst901mCtn, [MarshalAs(UnmanagedType.BStr)] String filename);

      /// <summary>
      /// responseTimeout is forwarded unchanged as an Int32.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_sstPassthroughForward([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String message, Int32 responseTimeout, [MarshalAs(UnmanagedType.BStr)] out String response);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_sstPassthroughReset([MarshalAs(UnmanagedType.BStr)] String sessionName);

      /// <summary>
      /// Returns two raw ADC readings as Int32 and two voltages as Double through four out
      /// arguments.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_sstPassthroughMeasureVoltage([MarshalAs(UnmanagedType.BStr)] String sessionName, out Int32 mainAdc, out Int32 vhfAdc, out Double mainVoltage, out Double vhfVoltage);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_sstPassthroughSetPowerMode([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String powerMode);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_sstPassthroughStart([MarshalAs(UnmanagedType.BStr)] String sessionName);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_sstPassthroughStop([MarshalAs(UnmanagedType.BStr)] String sessionName);

      /// <summary>
      /// rssi, csThreshold, agc and afc are signed bytes, so they can come back negative. flags,
      /// bitErrorCount and byteCount are unsigned.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_tgsRxTestStats([MarshalAs(UnmanagedType.BStr)] String sessionName, out Byte flags, out SByte rssi, out SByte csThreshold, out SByte agc, out SByte afc, out Byte bitErrorCount, out Byte byteCount, [MarshalAs(UnmanagedType.BStr)] out String rawString);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_tgsStartRxTest([MarshalAs(UnmanagedType.BStr)] String sessionName, Int32 rxFrequency);

      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_tgsStopRxTest([MarshalAs(UnmanagedType.BStr)] String sessionName);

      /// <summary>
      /// numberOfFences and fenceList are separate out values; this class does not check one
      /// against the other.
      /// </summary>
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_testPointInsideGeofence([MarshalAs(UnmanagedType.BStr)] String sessionName, Double latitude, Double longitude, out Int32 numberOfFences, [MarshalAs(UnmanagedType.BStr)] out String fenceList);

      //--------------------------------------------------------------------------------------------
      // Datalog functions
      [DllImport("tpp.dll", CallingConvention = CallingConvention.StdCall)]
      private static extern Int32 tppdll_testDatalogPointsInsideGeofence([MarshalAs(UnmanagedType.BStr)] String sessionName, [MarshalAs(UnmanagedType.BStr)] String tdfPath, Int32 numberOfPoints, UInt32[] offsets, Double[] latitudes, Double[] longitudes, [Out] Int32[] numberOfFences, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.BStr, SizeParamIndex = 2), Out] String[] fenceList);

      //--------------------------------------------------------------------------------------------

      public enum DatalogDownloadType {
         /// <summary>
         /// These values are what reach the DLL: RetrieveDatalog casts the member to Byte, so
         /// AutoDetect sends 0 and EventLogOnly sends 3. A cast from any other integer would pass
         /// through unchecked.
         /// </summary>
         AutoDetect = 0,
         EntireLogMemory = 1,
         ManualAddress = 2,
         EventLogOnly = 3,
      };

      public enum DatalogEraseType {
         /// <summary>
         /// EraseDatalog and CheckEraseResult cast these members to Byte. Numbering starts at 1, so
         /// Both sends 1, EventlogOnly sends 3, and no member maps to 0.
         /// </summary>
         Both = 1,
         DatalogOnly = 2,
         EventlogOnly = 3,
      };

      /// <summary>
      /// Private, so the class cannot be instantiated; every public member is static.
      /// </summary>
      private TppHelper() {
      }

      public static Int32 CreateSession(String sessionName) {
         return tppdll_createSession(sessionName);
      }

      /// <summary>
      /// Marked [Flags] so members can be combined with the | operator. CreateSessionEx casts the
      /// combined value to UInt32, so None sends 0 and Simulator sends 1.
      /// </summary>
      [Flags]
      public enum TppOptionalFeatures {
         None = 0,
         Simulator = 1,
      }

      /// <summary>
      /// The excluded mask reaches the DLL as its numeric value; for example,
      /// TppOptionalFeatures.Simulator becomes 1u.
      /// </summary>
      public static Int32 CreateSessionEx(String sessionName, TppOptionalFeatures excluded) {
         return tppdll_createSessionAndExcludeFeatures(sessionName, (UInt32)excluded);
      }

      public static Int32 DestroySession(String sessionName) {
         return tppdll_destroySession(sessionName);
      }

      /// <summary>
      /// Always passes 0 for the replaceDoubleQuotesFlag byte. The text is looked up by session, so
      /// it should be read under the same name that the failing call used.
      /// </summary>
      public static String GetLastError(String sessionName) {
         return tppdll_getLastSessionErrorEx(sessionName, 0);
      }

      public static Int32 ConvertDecimalArgosIdToHex(Int32 decimalId, out Int32 hexArgosId) {
         // Presets the out value to -1 and then hands that same variable to the export as its out
         // argument.
         hexArgosId = -1;
         return tppdll_convertDecimalArgosIdToHex(decimalId, out hexArgosId);
      }

      public static Int32 ConvertParameterBytesToString(String sessionName, String modelName, String ctn, Byte[] parameterBytes, out String parameterString) {
         // The whole array is converted because parameterBytes.Length is sent as the byte count;
         // for example, a 96-byte array sends 96. A null array throws NullReferenceException on
         // .Length before the DLL is reached.
         parameterString = String.Empty;
         return tppdll_convertParameterBytesToString(sessionName, modelName, ctn, parameterBytes, (UInt32)parameterBytes.Length, out parameterString);
      }

      /// <summary>
      /// The result's size is only known after the call, so the bytes are produced into a scratch
      /// buffer and then trimmed to the count the DLL reports. The returned array is never null,
      /// only empty on failure.
      /// </summary>
      public static Int32 ConvertParameterStringToBytes(String sessionName, String parameterString, UInt16 protocolVersion, Byte[] factoryBytes, out Byte[] parameterBytes) {
         // Fixed scratch buffer of 65536 bytes, allocated afresh on each call.
         Byte[] bytes = new Byte[MAX_SIZE_PARAMETERS];
         UInt32 numberOfBytes;
         // factoryBytes.Length is read before the call, so a null factoryBytes throws
         // NullReferenceException here. An empty array sends a count of 0.
         Int32 retVal = tppdll_convertParameterStringToBytes(sessionName, parameterString, protocolVersion, factoryBytes, (UInt32)factoryBytes.Length, bytes, out numberOfBytes);
         // A nonzero code counts as failure. The count is forced to 0 so that any number the DLL
         // reported is ignored and no buffer contents reach the caller.
         if(retVal != 0) {
            numberOfBytes = 0;
         }

         // Array.Resize allocates a new array of numberOfBytes length and copies that many leading
         // bytes into it. For example, success with a count of 212 yields a 212-byte array, and
         // failure yields a 0-length array.
         Array.Resize(ref bytes, (Int32)numberOfBytes);
         parameterBytes = bytes;
         return retVal;
      }

      /// <summary>
      /// All three time values are UInt32 and pass through unchanged in both directions.
      /// </summary>
      public static Int32 GetNextOnTimeForTransmitter(String sessionName, String scheduleName, UInt32 earliestTime, out UInt32 startTime, out UInt32 endTime) {
         return tppdll_getNextOnTimeForTransmitter(sessionName, scheduleName, earliestTime, out startTime, out endTime);
      }

      /// <summary>
      /// The DLL's Int32 is the only result returned; there is no out value to pair with it.
      /// </summary>
      public static Int32 GetIridiumPriorityBugType(String sessionName, String ctn) {
         return tppdll_getIridiumPriorityBugType(sessionName, ctn);
      }

      public static Int32 SstDump901PacketLog(String sessionName, String filename) {
         return tppdll_sstDump901PacketLog(sessionName, filename);
      }

      /// <summary>
      /// Passes no session name, only a ctn and a file name, so it does not depend on a session
      /// created through this class.
      /// </summary>
      public static Int32 SstDump901mPacketLog(String sst901mCtn, String filename) {
         return tppdll_sstDump901mPacketLog(sst901mCtn, filename);
      }

      public static Int32 SstPassthroughForward(String sessionName, String message, Int32 responseTimeout, out String response) {
         return tppdll_sstPassthroughForward(sessionName, message, responseTimeout, out response);
      }

      /// <summary>
      /// A straight pass-through of four out values; no conversion is applied to the ADC counts or
      /// the voltages.
      /// </summary>
      public static Int32 SstPassthroughMeasureVoltage(String sessionName, out Int32 mainAdc, out Int32 vhfAdc, out Double mainVoltage, out Double vhfVoltage) {
         return tppdll_sstPassthroughMeasureVoltage(sessionName, out mainAdc, out vhfAdc, out mainVoltage, out vhfVoltage);
      }

      public static Int32 SstPassthroughReset(String sessionName) {
         return tppdll_sstPassthroughReset(sessionName);
      }

      public static Int32 SstPassthroughSetPowerMode(String sessionName, String powerMode) {
         return tppdll_sstPassthroughSetPowerMode(sessionName, powerMode);
      }

      /// <summary>
      /// SstPassthroughStart and SstPassthroughStop are separate exports. This class keeps no
      /// record between them, so pairing the two calls is up to the caller.
      /// </summary>
      public static Int32 SstPassthroughStart(String sessionName) {
         return tppdll_sstPassthroughStart(sessionName);
      }

      public static Int32 SstPassthroughStop(String sessionName) {
         return tppdll_sstPassthroughStop(sessionName);
      }

      /// <summary>
      /// Unlike ConvertParameterStringToBytes, the parameter bytes here are already Base64 strings.
      /// protocolVersion goes through as a UInt16.
      /// </summary>
      public static Int32 LoadGlobalstarProgrammingInfo(String sessionName, String model, String ctn, String esn, String globalstarFirmwareVersion, String gpsFirmwareVersion, String firmwareVersion, UInt16 protocolVersion, String parameterBytesBase64, String factoryParameterBytesBase64) {
         return tppdll_loadGlobalstarProgrammingInfo(sessionName, model, ctn, esn, globalstarFirmwareVersion, gpsFirmwareVersion, firmwareVersion, protocolVersion, parameterBytesBase64, factoryParameterBytesBase64);
      }

      /// <summary>
      /// Same shape as LoadGlobalstarProgrammingInfo, with imei and iridiumFirmwareVersion where
      /// that method has esn and globalstarFirmwareVersion.
      /// </summary>
      public static Int32 LoadIridiumProgrammingInfo(String sessionName, String model, String ctn, String imei, String iridiumFirmwareVersion, String gpsFirmwareVersion, String firmwareVersion, UInt16 protocolVersion, String parameterBytesBase64, String factoryParameterBytesBase64) {
         return tppdll_loadIridiumProgrammingInfo(sessionName, model, ctn, imei, iridiumFirmwareVersion, gpsFirmwareVersion, firmwareVersion, protocolVersion, parameterBytesBase64, factoryParameterBytesBase64);
      }

      /// <summary>
      /// All eight outs are written by one export call. The signed fields come back as SByte, so
      /// readings below zero keep their sign.
      /// </summary>
      public static Int32 TgsRxTestStats(String sessionName, out Byte flags, out SByte rssi, out SByte csThreshold, out SByte agc, out SByte afc, out Byte bitErrorCount, out Byte byteCount, out String rawString) {
         return tppdll_tgsRxTestStats(sessionName, out flags, out rssi, out csThreshold, out agc, out afc, out bitErrorCount, out byteCount, out rawString);
      }

      /// <summary>
      /// The wrapper's name puts Start after RxTest, but it calls tppdll_tgsStartRxTest;
      /// TgsRxTestStop below likewise calls tppdll_tgsStopRxTest.
      /// </summary>
      public static Int32 TgsRxTestStart(String sessionName, Int32 rxFrequency) {
         return tppdll_tgsStartRxTest(sessionName, rxFrequency);
      }

      public static Int32 TgsRxTestStop(String sessionName) {
         return tppdll_tgsStopRxTest(sessionName);
      }

      /// <summary>
      /// PortOpenStart and PortOpenStop only forward the session name. The get and set calls in
      /// between each carry their own leaveSessionOpenFlag.
      /// </summary>
      public static Int32 PortOpenStart(String sessionName) {
         return tppdll_portOpenStart(sessionName);
      }

      public static Int32 PortOpenStop(String sessionName) {
         return tppdll_portOpenStop(sessionName);
      }

      /// <summary>
      /// leaveSessionOpenFlag is a raw Byte passed through as given. The out string starts as
      /// String.Empty and is then passed to the export as its out argument.
      /// </summary>
      public static Int32 PortOpenGetObjectValue(String sessionName, String objectName, out String objectValue, Byte leaveSessionOpenFlag) {
         objectValue = String.Empty;
         return tppdll_portOpenGetObject(sessionName, objectName, out objectValue, leaveSessionOpenFlag);
      }

      public static Int32 PortOpenSetObjectValue(String sessionName, String objectName, String objectValue, Byte leaveSessionOpenFlag) {
         return tppdll_portOpenSetObject(sessionName, objectName, objectValue, leaveSessionOpenFlag);
      }

      public static Int32 ReadParameterFile(String sessionName, String fileName) {
         return tppdll_readParameterFile(sessionName, fileName);
      }

      /// <summary>
      /// GetObjectValue and SetObjectValue use the plain object exports, which, unlike the PortOpen
      /// variants, take no leaveSessionOpenFlag.
      /// </summary>
      public static Int32 GetObjectValue(String sessionName, String objectName, out String objectValue) {
         objectValue = String.Empty;
         return tppdll_getObject(sessionName, objectName, out objectValue);
      }

      public static Int32 GetParameter(String sessionName, String parameterName, out String parameterValue) {
         parameterValue = String.Empty;
         return tppdll_getParameter(sessionName, parameterName, out parameterValue);
      }

      /// <summary>
      /// Same as GetParameter, but with a model name passed ahead of the parameter name.
      /// </summary>
      public static Int32 GetParameterForModel(String sessionName, String modelName, String parameterName, out String parameterValue) {
         parameterValue = String.Empty;
         return tppdll_getParameterForModel(sessionName, modelName, parameterName, out parameterValue);
      }

      /// <summary>
      /// Needs no session, so it can be called before CreateSession.
      /// </summary>
      public static Int32 GetParameterVersion() {
         return tppdll_getParameterVersion();
      }

      public static Int32 SetObjectValue(String sessionName, String objectName, String objectValue) {
         return tppdll_setObject(sessionName, objectName, objectValue);
      }

      public static Int32 SetParameter(String sessionName, String parameterName, String parameterValue) {
         return tppdll_setParameter(sessionName, parameterName, parameterValue);
      }

      /// <summary>
      /// The wrapper is named for the family name but calls tppdll_getProductFamily. GetModelType
      /// and RetrieveModelName below likewise call tppdll_getProductType and
      /// tppdll_retrieveProductModel.
      /// </summary>
      public static Int32 GetFamilyName(String sessionName, out String familyName) {
         familyName = String.Empty;
         return tppdll_getProductFamily(sessionName, out familyName);
      }

      public static Int32 GetModelType(String sessionName, out UInt32 typeCode) {
         typeCode = default(UInt32);
         return tppdll_getProductType(sessionName, out typeCode);
      }

      public static Int32 RetrieveCtn(String sessionName, out String ctn) {
         ctn = String.Empty;
         return tppdll_retrieveCtn(sessionName, out ctn);
      }

      public static Int32 RetrieveModelName(String sessionName, out String modelName) {
         modelName = String.Empty;
         return tppdll_retrieveProductModel(sessionName, out modelName);
      }

      /// <summary>
      /// Both outs are zeroed first and then passed to the export as its out arguments; the two
      /// times come back as raw UInt32 values.
      /// </summary>
      public static Int32 RetrieveTime(String sessionName, out UInt32 pcTime, out UInt32 unitTime) {
         pcTime = 0;
         unitTime = 0;
         return tppdll_retrieveTimeFromUnit(sessionName, out pcTime, out unitTime);
      }

      public static Int32 SendTime(String sessionName) {
         return tppdll_sendTimeToUnit(sessionName);
      }

      public static Int32 GetArgosResolutionAndRange(String sessionName, out String parameterValue) {
         parameterValue = String.Empty;
         return tppdll_getArgosResolutionAndRange(sessionName, out parameterValue);
      }

      /// <summary>
      /// useManuallyLoadedParameters goes out as a one-byte Boolean, and datalogFile is forwarded
      /// as the path given.
      /// </summary>
      public static Int32 GetDatalogResolutionAndRange(String sessionName, Boolean useManuallyLoadedParameters, String datalogFile, out String parameterValue) {
         parameterValue = String.Empty;
         return tppdll_getDatalogResolutionAndRange(sessionName, useManuallyLoadedParameters, datalogFile, out parameterValue);
      }

      public static Int32 GetGlobalstarResolutionAndRange(String sessionName, out String parameterValue) {
         parameterValue = String.Empty;
         return tppdll_getGlobalstarResolutionAndRange(sessionName, out parameterValue);
      }

      public static Int32 GetIridiumResolutionAndRange(String sessionName, out String parameterValue) {
         parameterValue = String.Empty;
         return tppdll_getIridiumResolutionAndRange(sessionName, out parameterValue);
      }

      public static Int32 GetSecoNumber() {
         return tppdll_getSecoNumber();
      }

      /// <summary>
      /// Does not call into the DLL. The relative path "tpp.dll" is resolved against the process's
      /// current directory, which may differ from the folder the DLL was loaded from.
      /// File.GetLastWriteTime returns a placeholder time rather than throwing when the file is
      /// absent.
      /// </summary>
      public static DateTime GetLastWriteTime() {
         return System.IO.File.GetLastWriteTime("tpp.dll");
      }

      /// <summary>
      /// The caller's records string is replaced by whatever the export leaves in the ref BSTR. The
      /// delegate is kept alive by the runtime only for the length of this call, and the progress
      /// state is always IntPtr.Zero.
      /// </summary>
      public static Int32 DecodePackedMessageRecords(String sessionName, ref String records, TppProgressReporter progressUpdater) {
         return tppdll_decodePackedMessageRecords(sessionName, ref records, IntPtr.Zero, progressUpdater);
      }

      /// <summary>
      /// The flag starts at 0 and comes back as the byte the export writes. The datalog file and
      /// factory report file paths are forwarded as given.
      /// </summary>
      public static Int32 DecodePackedDatalogFile(String sessionName, Boolean useManuallyLoadedParameters, String datalogFile, String factoryReportFile, out Byte geofencesInDatalogFlag, TppProgressReporter progressUpdater) {
         geofencesInDatalogFlag = 0;
         return tppdll_decodePackedDatalogFile(sessionName, useManuallyLoadedParameters, datalogFile, factoryReportFile, out geofencesInDatalogFlag, IntPtr.Zero, progressUpdater);
      }

      public static Int32 SetBaudRate(String sessionName, Int32 baudRate) {
         return tppdll_setBaudRate(sessionName, baudRate);
      }

      public static Int32 SetPort(String sessionName, String portName) {
         // The status is held in retVal only to be returned; no check is made on it.
         Int32 retVal = tppdll_setPort(sessionName, portName);
         return retVal;
      }

      /// <summary>
      /// Calls the Ex export, which takes a progress callback. Progress state is always
      /// IntPtr.Zero.
      /// </summary>
      public static Int32 RetrieveParameters(String sessionName, TppProgressReporter progressUpdater) {
         return tppdll_retrieveParametersFromUnitEx(sessionName, IntPtr.Zero, progressUpdater);
      }

      public static Int32 RetrieveFactoryParameters(String sessionName) {
         return tppdll_retrieveFactoryParametersFromUnit(sessionName);
      }

      public static Int32 WriteParameterFile(String sessionName, String fileName) {
         return tppdll_writeParameterFile(sessionName, fileName);
      }

      public static Int32 RetrieveDatalog(String sessionName, String fileName, DatalogDownloadType downloadType, Int32 startAddress, Int32 endAddress, out Byte completedFlag, TppProgressReporter progressUpdater) {
         // The enum is cast to Byte, as listed on DatalogDownloadType. startAddress and endAddress
         // are sent for every download type, not only ManualAddress. completedFlag starts at 0.
         completedFlag = 0;
         return tppdll_retrieveLogMemoryFromUnit2(sessionName, fileName, (Byte)downloadType, startAddress, endAddress, out completedFlag, IntPtr.Zero, progressUpdater);
      }

      public static Int32 RetrieveLogMemoryInformation(String sessionName, out Int32 sizeOfPage, out Int32 startOfData, out Int32 endOfData, out Int32 startOfEventLog, out Int32 endOfEventLog, out Int32 dataPosition, out Int32 eventPosition) {
         // Returns the seven log-memory values exactly as the export writes them, with no bounds
         // checks between them.
         return tppdll_retrieveLogMemoryInformation(sessionName, out sizeOfPage, out startOfData, out endOfData, out startOfEventLog, out endOfEventLog, out dataPosition, out eventPosition);
      }

      /// <summary>
      /// This class keeps no record of whether InitializeGeofenceTester has run before
      /// TestGeofencePoint or TestDatalogGeofencePoints are called.
      /// </summary>
      public static Int32 InitializeGeofenceTester(String sessionName) {
         return tppdll_initializeGeofenceTester(sessionName);
      }

      public static Int32 TestGeofencePoint(String sessionName, Double latitude, Double longitude, out Int32 numberOfFences, out String fenceList) {
         numberOfFences = 0;
         fenceList = String.Empty;
         // Both outs are preset to 0 and String.Empty and then given to the export. The fence
         // count and the fence list string come back as separate values.
         return tppdll_testPointInsideGeofence(sessionName, latitude, longitude, out numberOfFences, out fenceList);
      }

      /// <summary>
      /// offsets.Length sets the point count, so latitudes and longitudes must hold at least that
      /// many entries. Both result arrays are allocated here at that length and filled in place
      /// through their [Out] marshaling. For example, three offsets send a count of 3 and produce
      /// an Int32[3] and a String[3]. A null offsets throws before the DLL is reached.
      /// </summary>
      public static Int32 TestDatalogGeofencePoints(String sessionName, String tdfPath, UInt32[] offsets, Double[] latitudes, Double[] longitudes, out Int32[] numberOfFences, out String[] fenceList) {
         numberOfFences = new Int32[offsets.Length];
         fenceList = new String[offsets.Length];
         // The third argument, offsets.Length, is also the argument that SizeParamIndex = 2 on
         // fenceList refers to, so it sets how many BSTRs are marshaled back.
         return tppdll_testDatalogPointsInsideGeofence(sessionName, tdfPath, offsets.Length, offsets, latitudes, longitudes, numberOfFences, fenceList);
      }

      public static Int32 EraseDatalog(String sessionName, DatalogEraseType eraseType, TppProgressReporter progressUpdater) {
         // The enum is cast to Byte, so Both sends 1. The progress delegate is kept alive only for
         // the length of the call.
         return tppdll_eraseLogMemoryOnUnit(sessionName, (Byte)eraseType, IntPtr.Zero, progressUpdater);
      }

      /// <summary>
      /// Only the session name is sent; the Int32 result is returned unexamined.
      /// </summary>
      public static Int32 CheckConnectionToUnit(String sessionName) {
         return tppdll_checkConnectionToUnit(sessionName);
      }

      public static Int32 CheckEraseResult(String sessionName, DatalogEraseType eraseType) {
         // Takes the same DatalogEraseType and byte cast as EraseDatalog, so the value passed to
         // one can be passed to the other.
         return tppdll_checkEraseResult(sessionName, (Byte)eraseType);
      }
   }
}
