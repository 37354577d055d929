/*
 * Converts report rows of GPS fixes into observation objects, batches them, and posts them as JSON
 * to the Smart Integrate REST endpoint. ProcessLocations walks the rows once and tracks the
 * nearest mortality and low-voltage readings before and after each row. DetermineFlag then picks
 * one of those readings for each successful GPS fix. ConvertStringToSignedCoordinate turns
 * hemisphere-suffixed coordinates into signed numbers, and the nested observation classes shape
 * the JSON. Empty strings become nulls, and the serializer omits nulls.
 */
using System;
using System.IO;
using System.Net;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using Zennetia.Tdc.Reports;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Zennetia.Utils;

namespace Zennetia.Tdc
{
	class SmartIntegrateApi
	{
		/// <summary>
		/// The 'T' and 'Z' are quoted literals, so formatting adds no offset and converts nothing;
		/// the DateTime is printed as it is.
		/// </summary>
		private const string SmartIntegrateDateFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";  // Use the format for Json written by Newtonsoft

		/// <summary>
		/// The class holds only static members, so it is never instantiated.
		/// </summary>
		private SmartIntegrateApi()
		{
		}

		/// <summary>
		/// Version-1 location shape: x carries longitude and y carries latitude, so the constructor
		/// swaps the argument order on purpose.
		/// </summary>
		[System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
		private class ERCoordinatesV1
		{
			public readonly double x;
			public readonly double y;
			public readonly Nullable<double> hdop;
			public ERCoordinatesV1(double lat, double lon, Nullable<double> hdop)
			{
				x = lon;
				y = lat;
				this.hdop = hdop;
			}
		}

		[System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
		private class ERAdditionalDataV1
		{
			public readonly Nullable<bool> mortality;
			public readonly Nullable<bool> low_voltage;
			public readonly Nullable<double> hdop;
			public readonly string horizontal_error;
			public readonly string satellite_count;
			public readonly Nullable<double> frequency;
			public ERAdditionalDataV1(Nullable<bool> mortality, Nullable<bool> low_voltage, Nullable<double> hdop, string horizontal_error, string satellite_count, Nullable<double> frequency)
			{
				this.mortality = mortality;
				this.low_voltage = low_voltage;
				this.hdop = hdop;
				this.horizontal_error = horizontal_error;
				this.satellite_count = satellite_count;
				this.frequency = frequency;
			}
		}

		[System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
		private class ERSourceAdditionalV1
		{
			public readonly Nullable<double> frequency;
			public ERSourceAdditionalV1(Nullable<double> frequency)
			{
				this.frequency = frequency;
			}
		}	// Class ERSourceAdditionalV1

		/// <summary>
		/// Version-1 observation. Its parsing rules match ERObservationV2, but it nests hdop in
		/// both location and additional.
		/// </summary>
		[System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
		private class ERObservationV1
		{
			public readonly string device_id;
			public readonly string name;
			public readonly string type;
			public readonly string recorded_at;
			public readonly ERCoordinatesV1 location;
			public readonly ERAdditionalDataV1 additional;

			public ERObservationV1(double lat, double lon, string recorded_at, string device_id, string name, string type, string vhfFrequency, Nullable<bool> mortality, Nullable<bool> low_voltage, string hdop, string horizontal_error, string satellite_count)
			{
				// TryParse fails on null, empty or non-numeric text, so hdop stays null and is
				// left out of the JSON.
				Nullable<double> tempHdop = null;
				double dblValue;
				if (double.TryParse(hdop, NumberStyles.Any, CultureInfo.InvariantCulture, out dblValue))
					tempHdop = dblValue;
				this.location = new ERCoordinatesV1(lat, lon, tempHdop);
				this.recorded_at = SetToNullIfEmpty(recorded_at);
				this.device_id = SetToNullIfEmpty(device_id);
				this.name = SetToNullIfEmpty(name);
				this.type = SetToNullIfEmpty(type);
				dblValue = 0;
				Nullable<double> tempVhfFrequency = null;
				// Only frequencies from 100 up to but not including 300 are kept. For example,
				// "150.125" gives 150.125, while "99", "300", "?" or "" give null.
				if (vhfFrequency != null && vhfFrequency.Length > 0 && vhfFrequency != "?" &&
						double.TryParse(vhfFrequency, NumberStyles.Any, CultureInfo.InvariantCulture, out dblValue) && dblValue >= 100 && dblValue < 300)
				{
					tempVhfFrequency = dblValue;
				}
				this.additional = new ERAdditionalDataV1(mortality, low_voltage, tempHdop, SetToNullIfEmpty(horizontal_error), SetToNullIfEmpty(satellite_count), tempVhfFrequency);
			}	// End constructor

			/// <summary>
			/// Maps "" to null so the field is dropped by NullValueHandling.Ignore. Null and
			/// non-empty values pass through unchanged.
			/// </summary>
			private static string SetToNullIfEmpty(string value)
			{
				if (value != null && value.Length == 0)
					value = null;
				return value;
			}
		}	// Class ERObservationV1

		[System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
		private class ERCoordinatesV2
		{
			public readonly double lat;
			public readonly double lon;
			public ERCoordinatesV2(double lat, double lon)
			{
				this.lat = lat;
				this.lon = lon;
			}
		}

		[System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
		private class ERAdditionalDataV2
		{
			public readonly Nullable<bool> mortality;
			public readonly Nullable<bool> low_voltage;
			public readonly Nullable<double> hdop;
			public readonly string horizontal_error;
			public readonly string satellite_count;
			public readonly Nullable<double> frequency;
			public readonly string observation_type;
			public ERAdditionalDataV2(Nullable<bool> mortality, Nullable<bool> low_voltage, Nullable<double> hdop, string horizontal_error, string satellite_count, Nullable<double> frequency, string observation_type)
			{
				this.mortality = mortality;
				this.low_voltage = low_voltage;
				this.hdop = hdop;
				this.horizontal_error = horizontal_error;
				this.satellite_count = satellite_count;
				this.frequency = frequency;
				this.observation_type = observation_type;
			}
		}

		/// <summary>
		/// Observation shape that ProcessLocations serializes. The public field names become the
		/// JSON property names, so renaming a field changes the payload.
		/// </summary>
		[System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
		private class ERObservationV2
		{
			public readonly string source;
			public readonly string source_name;
			public readonly string subject_type;
			public readonly string recorded_at;
			public readonly ERCoordinatesV2 location;
			public readonly ERAdditionalDataV2 additional;

			public ERObservationV2(double lat, double lon, string recorded_at, string source, string source_name, string subject_type, string vhfFrequency, Nullable<bool> mortality, Nullable<bool> low_voltage, string hdop, string horizontal_error, string satellite_count, string observation_type)
			{
				Nullable<double> tempHdop = null;
				double dblValue;
				// Same hdop and frequency rules as ERObservationV1, but the location here holds
				// plain lat/lon with no hdop.
				if (double.TryParse(hdop, NumberStyles.Any, CultureInfo.InvariantCulture, out dblValue))
					tempHdop = dblValue;
				this.location = new ERCoordinatesV2(lat, lon);
				this.recorded_at = SetToNullIfEmpty(recorded_at);
				this.source = SetToNullIfEmpty(source);
				this.source_name = SetToNullIfEmpty(source_name);
				this.subject_type = SetToNullIfEmpty(subject_type);
				dblValue = 0;
				Nullable<double> tempVhfFrequency = null;
				if (vhfFrequency != null && vhfFrequency.Length > 0 && vhfFrequency != "?" &&
						double.TryParse(vhfFrequency, NumberStyles.Any, CultureInfo.InvariantCulture, out dblValue) && dblValue >= 100 && dblValue < 300)
				{
					tempVhfFrequency = dblValue;
				}
				this.additional = new ERAdditionalDataV2(mortality, low_voltage, tempHdop, SetToNullIfEmpty(horizontal_error), SetToNullIfEmpty(satellite_count), tempVhfFrequency, observation_type);
			}	// End constructor

			private static string SetToNullIfEmpty(string value)
			{
				if (value != null && value.Length == 0)
					value = null;
				return value;
			}
		}	// Class ERObservationV2

		/// <summary>
		/// Strips a hemisphere suffix and prefixes "-" for the negative one. For example, "12.5S"
		/// becomes "-12.5" and "30.1E" becomes "30.1". Text without either suffix is returned
		/// unchanged, and a null input throws.
		/// </summary>
		private static string ConvertStringToSignedCoordinate(string coordinateString, string positiveSuffix, string negativeSuffix)
		{
			if (coordinateString.EndsWith(positiveSuffix)) {
				coordinateString = coordinateString.Substring(0, coordinateString.Length - positiveSuffix.Length);
			} else if (coordinateString.EndsWith(negativeSuffix)) {
				if (coordinateString.EndsWith(negativeSuffix))
					coordinateString = "-" + coordinateString;
				coordinateString = coordinateString.Substring(0, coordinateString.Length - negativeSuffix.Length);
			}
			if (coordinateString.Length > 0) {
				double temp;
				double.TryParse(coordinateString, NumberStyles.Any, CultureInfo.InvariantCulture, out temp);
			}
			return coordinateString;
		}

		/// <summary>
		/// Picks the reading nearest in time to the fix, as long as it lies within 12 hours (43200
		/// s). The earlier reading wins only when strictly closer, so ties go to the later one.
		/// Example: last at 1000, next at 5000, fix at 2000 gives diffs 1000 and 3000, so lastValue
		/// is returned. Both more than 12 hours away gives null. A time of 0 or uint.MaxValue is
		/// far from any real fix time, so it is in effect never chosen.
		/// </summary>
		private static Nullable<bool> DetermineFlag(uint lastTime, bool lastValue, uint nextTime, bool nextValue, uint gpsFixTime)
		{
			Nullable<bool> value = null;
			uint lastTimeDiff = Math.Max(lastTime, gpsFixTime) - Math.Min(lastTime, gpsFixTime);
			uint nextTimeDiff = Math.Max(nextTime, gpsFixTime) - Math.Min(nextTime, gpsFixTime);
			if (lastTimeDiff < nextTimeDiff && lastTimeDiff < 12 * 60 * 60)
				value = lastValue;
			else if (nextTimeDiff < 12 * 60 * 60)
				value = nextValue;
			return value;
		}

		/// <summary>
		/// Returns the message of the most recent failure, or an empty string if every upload
		/// succeeded. A failed upload does not stop the remaining batches.
		/// </summary>
		public static string ProcessLocations(string apiKey, string manufacturerId, string subjectName, string vhf, List<ReportRow> reportRows)
		{
			string errorMessage = string.Empty;
			// The log file is created only when something is appended, on an upload failure or an
			// unexpected exception.
			string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "EarthRangerErr-" + DateTime.UtcNow.ToString("yyyyMMdd_hhmmss_fff") + ".txt");
			try {
				List<ERObservationV2> ERObservationReport = new List<ERObservationV2>();
				//-------------------------------------------------------------------------------------------------------
				// Smart Integrate
				//-------------------------------------------------------------------------------------------------------
				string[] SuccessGPSFixStatuses = new string[] { "Succeeded", "Succeeded (3D)", "Succeeded (2D)", "Resolved QFP" };
				const string SuccessAcquisitionText = "Yes";
				// Each flag keeps a bracket of readings: the last reading before the current row
				// and the next reading at or after it. The index records where the forward scan
				// stopped, so a rescan happens only after the loop moves past that row.
				int nextMortalityRowIndex = -1;
				bool lastMortalityValue = false;
				bool nextMortalityValue = false;
				uint lastMortalityTime = 0;
				uint nextMortalityTime = 0;
				int nextLowVoltageRowIndex = -1;
				bool lastLowVoltageValue = false;
				bool nextLowVoltageValue = false;
				uint lastLowVoltageTime = 0;
				uint nextLowVoltageTime = 0;

				for (int row = 0; row < reportRows.Count; row++) {
					// On passing the bracket, the old "next" becomes "last" and a forward scan
					// finds the next row with a non-empty value and a nonzero acquisition time.
					// Rows with a value but no time are skipped.
					if (row > nextMortalityRowIndex) {
						lastMortalityTime = nextMortalityTime;
						lastMortalityValue = nextMortalityValue;
						int nextRow = row;
						for (; nextRow < reportRows.Count; nextRow++) {
							string val = reportRows[nextRow].GetField(DataColumn.Mortality);
							// A "Reset" or "NA" value ends the scan with time 0. Once it becomes
							// "last", its time of 0 keeps it from ever being chosen, so flags
							// before it are not carried past it.
							if (val.StartsWith("Reset", StringComparison.OrdinalIgnoreCase) || val.StartsWith("NA", StringComparison.OrdinalIgnoreCase)) {
								nextMortalityTime = 0;
								nextMortalityValue = false;
								break;
							}
							if (val.Length > 0) {
								if (reportRows[nextRow].AcquisitionStop > 0 || reportRows[nextRow].AcquisitionStart > 0) {
									nextMortalityTime = reportRows[nextRow].AcquisitionStop > 0 ? reportRows[nextRow].AcquisitionStop : reportRows[nextRow].AcquisitionStart;
									nextMortalityValue = val.StartsWith(SuccessAcquisitionText, StringComparison.OrdinalIgnoreCase);
									break;
								}
							}
						}
						nextMortalityRowIndex = nextRow;
						// No further reading exists, so uint.MaxValue keeps DetermineFlag from
						// choosing "next".
						if (nextRow == reportRows.Count) {
							nextMortalityTime = uint.MaxValue;
							nextMortalityValue = false;
						}
					}	// if(row > nextMortalityRowIndex)
					// Same bracket scan for low voltage, except no Reset/NA value cuts it short.
					if (row > nextLowVoltageRowIndex) {
						lastLowVoltageTime = nextLowVoltageTime;
						lastLowVoltageValue = nextLowVoltageValue;
						int nextRow = row;
						for (; nextRow < reportRows.Count; nextRow++) {
							string val = reportRows[nextRow].GetField(DataColumn.LowVoltage);
							if (val.Length > 0) {
								if (reportRows[nextRow].AcquisitionStop > 0 || reportRows[nextRow].AcquisitionStart > 0) {
									nextLowVoltageTime = reportRows[nextRow].AcquisitionStop > 0 ? reportRows[nextRow].AcquisitionStop : reportRows[nextRow].AcquisitionStart;
									nextLowVoltageValue = val.StartsWith(SuccessAcquisitionText, StringComparison.OrdinalIgnoreCase);
									break;
								}
							}
						}
						nextLowVoltageRowIndex = nextRow;
						if (nextRow == reportRows.Count) {
							nextLowVoltageTime = uint.MaxValue;
							nextLowVoltageValue = false;
						}
					}	// if(row > nextLowVoltageRowIndex)
					string status = reportRows[row].GetField(DataColumn.GpsFixAttempt);
					// The status must match one of these strings exactly, case included.
					if (Array.IndexOf(SuccessGPSFixStatuses, status) != -1) {
						ReportRow ratt = reportRows[row];
						// The fix time is taken from AcquisitionStop first, then from the parsed
						// GpsFixTime, then from AcquisitionStart. A row whose result is still 0 is
						// skipped.
						uint gpsLoc = ratt.AcquisitionStop;

						// If AcquisitionStop is not set, fall back to the GPS Fix Time
						if (gpsLoc == 0) {
							try {
								// A GpsFixTime not in "yyyy.MM.dd HH:mm:ss" form throws, and the
								// catch leaves gpsLoc at 0 so AcquisitionStart is tried next.
								gpsLoc = UnixTime.ConvertDateTimeEx(DateTime.ParseExact(ratt.GetField(DataColumn.GpsFixTime), "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
							} catch (Exception) {
							}
						}
						if (gpsLoc == 0)
							gpsLoc = ratt.AcquisitionStart;
						if (gpsLoc > 0) {
							string tempLatitude = ConvertStringToSignedCoordinate(ratt.GetField(DataColumn.GpsLatitude), "N", "S");
							string tempLongitude = ConvertStringToSignedCoordinate(ratt.GetField(DataColumn.GpsLongitude), "E", "W");
							double latitude, longitude;
							// Rows with an empty or non-numeric latitude or longitude are dropped
							// without any error being recorded.
							if (tempLatitude.Length > 0 && tempLongitude.Length > 0 &&
										double.TryParse(tempLatitude, NumberStyles.Any, CultureInfo.InvariantCulture, out latitude) &&
										double.TryParse(tempLongitude, NumberStyles.Any, CultureInfo.InvariantCulture, out longitude)) {
								Nullable<bool> mortality = DetermineFlag(lastMortalityTime, lastMortalityValue, nextMortalityTime, nextMortalityValue, gpsLoc);
								Nullable<bool> lowVoltage = DetermineFlag(lastLowVoltageTime, lastLowVoltageValue, nextLowVoltageTime, nextLowVoltageValue, gpsLoc);
								// The manufacturerId becomes source, subjectName becomes
								// source_name, and the GPS fix status is sent as observation_type.
								// The same vhf string is applied to every row.
								ERObservationReport.Add(new ERObservationV2(latitude, longitude, UnixTime.ConvertUnixTimeEx(gpsLoc).ToString(SmartIntegrateDateFormat, CultureInfo.InvariantCulture), manufacturerId, subjectName, "tracking_device",
								vhf, mortality, lowVoltage, ratt.GetField(DataColumn.GpsPosDilution), ratt.GetField(DataColumn.GpsHorizontalErrorEstimate), ratt.GetField(DataColumn.GpsSatCount), ratt.GetField(DataColumn.GpsFixAttempt)));
							}
						}
					}	// if(Array.IndexOf(SuccessGPSFixStatuses, status) != -1)
					// At most one observation is added per row, so batches never exceed 500. The
					// final row flushes any remainder, and an empty remainder sends nothing.
					if (ERObservationReport.Count >= 500 || (row + 1 == reportRows.Count && ERObservationReport.Count > 0)) {
						//-------------------------------------------------------------------------------------------------------
						// Send data to Smart Integrate Cloud using REST API
						//-------------------------------------------------------------------------------------------------------
						using (WebClient webClient = new WebClient()) {
							webClient.Headers.Add("apikey: " + apiKey);
							webClient.Headers.Add("Accept: application/json");
							webClient.Headers.Add("Content-Disposition: attachment; filename={}");
							webClient.Headers.Add("Content-Type: application/json");
							string webQueryApi = AppSettings.SmartIntegrateApiUrl;
							JsonSerializerSettings jsonSettings = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };		// No point sending null values
							string json = JsonConvert.SerializeObject(ERObservationReport, jsonSettings);
							try {
								// UploadString sends a POST by default. A failed batch's JSON is
								// appended to the log file, and only the latest error message is
								// kept.
								webClient.UploadString(webQueryApi, json);
							} catch (Exception ex) {
								File.AppendAllText(logFile, json);
								errorMessage = ex.Message;
							}
						}
						// The batch is cleared whether or not the upload succeeded, so a failed
						// batch is not retried and is kept only in the log file.
						ERObservationReport.Clear();
					}
				}	// for(int row=0; row<reportRows.Count; row++)
			} catch (Exception ex) {
				// Any other exception ends processing of the remaining rows. Its message and the
				// row count are logged and returned.
				File.AppendAllText(logFile, ex.Message + reportRows.Count);
				errorMessage = ex.Message;
			}
			return errorMessage;
		}	// Function ProcessLocations
	}	// Class SmartIntegrateApi
}	// Namespace
