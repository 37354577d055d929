/*
 * Turns one parsed message record, given as an array of text fields at fixed positions, into a
 * ReportRowDetailed added to the list for that message kind: GPS, temperature, activity,
 * statistics, dive, proximity, remote analog or timed event. Each importer first calls
 * MessageIsFromExpectedTransmitter and returns without a row when it fails. Otherwise it derives a
 * start and end time from its fields, creates and stores the row, passes the row and the check's
 * error message to ImportMessageReceiveInfo, and then sets columns from the remaining fields.
 * Numbers are parsed with the invariant culture, and failed parses are swallowed, leaving the
 * value at zero. AbortAsync raises the aborted flag and then blocks until safeToAbort is signaled.
 */
namespace Zennetia.Tdc.Reports
{
	using System;
	using System.Globalization;
	using System.Text;

	public partial class Report
	{
		private void ImportGpsRecord(string[] fields)
		{
			string errorMsg;
			if (!MessageIsFromExpectedTransmitter(fields, out errorMsg))
			{
				return;
			}
			// Field 10 gives the fix outcome: empty leaves "Undetermined", "1" gives "Succeeded",
			// and any other non-empty text gives "Failed".
			string fixStatus = "Undetermined";
			if (fields[10].Length > 0)
			{
				fixStatus = "Failed";
				if (fields[10] == "1")
				{
					fixStatus = "Succeeded";
				}
			}
			// The group start comes from field 9 unless it is empty or "?", and the end is field
			// 11 added to that start, for example 1000 and 45 give 1045. The end is skipped when
			// the fix failed. If field 11 fails to parse, the start is kept and the end stays 0.
			uint groupStartTime = 0;
			uint groupEndTime = 0;
			if ((fields[9].Length > 0) && (fields[9] != "?"))
			{
				try
				{
					groupStartTime = uint.Parse(fields[9], CultureInfo.InvariantCulture);
					if ((fields[11].Length > 0) && (fixStatus != "Failed"))
					{
						groupEndTime = uint.Parse(fields[11], CultureInfo.InvariantCulture) + groupStartTime;
					}
				}
				catch
				{
				}
			}
			uint fixTime = 0;
			if (fields[12].Length > 0)
			{
				try
				{
					fixTime = uint.Parse(fields[12], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			// Fallback when no group times were found: a usable fix time becomes the end time and
			// the start stays 0, so the row still has a time.
			if (((groupStartTime == 0) && (groupEndTime == 0)) && ((fixTime != 0) && (fixStatus != "Failed")))
			{
				groupEndTime = fixTime;
			}
			// The row is added to gpsRows before its fields are filled, so later SetField calls
			// change the stored row.
			ReportRowDetailed row = new ReportRowDetailed(groupStartTime, groupEndTime);
			this.gpsRows.Add(row);
			this.ImportMessageReceiveInfo(fields, row, errorMsg);
			row.SetField(fixStatus, DataColumn.GpsFixAttempt);
			// A failed fix writes no position, time or motion columns, only the attempt result,
			// schedule set, predeployment flag and error.
			if (fixStatus != "Failed")
			{
				row.SetField(DataFormat.FormatTimeString(fixTime), DataColumn.GpsFixTime);
				if (fields[13].Length != 0)
				{
					string latitude = this.FormatLatOrLon(fields[13], "N", "S");
					row.SetField(latitude, DataColumn.GpsLatitude);
				}
				if (fields[14].Length != 0)
				{
					string longitude = this.FormatLatOrLon(fields[14], "E", "W");
					row.SetField(longitude, DataColumn.GpsLongitude);
				}
				// UTM columns need both coordinates, so a record with only one of them gets
				// latitude or longitude alone.
				if ((fields[13].Length != 0) && (fields[14].Length != 0))
				{
					string utmZone;
					string utmNorthing;
					string utmEasting;
					this.ConvertLatLonToUtm(fields[13], fields[14], out utmZone, out utmNorthing, out utmEasting);
					row.SetField(utmZone, DataColumn.GpsUtmZone);
					row.SetField(utmNorthing, DataColumn.GpsUtmNorthing);
					row.SetField(utmEasting, DataColumn.GpsUtmEasting);
				}
				// Fields 15 to 20 are copied as they stand, with no parsing or checks.
				row.SetField(fields[15], DataColumn.GpsAltitude);
				row.SetField(fields[0x10], DataColumn.GpsSpeed);
				row.SetField(fields[0x11], DataColumn.GpsHeading);
                row.SetField(fields[0x12], DataColumn.GpsHorizontalErrorEstimate);
				row.SetField(fields[0x13], DataColumn.GpsGeofenceCount);
				row.SetField(fields[20], DataColumn.GpsGeofenceList);
				// Navigation time is written only for a real span of 1 to 255, since 0xff is 255.
				// Start 1000 and end 1045 give "45", while a span of 300 writes nothing.
				if (((groupStartTime != 0) && (groupEndTime > groupStartTime)) && ((groupEndTime - groupStartTime) <= 0xff))
				{
					row.SetField((groupEndTime - groupStartTime).ToString(), DataColumn.GpsNavTime);
				}
			}
			row.SetField(DataFormat.FormatIridiumScheduleSet(fields[8], this.geofenceEnabledFlag), DataColumn.ScheduleSet);
			if (fields[0x15].Length > 0)
			{
				string predeploymentFlag = DataFormat.FormatYesNoFlag(fields[0x15]);
				row.SetField(predeploymentFlag, DataColumn.PredeploymentFlag);
			}
			// TrimStart removes every leading '#', so "##5" becomes "5". An empty field stays
			// empty.
			row.SetField(fields[0x16].TrimStart(new char[]{ '#' }), DataColumn.Error);
		}

		/// <summary>
		/// Applies this report's gpsFormatChoice and passes true to the shared formatter.
		/// </summary>
		private string FormatLatOrLon(string asString, string posSuffix, string negSuffix)
		{
			return DataFormat.FormatLatOrLon(asString, posSuffix, negSuffix, this.gpsFormatChoice, true);
		}

		/// <summary>
		/// Applies this report's gpsDatumChoice and passes true to the shared converter.
		/// </summary>
		private void ConvertLatLonToUtm(string lat, string lon, out string utmZone, out string utmNorthing, out string utmEasting)
		{
			DataFormat.ConvertLatLonToUtm(lat, lon, true, this.gpsDatumChoice, out utmZone, out utmNorthing, out utmEasting);
		}

		/// <summary>
		/// Parses the text with any number style in the invariant culture and converts the degree
		/// difference to meters. Math.Ceiling rounds up, so 12.3 meters gives "13". Text that does
		/// not parse gives an empty string.
		/// </summary>
		private string ConvertDegreeResolutionToMeters(string degreeResolution)
		{
			string meters;
			double degrees;
			if (double.TryParse(degreeResolution, NumberStyles.Any, CultureInfo.InvariantCulture, out degrees))
			{
				meters = ((int)Math.Ceiling(LatLonToUTMConverter.DegreeDifferenceToMeterDistance(degrees))).ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				meters = string.Empty;
			}
			return meters;
		}

		/// <summary>
		/// A temperature reading is a point in time, so the row's start and end are both the time
		/// from field 9, or 0 when it is missing.
		/// </summary>
		private void ImportTemperatureRecord(string[] fields)
		{
			string errorMsg;
			if (!MessageIsFromExpectedTransmitter(fields, out errorMsg))
			{
				return;
			}
			uint groupStartTime = 0;
			if ((fields[9].Length > 0) && (fields[9] != "?"))
			{
				try
				{
					groupStartTime = uint.Parse(fields[9], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			ReportRowDetailed row = new ReportRowDetailed(groupStartTime, groupStartTime);
			this.temperatureRows.Add(row);
			this.ImportMessageReceiveInfo(fields, row, errorMsg);
			row.SetField(fields[10], DataColumn.Temperature);
			row.SetField(DataFormat.FormatIridiumScheduleSet(fields[8], this.geofenceEnabledFlag), DataColumn.ScheduleSet);
			if (fields[11].Length > 0)
			{
				string predeploymentFlag = DataFormat.FormatYesNoFlag(fields[11]);
				row.SetField(predeploymentFlag, DataColumn.PredeploymentFlag);
			}
			row.SetField(fields[12].TrimStart(new char[]{ '#' }), DataColumn.Error);
		}

		/// <summary>
		/// The end is the start from field 9 plus the span in field 10. If field 10 fails to parse,
		/// the start is already set and the end stays 0.
		/// </summary>
		private void ImportActivityRecord(string[] fields)
		{
			string errorMsg;
			if (!MessageIsFromExpectedTransmitter(fields, out errorMsg))
			{
				return;
			}
			uint groupStartTime = 0;
			uint groupEndTime = 0;
			if ((fields[9].Length > 0) && (fields[9] != "?"))
			{
				try
				{
					groupStartTime = uint.Parse(fields[9], CultureInfo.InvariantCulture);
					groupEndTime = groupStartTime + uint.Parse(fields[10], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			ReportRowDetailed row = new ReportRowDetailed(groupStartTime, groupEndTime);
			this.activityRows.Add(row);
			this.ImportMessageReceiveInfo(fields, row, errorMsg);
			row.SetField(fields[11], DataColumn.ActivityCount);
			row.SetField(DataFormat.FormatIridiumScheduleSet(fields[8], this.geofenceEnabledFlag), DataColumn.ScheduleSet);
			if (fields[12].Length > 0)
			{
				string predeploymentFlag = DataFormat.FormatYesNoFlag(fields[12]);
				row.SetField(predeploymentFlag, DataColumn.PredeploymentFlag);
			}
			row.SetField(fields[13].TrimStart(new char[]{ '#' }), DataColumn.Error);
		}

		/// <summary>
		/// Uses the same start and span timing as activity records. Fields 11 to 19 hold the dive
		/// statistics, field 20 the predeployment flag and field 21 the error.
		/// </summary>
		private void ImportStatUnderwaterRecord(string[] fields)
		{
			string errorMsg;
			if (!MessageIsFromExpectedTransmitter(fields, out errorMsg))
			{
				return;
			}
			uint groupStartTime = 0;
			uint groupEndTime = 0;
			if ((fields[9].Length > 0) && (fields[9] != "?"))
			{
				try
				{
					groupStartTime = uint.Parse(fields[9], CultureInfo.InvariantCulture);
					groupEndTime = groupStartTime + uint.Parse(fields[10], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			ReportRowDetailed row = new ReportRowDetailed(groupStartTime, groupEndTime);
			this.statUnderwaterRows.Add(row);
			this.ImportMessageReceiveInfo(fields, row, errorMsg);
			row.SetField(fields[13], DataColumn.AvgDiveDuration);
			row.SetField(fields[14], DataColumn.StDevDiveDuration);
			row.SetField(fields[12], DataColumn.DiveCount);
			row.SetField(fields[15], DataColumn.MaxDiveDuration);
			row.SetField(fields[0x13], DataColumn.MaxDiveDepth);
			row.SetField(fields[11], DataColumn.UnderwaterPercent);
			if (fields[0x10].Length > 0)
			{
				// Each space-separated value fills the next column in AllInOrder, starting at
				// DurationDiveCount1, so "3 5 0" fills the first three duration columns. Doubled
				// spaces give empty entries that still take up a column.
				string[] durationCounts = fields[0x10].Split(new char[]{ ' ' });
				for (int i = 0; i < durationCounts.Length; i++)
				{
					row.SetField(durationCounts[i], DataColumn.AllInOrder[DataColumn.DurationDiveCount1.Index + i]);
				}
			}
			if (fields[0x11].Length > 0)
			{
				string[] layerPercentages = fields[0x11].Split(new char[]{ ' ' });
				for (int j = 0; j < layerPercentages.Length; j++)
				{
					row.SetField(layerPercentages[j], DataColumn.AllInOrder[DataColumn.LayerPercentage1.Index + j]);
				}
			}
			if (fields[0x12].Length > 0)
			{
				string[] layerDiveCounts = fields[0x12].Split(new char[]{ ' ' });
				for (int k = 0; k < layerDiveCounts.Length; k++)
				{
					row.SetField(layerDiveCounts[k], DataColumn.AllInOrder[DataColumn.LayerDiveCount1.Index + k]);
				}
			}
			row.SetField(DataFormat.FormatIridiumScheduleSet(fields[8], this.geofenceEnabledFlag), DataColumn.ScheduleSet);
			if (fields[20].Length > 0)
			{
				string predeploymentFlag = DataFormat.FormatYesNoFlag(fields[20]);
				row.SetField(predeploymentFlag, DataColumn.PredeploymentFlag);
			}
			row.SetField(fields[0x15].TrimStart(new char[]{ '#' }), DataColumn.Error);
		}

		/// <summary>
		/// Field 8 holds a reset-based start time, field 9 the dive start, and field 11 the dive
		/// duration. Each is parsed separately, so a bad field zeroes only itself.
		/// </summary>
		private void ImportDiveUnderwaterCompressedRecord(string[] fields)
		{
			string errorMsg;
			if (!MessageIsFromExpectedTransmitter(fields, out errorMsg))
			{
				return;
			}
			uint groupStartTime = 0;
			uint groupEndTime = 0;
			uint diveStartTime = 0;
			uint diveStartResetTime = 0;
			if ((fields[8].Length > 0) && (fields[8] != "?"))
			{
				try
				{
					diveStartResetTime = uint.Parse(fields[8], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			if ((fields[9].Length > 0) && (fields[9] != "?"))
			{
				try
				{
					diveStartTime = uint.Parse(fields[9], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			uint diveDuration = 0;
			if (fields[11].Length > 0)
			{
				try
				{
					diveDuration = uint.Parse(fields[11], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			// With absolute dates and a known dive start, the row spans start to start plus
			// duration, and the end stays 0 if there is no duration. Otherwise the reset time, if
			// any, is the start and the end stays 0.
			if ((diveStartTime != 0) && (this.compressedDiveStartDateType == DateType.Absolute))
			{
				groupStartTime = diveStartTime;
				if (diveDuration != 0)
				{
					groupEndTime = diveStartTime + diveDuration;
				}
			}
			else if (diveStartResetTime != 0)
			{
				groupStartTime = diveStartResetTime;
			}
			// A row is made only if something can be shown: a dive start, a non-absolute date
			// type, or any of fields 11 to 15. A record with none of these is dropped silently.
			if ((((diveStartTime != 0) || (this.compressedDiveStartDateType != DateType.Absolute)) || ((fields[11].Length > 0) || (fields[12].Length > 0))) || (((fields[15].Length > 0) || (fields[13].Length > 0)) || (fields[14].Length > 0)))
			{
				ReportRowDetailed row = new ReportRowDetailed(groupStartTime, groupEndTime);
				this.diveUnderwaterRows.Add(row);
				this.ImportMessageReceiveInfo(fields, row, errorMsg);
				// The dive number is shown only when there is no absolute start time to identify
				// the dive.
				if ((diveStartTime == 0) || (this.compressedDiveStartDateType != DateType.Absolute))
				{
					if (fields[10].Length > 0)
					{
						row.SetField(fields[10], DataColumn.DiveNumber);
					}
				}
				// With a non-absolute date type the start column is written even when the parsed
				// value is 0, formatted for that date type.
				if ((diveStartTime != 0) || (this.compressedDiveStartDateType != DateType.Absolute))
				{
					row.SetField(DataFormat.FormatTimeString(diveStartTime, this.compressedDiveStartDateType), DataColumn.DiveStartTime);
				}
				if (fields[11].Length > 0)
				{
					row.SetField(fields[11], DataColumn.DiveDuration);
				}
				if (fields[12].Length > 0)
				{
					row.SetField(fields[12], DataColumn.DiveDepth);
				}
				if (fields[15].Length > 0)
				{
					row.SetField(fields[15], DataColumn.DiveLungeCounter);
				}
				if (fields[14].Length > 0)
				{
					row.SetField(fields[14], DataColumn.DiveProfilePointInterval);
				}
				if (fields[13].Length > 0)
				{
					// Profile points fill consecutive columns from DiveProfilePoint1, one column
					// per space-separated value.
					string[] profilePoints = fields[13].Split(new char[]{ ' ' });
					for (int i = 0; i < profilePoints.Length; i++)
					{
						row.SetField(profilePoints[i], DataColumn.AllInOrder[DataColumn.DiveProfilePoint1.Index + i]);
					}
				}
				if (fields[0x10].Length > 0)
				{
					string predeploymentFlag = DataFormat.FormatYesNoFlag(fields[0x10]);
					row.SetField(predeploymentFlag, DataColumn.PredeploymentFlag);
				}
				row.SetField(fields[0x11].TrimStart(new char[]{ '#' }), DataColumn.Error);
			}
		}

		/// <summary>
		/// This layout is shifted compared with the compressed record: field 8 is the start, field
		/// 10 the duration, field 9 the dive number, and fields 11 to 16 hold the data.
		/// </summary>
		private void ImportDiveUnderwaterRecentRecord(string[] fields)
		{
			string errorMsg;
			if (!MessageIsFromExpectedTransmitter(fields, out errorMsg))
			{
				return;
			}
			uint groupStartTime = 0;
			uint groupEndTime = 0;
			uint diveStartResetTime = 0;
			if ((fields[8].Length > 0) && (fields[8] != "?"))
			{
				try
				{
					diveStartResetTime = uint.Parse(fields[8], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			uint diveDuration = 0;
			if (fields[10].Length > 0)
			{
				try
				{
					diveDuration = uint.Parse(fields[10], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			// With absolute dates and a known start, the row spans start to start plus duration.
			// Otherwise the end is taken from field 1 unless it is "?", and the start stays 0.
			if ((diveStartResetTime != 0) && (this.recentDiveStartDateType == DateType.Absolute))
			{
				groupStartTime = diveStartResetTime;
				if (diveDuration != 0)
				{
					groupEndTime = diveStartResetTime + diveDuration;
				}
			}
			else if (fields[1] != "?")
			{
				try
				{
					groupEndTime = uint.Parse(fields[1], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			if ((((diveStartResetTime != 0) || (this.recentDiveStartDateType != DateType.Absolute)) || ((fields[10].Length > 0) || (fields[11].Length > 0))) || (((fields[14].Length > 0) || (fields[12].Length > 0)) || (fields[13].Length > 0)))
			{
				ReportRowDetailed row = new ReportRowDetailed(groupStartTime, groupEndTime);
				this.diveUnderwaterRows.Add(row);
				this.ImportMessageReceiveInfo(fields, row, errorMsg);
				// The dive number appears only on rows without a start time.
				if ((groupStartTime == 0) && (fields[9].Length > 0))
				{
					row.SetField(fields[9], DataColumn.DiveNumber);
				}
				if ((diveStartResetTime != 0) || (this.recentDiveStartDateType != DateType.Absolute))
				{
					row.SetField(DataFormat.FormatTimeString(diveStartResetTime, this.recentDiveStartDateType), DataColumn.DiveStartTime);
				}
				if (fields[10].Length > 0)
				{
					row.SetField(fields[10], DataColumn.DiveDuration);
				}
				if (fields[11].Length > 0)
				{
					row.SetField(fields[11], DataColumn.DiveDepth);
				}
				if (fields[14].Length > 0)
				{
					row.SetField(fields[14], DataColumn.DiveLungeCounter);
				}
				if (fields[13].Length > 0)
				{
					row.SetField(fields[13], DataColumn.DiveProfilePointInterval);
				}
				if (fields[12].Length > 0)
				{
					string[] profilePoints = fields[12].Split(new char[]{ ' ' });
					for (int i = 0; i < profilePoints.Length; i++)
					{
						row.SetField(profilePoints[i], DataColumn.AllInOrder[DataColumn.DiveProfilePoint1.Index + i]);
					}
				}
				if (fields[15].Length > 0)
				{
					string predeploymentFlag = DataFormat.FormatYesNoFlag(fields[15]);
					row.SetField(predeploymentFlag, DataColumn.PredeploymentFlag);
				}
				row.SetField(fields[0x10].TrimStart(new char[]{ '#' }), DataColumn.Error);
			}
		}

		private void ImportProximityRecord(string[] fields)
		{
			string errorMsg;
			if (!MessageIsFromExpectedTransmitter(fields, out errorMsg))
			{
				return;
			}
			uint groupStartTime = 0;
			uint groupEndTime = 0;
			if ((fields[9].Length > 0) && (fields[9] != "?"))
			{
				try
				{
					groupStartTime = uint.Parse(fields[9], CultureInfo.InvariantCulture);
					groupEndTime = groupStartTime + uint.Parse(fields[10], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			byte unitCount = 0;
			// Field 11 is the number of units. A row is created only when it parses as a byte
			// greater than 0, so "0", empty or out-of-range text skips the record.
			if (byte.TryParse(fields[11], NumberStyles.Any, CultureInfo.InvariantCulture, out unitCount) && (unitCount > 0))
			{
				ReportRowDetailed row = new ReportRowDetailed(groupStartTime, groupEndTime);
				this.proximityRows.Add(row);
				this.ImportMessageReceiveInfo(fields, row, errorMsg);
				string bitmap = fields[12];
				row.SetField(bitmap, DataColumn.ProximityBitmap);
				StringBuilder builder = new StringBuilder();
				byte detectedCount = 0;
				// Up to 40 unit columns are checked, and only columns listed in columnsToShow are
				// processed. The count and the list therefore cover shown units only.
				for (byte i = 0; i < 40; i++)
				{
					byte result = 0;
					if (Array.IndexOf<DataColumn>(this.columnsToShow, DataColumn.AllInOrder[DataColumn.ProximityId1.Index + i]) >= 0)
					{
						// Unit i is read from the hex digit at bitmap position 2 + i/4, with the
						// highest bit first. Unit i is "NA" when i is not below the unit count,
						// the digit is missing, or the digit is not hex.
						if (((i >= unitCount) || ((2 + (i / 4)) >= bitmap.Length)) || !byte.TryParse(bitmap.Substring(2 + (i / 4), 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
						{
							row.SetField("NA", DataColumn.AllInOrder[DataColumn.ProximityId1.Index + i]);
						}
						else if ((result & (8 >> (i & 3))) != 0)
						{
							builder.Append((i + 1).ToString());
							builder.Append(' ');
							detectedCount++;
							row.SetField("Yes", DataColumn.AllInOrder[DataColumn.ProximityId1.Index + i]);
						}
						else
						{
							row.SetField("No", DataColumn.AllInOrder[DataColumn.ProximityId1.Index + i]);
						}
					}
				}
				row.SetField(detectedCount.ToString(), DataColumn.ProximityUnitCount);
				if (detectedCount > 0)
				{
					// Drops the trailing space added after the last unit number. This runs only
					// when at least one unit was detected, so it never shortens an empty builder.
					builder.Length--;
					row.SetField(builder.ToString(), DataColumn.ProximityList);
				}
				row.SetField(DataFormat.FormatIridiumScheduleSet(fields[8], this.geofenceEnabledFlag), DataColumn.ScheduleSet);
				if (fields[14].Length > 0)
				{
					string predeploymentFlag = DataFormat.FormatYesNoFlag(fields[14]);
					row.SetField(predeploymentFlag, DataColumn.PredeploymentFlag);
				}
				row.SetField(fields[15].TrimStart(new char[]{ '#' }), DataColumn.Error);
			}
		}

		private void ImportRemoteAnalogRecord(string[] fields)
		{
			string errorMsg;
			if (!MessageIsFromExpectedTransmitter(fields, out errorMsg))
			{
				return;
			}
			uint groupStartTime = 0;
			uint groupEndTime = 0;
			if ((fields[8].Length > 0) && (fields[8] != "?"))
			{
				try
				{
					groupStartTime = uint.Parse(fields[8], CultureInfo.InvariantCulture);
					groupEndTime = groupStartTime + uint.Parse(fields[9], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			ReportRowDetailed row = new ReportRowDetailed(groupStartTime, groupEndTime);
			this.remoteAnalogRows.Add(row);
			this.ImportMessageReceiveInfo(fields, row, errorMsg);
			// An empty field 10 still splits into one empty value.
			string[] values = fields[10].Split(new char[]{ ' ' });
			int index = 0;
			// Finds the first shown column at or after RemoteAnalog1. If that column is past
			// RemoteAnalog8, or no such column exists, index ends equal to the array length.
			while (index < this.columnsToShow.Length)
			{
				if (this.columnsToShow[index].Index >= DataColumn.RemoteAnalog1.Index)
				{
					if (this.columnsToShow[index].Index > DataColumn.RemoteAnalog8.Index)
					{
						index = this.columnsToShow.Length;
					}
					break;
				}
				index++;
			}
			// Values are written only if enough shown columns remain after index for all of them.
			// Then they fill consecutive shown columns and stop at the first one past
			// RemoteAnalog8. For example, 3 values with only 2 shown analog columns write 2
			// values.
			if (index <= (this.columnsToShow.Length - values.Length))
			{
				for (int i = 0; i < values.Length; i++)
				{
					if (this.columnsToShow[index + i].Index > DataColumn.RemoteAnalog8.Index)
					{
						break;
					}
					row.SetField(values[i], this.columnsToShow[index + i]);
				}
			}
			if (fields[11].Length > 0)
			{
				string predeploymentFlag = DataFormat.FormatYesNoFlag(fields[11]);
				row.SetField(predeploymentFlag, DataColumn.PredeploymentFlag);
			}
			row.SetField(fields[12].TrimStart(new char[]{ '#' }), DataColumn.Error);
		}

		private void ImportTimedEventRecord(string[] fields)
		{
			string errorMsg;
			if (!MessageIsFromExpectedTransmitter(fields, out errorMsg))
			{
				return;
			}
			uint groupStartTime = 0;
			// A timed event has one moment in field 8, used as both the start and the end.
			if ((fields[8].Length > 0) && (fields[8] != "?"))
			{
				try
				{
					groupStartTime = uint.Parse(fields[8], CultureInfo.InvariantCulture);
				}
				catch
				{
				}
			}
			ReportRowDetailed row = new ReportRowDetailed(groupStartTime, groupStartTime);
			this.messageRows.Add(row);
			this.ImportMessageReceiveInfo(fields, row, errorMsg);
			if (groupStartTime > 0)
			{
				int result;
				// A failed parse leaves 0 as the event type. Only trap-trigger and release types
				// write a time column; any other type writes nothing.
				int.TryParse(fields[9], NumberStyles.Any, CultureInfo.InvariantCulture, out result);
				DataFormat.TimedEventTypes eventType = (DataFormat.TimedEventTypes)result;
				if (eventType != DataFormat.TimedEventTypes.TrapTriggerTime)
				{
					if (eventType == DataFormat.TimedEventTypes.ReleaseTime)
					{
						row.SetField(DataFormat.FormatTimeString(groupStartTime), DataColumn.ReleaseTime);
					}
				}
				else
				{
					row.SetField(DataFormat.FormatTimeString(groupStartTime), DataColumn.TrapTriggerTime);
				}
			}
			if (fields[10].Length > 0)
			{
				string predeploymentFlag = DataFormat.FormatYesNoFlag(fields[10]);
				row.SetField(predeploymentFlag, DataColumn.PredeploymentFlag);
			}
			row.SetField(fields[11].TrimStart(new char[]{ '#' }), DataColumn.Error);
		}

	    private delegate void AddRecordSetDelegate(string recordSet);

	    private enum ReadFromDiskResult
        {
            OK,
            ReadError,
            WrongDataSource,
            UnknownError
        }

	    public delegate void ReportCallback(Report report, IAsyncResult asyncResult);

	    public enum WriteResult
        {
            Ok,
            /// <summary>
            /// Success is an alias of Ok with the same value, so the two compare equal.
            /// </summary>
            Success = Ok,
            BadPath,
            FileInUse,
            NoPermission,
            UnknownError,
            DeleteError,
            AppendError
        }

	    private delegate Report.WriteResult WriteToDiskDelegate(string directory, ReportFileMode mode);

		/// <summary>
		/// Sets the flag before waiting, then blocks the calling thread with no timeout until
		/// safeToAbort is signaled.
		/// </summary>
		public void AbortAsync()
		{
			this.aborted = true;
			this.safeToAbort.WaitOne();
		}
	}
}
