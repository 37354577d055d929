using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zennetia.Tdc.Reports
{
    /// <summary>
    /// Datalog and SST records, as the engine decodes them from a unit's log. Every datalog record
    /// is "[0] type, [1] datalog offset, [2] acquisition start, [3] acquisition stop" (Unix
    /// seconds, empty when unknown), then its values from [4] as each method lists them, and last
    /// its error (leading '#' marks dropped). Flags are "1" or "0", times Unix seconds.
    /// </summary>
    public partial class Report
    {
        /// <summary>
        /// [4] fix status ("1" succeeded, other failed, empty undetermined), [5] fix time, [6]
        /// latitude, [7] longitude, [8] altitude, [9] speed, [10] heading, [11] horizontal error,
        /// [12] satellite count, [13] geofence count, [14] geofence list, [15] predeployment.
        /// </summary>
        private void ImportGpsDatalogRecord(string[] fields)
        {
            ReportRowDetailed row = NewDatalogRow(fields, gpsDatalogRows);
            string status = fields[4].Length == 0 ? "Undetermined" : fields[4] == "1" ? "Succeeded" : "Failed";
            row.SetField(status, DataColumn.GpsFixAttempt);
            if (status != "Failed")
            {
                row.SetField(DataFormat.FormatTimeString(ParseTime(fields[5])), DataColumn.GpsFixTime);
                SetPosition(row, fields[6], fields[7]);
                SetFields(row, fields, 8, DataColumn.GpsAltitude, DataColumn.GpsSpeed, DataColumn.GpsHeading, DataColumn.GpsHorizontalErrorEstimate,
                    DataColumn.GpsSatCount, DataColumn.GpsGeofenceCount, DataColumn.GpsGeofenceList);
            }
            row.SetField(DataFormat.FormatYesNoFlag(fields[15]), DataColumn.PredeploymentFlag);
        }

        /// <summary>
        /// [4] IDs of the satellites heard (spaces between), [5] predeployment.
        /// </summary>
        private void ImportQfpUnprocessedDatalogRecord(string[] fields)
        {
            ReportRowDetailed row = NewDatalogRow(fields, gpsDatalogRows);
            row.SetField("Unresolved QFP", DataColumn.GpsFixAttempt);
            row.SetField(DataFormat.ConvertSatelliteIdListToBitmap(fields[4]), DataColumn.GpsSatBitmap);
            row.SetField(DataFormat.CountSatellitesInBitmap(row.GetField(DataColumn.GpsSatBitmap)).ToString(CultureInfo.InvariantCulture), DataColumn.GpsSatCount);
            row.SetField(DataFormat.FormatYesNoFlag(fields[5]), DataColumn.PredeploymentFlag);
        }

        /// <summary>
        /// [4] fix time, [5] status ("0" dropped, "3" resolved, "2" uncertain, other unresolved),
        /// [6] latitude, [7] longitude, [8] altitude, [9] PDOP, [10] HDOP, [11] satellite bitmap,
        /// [12] geofence count, [13] geofence list, [14] predeployment.
        /// </summary>
        private void ImportQfpProcessedDatalogRecord(string[] fields)
        {
            if (fields[5] == "0")
            {
                return;
            }
            ReportRowDetailed row = NewDatalogRow(fields, gpsDatalogRows);
            row.SetField(fields[5] == "3" ? "Resolved QFP" : fields[5] == "2" ? "Resolved QFP (Uncertain)" : "Unresolved QFP", DataColumn.GpsFixAttempt);
            row.SetField(DataFormat.FormatTimeString(ParseTime(fields[4])), DataColumn.GpsFixTime);
            SetPosition(row, fields[6], fields[7]);
            SetFields(row, fields, 8, DataColumn.GpsAltitude, DataColumn.GpsPosDilution, DataColumn.GpsHorizontalDilution, DataColumn.GpsSatBitmap,
                DataColumn.GpsGeofenceCount, DataColumn.GpsGeofenceList);
            row.SetField(DataFormat.CountSatellitesInBitmap(fields[11]).ToString(CultureInfo.InvariantCulture), DataColumn.GpsSatCount);
            row.SetField(DataFormat.FormatYesNoFlag(fields[14]), DataColumn.PredeploymentFlag);
        }

        /// <summary>
        /// [4] dive number, [5] dive start, [6] duration, [7] depth, [8] profile points (spaces
        /// between), [9] profile point interval, [10] lunges, [11] predeployment.
        /// </summary>
        private void ImportDiveDatalogRecord(string[] fields)
        {
            ReportRowDetailed row = NewDatalogRow(fields, diveDatalogRows);
            row.SetField(fields[4], DataColumn.DiveNumber);
            row.SetField(DataFormat.FormatTimeString(ParseTime(fields[5])), DataColumn.DiveStartTime);
            SetFields(row, fields, 6, DataColumn.DiveDuration, DataColumn.DiveDepth, DataColumn.DiveProfilePoints, DataColumn.DiveProfilePointInterval,
                DataColumn.DiveLungeCounter);
            row.SetField(DataFormat.FormatYesNoFlag(fields[11]), DataColumn.PredeploymentFlag);
        }

        /// <summary>
        /// [4] percentage of time underwater, [5] dives, [6] average duration, [7] duration
        /// deviation, [8] maximum duration, [9] maximum depth, [10] predeployment.
        /// </summary>
        private void ImportStatUnderwaterDatalogRecord(string[] fields)
        {
            ReportRowDetailed row = NewDatalogRow(fields, statUnderwaterDatalogRows);
            SetFields(row, fields, 4, DataColumn.UnderwaterPercent, DataColumn.DiveCount, DataColumn.AvgDiveDuration, DataColumn.StDevDiveDuration,
                DataColumn.MaxDiveDuration, DataColumn.MaxDiveDepth);
            row.SetField(DataFormat.FormatYesNoFlag(fields[10]), DataColumn.PredeploymentFlag);
        }

        /// <summary>
        /// [4] activity count, [5] predeployment.
        /// </summary>
        private void ImportActivityDatalogRecord(string[] fields)
        {
            ImportCountDatalogRecord(fields, activityDatalogRows, DataColumn.ActivityCount);
        }

        /// <summary>
        /// [4] external input count, [5] predeployment.
        /// </summary>
        private void ImportExternalInputDatalogRecord(string[] fields)
        {
            ImportCountDatalogRecord(fields, externalInputDatalogRows, DataColumn.ExternalInputCount);
        }

        /// <summary>
        /// [4] temperature, [5] predeployment.
        /// </summary>
        private void ImportTemperatureDatalogRecord(string[] fields)
        {
            ImportCountDatalogRecord(fields, temperatureDatalogRows, DataColumn.Temperature);
        }

        /// <summary>
        /// [4] to [7] digital inputs 1 to 4.
        /// </summary>
        private void ImportDigitalInputChangedDatalogRecord(string[] fields)
        {
            ReportRowDetailed row = NewDatalogRow(fields, digitalInputDatalogRows);
            SetFlags(row, fields, 4, DataColumn.DigitalInput1, DataColumn.DigitalInput2, DataColumn.DigitalInput3, DataColumn.DigitalInput4);
        }

        /// <summary>
        /// [4] command, [5] state changed, [6] link type.
        /// </summary>
        private void ImportActuatorCommandDatalogRecord(string[] fields)
        {
            ReportRowDetailed row = NewDatalogRow(fields, actuatorCommandDatalogRows);
            row.SetField(fields[4], DataColumn.ActuatorCommand);
            row.SetField(DataFormat.FormatYesNoFlag(fields[5]), DataColumn.ActuatorStateChanged);
            row.SetField(fields[6], DataColumn.ActuatorLinkType);
        }

        /// <summary>
        /// No values: a Globalstar transmission.
        /// </summary>
        private void ImportGlobalstarTxDatalogRecord(string[] fields)
        {
            NewDatalogRow(fields, uhfTxDatalogRows).SetField("Globalstar", DataColumn.UhfTxType);
        }

        /// <summary>
        /// [4] power level, [5] efficiency indicator.
        /// </summary>
        private void ImportArgosTxDatalogRecord(string[] fields)
        {
            ImportUhfTxDatalogRecord(fields, "Argos");
        }

        /// <summary>
        /// [4] power level, [5] efficiency indicator.
        /// </summary>
        private void ImportElkTxDatalogRecord(string[] fields)
        {
            ImportUhfTxDatalogRecord(fields, "Elk");
        }

        /// <summary>
        /// [4] mortality.
        /// </summary>
        private void ImportMortalityDatalogRecord(string[] fields)
        {
            SetFlags(NewDatalogRow(fields, mortalityDatalogRows), fields, 4, DataColumn.Mortality);
        }

        /// <summary>
        /// [4] the saltwater switch: "1" hauled out (dry), "0" in the water.
        /// </summary>
        private void ImportSwsEventDatalogRecord(string[] fields)
        {
            SetFlags(NewDatalogRow(fields, swsEventDatalogRows), fields, 4, DataColumn.HaulOut);
        }

        /// <summary>
        /// [4] the waypoint event.
        /// </summary>
        private void ImportWaypointEventDatalogRecord(string[] fields)
        {
            SetFields(NewDatalogRow(fields, waypointEventDatalogRows), fields, 4, DataColumn.WaypointEvent);
        }

        /// <summary>
        /// [4] the auxiliary magnet (trap) state.
        /// </summary>
        private void ImportAuxMagnetEventDatalogRecord(string[] fields)
        {
            SetFlags(NewDatalogRow(fields, trapTriggeredDatalogRows), fields, 4, DataColumn.TrapTriggeredFlag);
        }

        /// <summary>
        /// [4] motion detected.
        /// </summary>
        private void ImportMotionDetectedDatalogRecord(string[] fields)
        {
            SetFlags(NewDatalogRow(fields, motionDetectedDatalogRows), fields, 4, DataColumn.MotionDetected);
        }

        /// <summary>
        /// No values: the collar released at the acquisition start.
        /// </summary>
        private void ImportCollarReleaseDatalogRecord(string[] fields)
        {
            ReportRowDetailed row = NewDatalogRow(fields, trapTriggeredDatalogRows);
            row.SetField(DataFormat.FormatTimeString(row.AcquisitionStart), DataColumn.ReleaseTime);
        }

        /// <summary>
        /// [4] command, [5] the uplink it came by.
        /// </summary>
        private void ImportIridiumCommandDatalogRecord(string[] fields)
        {
            SetFields(NewDatalogRow(fields, iridiumCommandDatalogRows), fields, 4, DataColumn.IridiumCommand, DataColumn.SatelliteUplink);
        }

        /// <summary>
        /// [4] session result ("1" succeeded), [5] signal strength.
        /// </summary>
        private void ImportIridiumSessionDatalogRecord(string[] fields)
        {
            ReportRowDetailed row = NewDatalogRow(fields, iridiumSessionDatalogRows);
            row.SetField(fields[4] == "1" ? "Iridium session succeeded" : "Iridium session failed", DataColumn.SatelliteUplink);
            row.SetField(fields[5], DataColumn.GpsSigStr);
        }

        /// <summary>
        /// [4] listening period, [5] bitmap of the units heard (hex), [6] unit count, [7] their IDs
        /// (spaces between).
        /// </summary>
        private void ImportVhfDetectedDatalogRecord(string[] fields)
        {
            SetFields(NewDatalogRow(fields, vhfDetectedDatalogRows), fields, 4, DataColumn.ProximityPeriod, DataColumn.ProximityBitmap,
                DataColumn.ProximityUnitCount, DataColumn.ProximityList);
        }

        /// <summary>
        /// [4] battery voltage at rest.
        /// </summary>
        private void ImportIdleVoltageEventDatalogRecord(string[] fields)
        {
            SetFields(NewDatalogRow(fields, temperatureDatalogRows), fields, 4, DataColumn.BatteryVoltageT1);
        }

        /// <summary>
        /// [4] battery voltage during a GPS fix.
        /// </summary>
        private void ImportGpsVoltageEventDatalogRecord(string[] fields)
        {
            SetFields(NewDatalogRow(fields, temperatureDatalogRows), fields, 4, DataColumn.BatteryVoltageT2);
        }

        /// <summary>
        /// [4] the raw bytes of a record the engine could not read.
        /// </summary>
        private void ImportInvalidDatalogRecord(string[] fields)
        {
            SetFields(NewDatalogRow(fields, invalidDatalogRows), fields, 4, DataColumn.DatalogExtraFactoryInfo);
        }

        /// <summary>
        /// Iridium statistics message: [1] to [7] as other messages, [8] "P" for a periodic and
        /// "C" for a cumulative report, then one value for each Iridium statistics column in
        /// column order, and last the error.
        /// </summary>
        private void ImportIridiumStatsMessageRecord(string[] fields)
        {
            string esn;
            if (!MessageIsFromExpectedTransmitter(fields, out esn))
            {
                return;
            }
            uint receiveTime = ParseTime(fields[1]);
            ReportRowDetailed row = new ReportRowDetailed(receiveTime, receiveTime);
            (fields[8] == "C" ? iridiumStatsCumulativeRows : iridiumStatsPeriodicRows).Add(row);
            row.SetField(DataFormat.FormatTimeString(receiveTime), DataColumn.ReceiveTime);
            row.SetField(fields[7], DataColumn.IridiumImei);
            int field = 9;
            foreach (DataColumn column in iridiumStatsColumnsToShow)
            {
                if (column.Index >= DataColumn.IridiumTxSessionsAttempted.Index && column.Index <= DataColumn.IridiumMaximumVoltageLastSession.Index)
                {
                    row.SetField(fields[field++], column);
                }
            }
            row.SetField(fields[fields.Length - 1].TrimStart('#'), DataColumn.Error);
        }

        private ReportRowDetailed NewDatalogRow(string[] fields, List<ReportRow> rows)
        {
            ReportRowDetailed row = new ReportRowDetailed(ParseTime(fields[2]), ParseTime(fields[3]));
            rows.Add(row);
            row.SetField(fields[1], DataColumn.DatalogOffset);
            row.SetField(fields[fields.Length - 1].TrimStart('#'), DataColumn.Error);
            return row;
        }

        private void ImportCountDatalogRecord(string[] fields, List<ReportRow> rows, DataColumn column)
        {
            ReportRowDetailed row = NewDatalogRow(fields, rows);
            row.SetField(fields[4], column);
            row.SetField(DataFormat.FormatYesNoFlag(fields[5]), DataColumn.PredeploymentFlag);
        }

        private void ImportUhfTxDatalogRecord(string[] fields, string type)
        {
            ReportRowDetailed row = NewDatalogRow(fields, uhfTxDatalogRows);
            row.SetField(type, DataColumn.UhfTxType);
            SetFields(row, fields, 4, DataColumn.UhfTxPowerLevel, DataColumn.UhfTxEfficiencyIndicator);
        }

        private void SetPosition(ReportRowDetailed row, string latitude, string longitude)
        {
            if (latitude.Length > 0 && longitude.Length > 0)
            {
                row.SetField(FormatLatOrLon(latitude, "N", "S"), DataColumn.GpsLatitude);
                row.SetField(FormatLatOrLon(longitude, "E", "W"), DataColumn.GpsLongitude);
                string zone, northing, easting;
                ConvertLatLonToUtm(latitude, longitude, out zone, out northing, out easting);
                row.SetField(zone, DataColumn.GpsUtmZone);
                row.SetField(northing, DataColumn.GpsUtmNorthing);
                row.SetField(easting, DataColumn.GpsUtmEasting);
            }
        }

        private static void SetFields(ReportRowDetailed row, string[] fields, int first, params DataColumn[] columns)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                row.SetField(fields[first + i], columns[i]);
            }
        }

        private static void SetFlags(ReportRowDetailed row, string[] fields, int first, params DataColumn[] columns)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                row.SetField(DataFormat.FormatYesNoFlag(fields[first + i]), columns[i]);
            }
        }

        /// <summary>
        /// A Unix time field; 0 when empty, "?" or no number.
        /// </summary>
        private static uint ParseTime(string field)
        {
            uint time;
            return uint.TryParse(field, NumberStyles.None, CultureInfo.InvariantCulture, out time) ? time : 0;
        }
    }
}
