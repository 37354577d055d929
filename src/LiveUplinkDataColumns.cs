/*
 * Gives each value that a decoded live uplink record can fill a grid column name, as an enum whose
 * members take the values 0, 1, 2 and so on in the order written. LiveUplinkReport keys every
 * decoded value by one of these members. For list fields it reaches later members of a numbered
 * block by adding an offset to the block's first member, so each block must stay unbroken and at
 * least as long as the count it is filled with.
 */
namespace Zennetia.Tdc
{
    /// <summary>
    /// The columns of the live uplink page and recent grids, in the main window's header order.
    /// The numbered columns follow each other, so the main window reaches column n of a block as
    /// its first column plus n - 1.
    /// </summary>
    public enum LiveUplinkDataColumns
    {
        /// <summary>
        /// No values are given, so AcquisitionTime is 0 and each member is one more than the one
        /// before it; moving or inserting a member shifts every later value.
        /// </summary>
        AcquisitionTime, AcquisitionStartTime, GpsAcquisitionStartTime, GpsAcquisitionTime, GpsFixTime,
        GpsFixAttempt, GpsLatitude, GpsLongitude, GpsUtmZone, GpsUtmNorthing, GpsUtmEasting, GpsAltitude,
        GpsSpeed, GpsHeading, GpsHorizontalError, GpsPosDilution, GpsSatBitmap, GpsGeofenceCount,
        GpsGeofenceList, ActivityAcquisitionStartTime, ActivityAcquisitionTime, ActivityCount,
        TemperatureAcquisitionTime, Temperature, UnderwaterAcquisitionStartTime, UnderwaterAcquisitionTime,
        UnderwaterPercentage, DiveCount, AverageDiveDuration, StDevDiveDuration, MaximumDiveDuration,
        /// <summary>
        /// DurationLimit1Count to DurationLimit10Count take a record's durationCounts items, ten at
        /// most; DurationLimit1Count + 3 is DurationLimit4Count.
        /// </summary>
        MaximumDiveDepth, DurationLimit1Count, DurationLimit2Count, DurationLimit3Count, DurationLimit4Count,
        DurationLimit5Count, DurationLimit6Count, DurationLimit7Count, DurationLimit8Count,
        /// <summary>
        /// Layer1 to Layer32 take layerPercentages, and Layer1DiveCount to Layer32DiveCount take
        /// layerCounts, up to 32 items each.
        /// </summary>
        DurationLimit9Count, DurationLimit10Count, Layer1, Layer2, Layer3, Layer4, Layer5, Layer6, Layer7,
        Layer8, Layer9, Layer10, Layer11, Layer12, Layer13, Layer14, Layer15, Layer16, Layer17, Layer18,
        Layer19, Layer20, Layer21, Layer22, Layer23, Layer24, Layer25, Layer26, Layer27, Layer28, Layer29,
        Layer30, Layer31, Layer32, Layer1DiveCount, Layer2DiveCount, Layer3DiveCount, Layer4DiveCount,
        Layer5DiveCount, Layer6DiveCount, Layer7DiveCount, Layer8DiveCount, Layer9DiveCount, Layer10DiveCount,
        Layer11DiveCount, Layer12DiveCount, Layer13DiveCount, Layer14DiveCount, Layer15DiveCount,
        Layer16DiveCount, Layer17DiveCount, Layer18DiveCount, Layer19DiveCount, Layer20DiveCount,
        Layer21DiveCount, Layer22DiveCount, Layer23DiveCount, Layer24DiveCount, Layer25DiveCount,
        Layer26DiveCount, Layer27DiveCount, Layer28DiveCount, Layer29DiveCount, Layer30DiveCount,
        Layer31DiveCount, Layer32DiveCount, DiveReferenceTime, DiveNumber, DiveStartTime, DiveEndTime,
        /// <summary>
        /// DiveProfilePoint1 to DiveProfilePoint32 take the items of a dive record's profile field.
        /// </summary>
        DiveDuration, DiveDepth, DiveLungeCounter, DiveProfilePointInterval, DiveProfilePoint1,
        DiveProfilePoint2, DiveProfilePoint3, DiveProfilePoint4, DiveProfilePoint5, DiveProfilePoint6,
        DiveProfilePoint7, DiveProfilePoint8, DiveProfilePoint9, DiveProfilePoint10, DiveProfilePoint11,
        DiveProfilePoint12, DiveProfilePoint13, DiveProfilePoint14, DiveProfilePoint15, DiveProfilePoint16,
        DiveProfilePoint17, DiveProfilePoint18, DiveProfilePoint19, DiveProfilePoint20, DiveProfilePoint21,
        DiveProfilePoint22, DiveProfilePoint23, DiveProfilePoint24, DiveProfilePoint25, DiveProfilePoint26,
        DiveProfilePoint27, DiveProfilePoint28, DiveProfilePoint29, DiveProfilePoint30, DiveProfilePoint31,
        DiveProfilePoint32, TransmissionCount, BatteryVoltageT1, BatteryVoltageT2, BatteryVoltageT3,
        /// <summary>
        /// AnalogInput1 to AnalogInput8 take the values field of remoteAnalogRecentRecord and
        /// proximityRecord lines.
        /// </summary>
        TransmissionEfficiencyIndicator, LungeDetectionMean, LungeDetectionStdev, AnalogInput1, AnalogInput2,
        /// <summary>
        /// TrapTriggerTime and ReleaseTime are filled only from timedEventRecord lines, chosen by
        /// their event type.
        /// </summary>
        AnalogInput3, AnalogInput4, AnalogInput5, AnalogInput6, AnalogInput7, AnalogInput8, TrapTriggerTime,
        ReleaseTime
    }
}
