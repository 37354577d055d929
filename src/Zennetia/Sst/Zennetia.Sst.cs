using System;

namespace Zennetia.Sst
{
    /// <summary>
    /// A PacketType specifies the endpoints of an SST communication, as well as what type of communication is to take place. All packets start with a 1-byte type.
    /// </summary>
    public enum PacketType : byte
    {
        /// <summary>
        /// This byte is sent as the first byte of every packet, so each value is fixed by the
        /// protocol and must not be renumbered. Requests from the host use 0x20 to 0x2F with no
        /// gaps. Status and reply types use 0x50 to 0x5F, so the high nibble (2 or 5) shows which
        /// group a received type byte belongs to.
        /// </summary>
        Connect = 0x20,
        Disconnect = 0x21,
        WriteFile = 0x22,
        WriteFileData = 0x23,
        ReadFile = 0x24,
        ReadFileData = 0x25,
        ReadLocalStatistics = 0x26,
        ReadRemoteStatistics = 0x27,
        ClientRequest = 0x28,
        ReadRuntimeMeters = 0x29,
        ResetRuntimeMeters = 0x2A,
        EnableLevel2Status = 0x2B,
        DisableLevel2Status = 0x2C,
        Ping = 0x2D,
        ReadSystemInfo = 0x2E,
        MonitorCommand = 0x2F,
        /// <summary>
        /// The reply group starts here. The names suggest which request each reply answers, but no
        /// fixed offset links the two. For example, ReadSystemInfo is 0x2E and SystemInfoAvailable
        /// is 0x5D, while MonitorCommand is 0x2F and MonitorResponse is 0x5F. Request and reply
        /// must therefore be matched by an explicit table, not by arithmetic.
        /// </summary>
        LinkLevel1Status = 0x50,
        LinkLevel2Status = 0x51,
        WriteBufferReady = 0x52,
        FileSizeAvailable = 0x53,
        FileDataAvailable = 0x54,
        LocalStatsAvailable = 0x55,
        RemoteStatsAvailable = 0x56,
        FileTransferComplete = 0x57,
        CommandRejected = 0x58,
        ParameterError = 0x59,
        CommandAcknowledged = 0x5A,
        RuntimeMetersAvailable = 0x5B,
        CommandUnsupported = 0x5C,
        SystemInfoAvailable = 0x5D,
        ServerResponse = 0x5E,
        MonitorResponse = 0x5F
    }
    /// <summary>
    /// These type identify the local or remote transceiver.
    /// </summary>
    public enum SstModemType : byte
    {
        /// <summary>
        /// Local modem, attached to this computer.
        /// </summary>
        Local = 0,
        /// <summary>
        /// Remote modem, attached to a tracking device.
        /// </summary>
        Remote = 1
    }
    /// <summary>
    /// Enum used internally to specify whether an SST session is using its current connection parameters or is trying to use the previous session's connection parameters (for sixth-generation collars only).
    /// </summary>
    public enum SessionType : byte
    {
        /// <summary>
        /// Zero is the current session, so default(SessionType) uses the current connection
        /// parameters. PreviousSession applies only to sixth-generation collars.
        /// </summary>
        CurrentSession = 0,
        PreviousSession = 1
    }
    /// <summary>
    /// uGPSI20MessageType is the type of message being sent via SST from a u-GPS I-20.
    /// </summary>
    [Flags]
    public enum uGPSI20MessageType : byte
    {
        /// <summary>
        /// Instructs the u-GPS I-20 to immediately acquire a new GPS position, regardless of any blackout settings.
        /// </summary>
        AcquireNewGps = 0x01,
        /// <summary>
        /// Sets or cancels blackout periods for the u-GPS I-20. The master of the link specifies the start date, end date, and current date.
        /// </summary>
        SetBlackoutPeriod = 0x02,
        /// <summary>
        /// A poll acknowledgement.
        /// </summary>
        CommandAccepted = 0x80,
        /// <summary>
        /// A poll rejection.
        /// </summary>
        CommandRejected = 0x81,
        /// <summary>
        /// The u-GPS device is returning setblackout results after an attempt to set a blackout.
        /// </summary>
        BlackoutSetResults = 0x82,
        /// <summary>
        /// A command was received that the u-GPS-I20 does not support.
        /// </summary>
        CommandUnsupported = 0x83
    }
    /// <summary>
    /// Defines the result of a communication with the remote device.  Returned from the many communication methods.
    /// </summary>
    public enum SstCommResult
    {
        /// <summary>
        /// Only Success (0) means the operation succeeded, and an unassigned result also reads as
        /// Success. Values 1 to 3 describe why a connect attempt failed. The later values can come
        /// from any operation.
        /// </summary>
        Success = 0,
        ConnectFailedUnitNotFound = 1,
        ConnectFailedParameterError = 2,
        ConnectFailedInvalidPassword = 3,
        NoResponse = 4,
        InvalidResponse = 5,
        NotConnected = 6,
        /// <summary>
        /// FileIOInProgress means another file transfer is still active. It is a different
        /// condition from FileIOError, which reports that a transfer failed.
        /// </summary>
        FileIOInProgress = 7,
        FileIOError = 8,
    }
    /// <summary>
    /// Defines one of the many phases that the SST object may be executing.
    /// </summary>
    [Flags]
    public enum SstPhaseType
    {
        /// <summary>
        /// Each phase is a single bit so phases can be combined. The allPhases argument of
        /// ProgressHandler carries the union of active phases, while currentPhase names one of
        /// them. For example, DownloadData | AcquireGPSFix is 16 | 512 = 528. Because None is 0,
        /// HasFlag(SstPhaseType.None) is always true, so test for no phases with == None.
        /// </summary>
        None = 0,
        ConnectingToUnit = 1,
        SystemStatus = 2,
        TestFile = 4,
        TestFileWrite = 8,
        DownloadData = 16,
        DownloadConversionParameters = 32,
        DownloadSystemEvents = 64,
        DownloadCurrentParameters = 128,
        UploadParameters = 256,
        /// <summary>
        /// These bit values are shifts of 1 (here 1 &lt;&lt; 9). A value that is not a power of two
        /// would overlap existing phases whenever flags are combined.
        /// </summary>
        AcquireGPSFix = 512,
        ClosingConnection = 1024,
        /// <summary>
        /// SessionCleanup is the highest bit in use (1 &lt;&lt; 11). A new phase would take 4096.
        /// The int underlying type leaves room up to 1 &lt;&lt; 30.
        /// </summary>
        SessionCleanup = 2048,
    }
    /// <summary>
    /// Indicates the whether the bytesTransfered is less than, equal to, or greater than the totalBytes parameter.
    /// </summary>
    public enum SstTimeRemainingType
    {
        /// <summary>
        /// These members have no explicit values, so they are numbered 0, 1 and 2 in declaration
        /// order, and default(SstTimeRemainingType) is LessThan. Inserting a member before
        /// GreaterThan would shift the numbers of the members after it. The value is meant to be
        /// read together with the timeRemaining argument of ProgressHandler.
        /// </summary>
        LessThan,
        EqualTo,
        GreaterThan
    }
    /// <summary>
    /// A delegate handler for reporting communication results that do not affect the return value of ConnectToUnit, StartFileTestPhase, DownloadOrAcquireData, etc.  For example, you may receive a CommunicationError event under one of the following circumstances (these are just examples, and not meant to be comprehensive).
    /// 1) You previously called SstCommunicator.ConnectToUnit() and it succeeded.  A few seconds later you are just calling SstCommunicator.GetSystemStatus() when the unit is turned off.  OR
    /// 2) You were using RF hopping and the device that you were communicating with simply did not respond.  In this case you should recycle your SstCommunicator and start looking for the collar from scratch using SstCommunicator.ConnectToUnit.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    /// <param name="communicationResult">the reason for the communication error.</param>
    /// <param name="errorMessage">an error message from the communicator.</param>
    public delegate void CommunicationErrorHandler(SstCommunicator communicator, SstCommResult communicationResult, string errorMessage);
    /// <summary>
    /// SstCommunicator reports progress to the application using this delegate handler.  
    /// </summary>
    /// <param name="communicator">the object reporting progress.</param>
    /// <param name="currentPhase">the communication phase in which this progress report was made.</param>
    /// <param name="allPhases">a set of flags specifying all active phases in the communication session.</param>
    /// <param name="bytesTransfered">an indicator of the total bytes transferred between the computer and the unit -- can be used to compute the percentage of completion of one phase.  This may differ from progressValue.</param>
    /// <param name="totalBytes">an indicator of the total bytes to transfer in the communication phase -- can be used to compute the percentage of completion of one phase.</param>
    /// <param name="transferRate">the current transfer rate in kbps (1000 bits, not 1024 bits, per second.).  This is not a rolling average.</param>
    /// <param name="progressValue">the percentage complete of the current phase.</param>
    /// <param name="timeRemaining">the estimated time remaining for the current phase.</param>
    /// <param name="timeRemainingType">an indicator specifying how to use timeRemaining.  LessThan, EqualTo, or GreaterThan.</param>
    public delegate void ProgressHandler(SstCommunicator communicator, SstPhaseType currentPhase, SstPhaseType allPhases, int bytesTransfered, int totalBytes, double transferRate, int progressValue, int timeRemaining, SstTimeRemainingType timeRemainingType);
    /// <summary>
    /// A delegate handler for FileIOError.  You can call SstCommunicator.StopFileTestPhase() and then SstCommunicator.StartFileTestPhase() to reset communication state.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    /// <param name="filename">the file in error.</param>
    public delegate void FileIOErrorHandler(SstCommunicator communicator, string filename);
    /// <summary>
    /// A delegate handler for SurpriseDisconnect.  You can call SstCommunciator.RenewConnectionToUnit() and SstCommunciator.RestartComunications() restart communications, which may or may not succeed.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    public delegate void SurpriseDisconnectHandler(SstCommunicator communicator);
    /// <summary>
    /// A delegate handler for when the modem needs to be reset to its factory defaults, usually because the channels bits changed in the version 2 unit.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    public delegate void ModemErrorHandler(SstCommunicator communicator);
    /// <summary>
    /// A delegate handler for when the remote data communication protocol version is newer than the local data communication protocol version.  This is about as bad as an SST communication protocol error gets.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    public delegate void NewerTdcRequiredHandler(SstCommunicator communicator);
    /// <summary>
    /// A delegate handler for reporting an invalid destination conditio,.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    /// <param name="oldDestination">the destination we have been pinging.  You can obtain the current destination from SstCommunciator.Destination.</param>
    /// <returns>the suggesed new destination, or null for none.</returns>
    public delegate string DestinationInvalidHandler(SstCommunicator communicator, string oldDestination);
    /// <summary>
    /// An event handler for packet reception.
    /// </summary>
    /// <param name="sender">the object that is reporting the error.</param>
    /// <param name="e">information regarding the packet just received, from the perspective of the destination.</param> 
    public delegate void PacketReceivedHandler(object sender, PacketEventArgs e);
    /// <summary>
    /// A delegate handler for reporting an error while communicating in diagnostic mode.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    public delegate void HandleDiagnosticModeError(SstDiagnosticCommunicator communicator);
    /// <summary>
    /// A delegate handler for when the destination of an SstDiagnosticCommunicator is no longer valid.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    /// <param name="oldDestination">the destination we have been pinging.  You can obtain the current destination from SstDiagnosticCommunciator.Destination.</param>
    /// <returns>the suggesed new destination, or null for none.</returns>
    public delegate string DiagnosticModeDestinationInvalidHandler(SstDiagnosticCommunicator communicator, string oldDestination);
    /// <summary>
    /// A delegate handler for reporting battery voltage.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    /// <param name="batteryVoltage">the battery voltage of the device the local unit is communicating with.  units are volts.</param>
    public delegate void BatteryVoltageReporter(SstDiagnosticCommunicator communicator, double batteryVoltage);
    /// <summary>
    /// A delegate handler for reporting signal strength during diagnostic mode.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    /// <param name="rssiValue">the RSSI value of the device the local unit is communicating with.  units are 0 to 240.</param>
    /// <param name="dBm">the dBm value of the device the local unit is communicating with.  units are -120 to 0.</param>
    public delegate void SignalStrengthReporter(SstDiagnosticCommunicator communicator, byte rssiValue, double dBm);
    /// <summary>
    /// A delegate handler for reporting bit errors during diagnostic mode.
    /// </summary>
    /// <param name="communicator">the object that is reporting the error.</param>
    public delegate void BitErrorReporter(SstDiagnosticCommunicator communicator, uint bitErrorCount);
    /// <summary>
    /// Delegate event handler for receiving the signal strength while communicating in non-diagnostic mode.
    /// </summary>
    /// <param name="communicator">The communicator. </param>
    /// <param name="dbmValue">The dbm. </param>
    /// <param name="rssiValue">The RSSI.</param>
    public delegate void SignalStrengthHandler(SstCommunicator communicator, double dbmValue, double rssiValue);
    /// <summary>
    /// Delegate event handler for receiving the current channel number as hops proceed.
    /// </summary>
    /// <param name="communicator">The communicator. </param>
    /// <param name="channel">The channel. </param>
    public delegate void ChannelHopHandler(SstCommunicator communicator, byte channel);
    /// <summary>
    /// Delegate event handler for receiving a Level2 status string.
    /// </summary>
    /// <param name="communicator">The communicator. </param>
    /// <param name="recordString">The record string. </param>
    public delegate void Level2StatusHandler(SstCommunicator communicator, string recordString);
    /// <summary>
    /// Delegate event handler for receiving an acknowlegment of the full SST communication session.
    /// </summary>
    /// <param name="communicator">The communicator. </param>
    public delegate void CommunicationCompletionHandler(SstCommunicator communicator);
    /// <summary>
    /// Delegate event handler for receiving invalid bytes
    /// </summary>
    /// <param name="sender">The sender. </param>
    /// <param name="e"> InvalidBytesEventArgs.</param>
    public delegate void InvalidBytesHandler(object sender, InvalidBytesEventArgs e);
}
