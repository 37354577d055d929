/*
 * Turns collar report rows into location observations and posts them as one JSON array to a remote
 * sensor API, returning an error message or an empty string. ProcessLocations makes a single pass
 * over the rows. For mortality and low-voltage it keeps the nearest timestamped reading before and
 * after the current row. Each row with an accepted GPS fix becomes an ERObservation, with
 * coordinates from ConvertStringToSignedCoordinate and flags from DetermineFlag. The nested ER
 * classes only shape the JSON: their field names become property names, and null fields are left
 * out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Newtonsoft.Json;
using Zennetia.Tdc.Reports;
using Zennetia.Utils;

namespace Zennetia.Tdc
{
  class EarthRanger
  {
    /// <summary>
    /// Produces text such as yyyy-MM-ddTHH:mm:ssZ, with T and Z as literal characters.
    /// </summary>
    const string ErDateFormat = @"yyyy-MM-dd'T'HH:mm:ss'Z'";

    /// <summary>
    /// The private constructor means outside code cannot create an instance, so the class is used
    /// only through its static members.
    /// </summary>
    EarthRanger()
    {
    }

    /// <summary>
    /// A trailing positive suffix is removed, and a trailing negative suffix is replaced by a
    /// leading minus sign. For example, "12.5S" becomes "-12.5" and "30.1E" becomes "30.1". Text
    /// with neither suffix comes back unchanged, and empty input stays empty, which the caller
    /// rejects.
    /// </summary>
    private static string ConvertStringToSignedCoordinate(string coordinateString, string positiveSuffix, string negativeSuffix)
    {
      if (coordinateString.EndsWith(positiveSuffix))
        coordinateString = coordinateString.Substring(0, coordinateString.Length - positiveSuffix.Length);
      else if (coordinateString.EndsWith(negativeSuffix))
      {
        if (coordinateString.EndsWith(negativeSuffix))
          coordinateString = "-" + coordinateString;
        coordinateString = coordinateString.Substring(0, coordinateString.Length - negativeSuffix.Length);
      }

      if (coordinateString.Length > 0)
      {
        double dummy;
        double.TryParse(coordinateString, NumberStyles.Any, CultureInfo.InvariantCulture, out dummy);
      }

      return coordinateString;
    }

    /// <summary>
    /// Picks whichever status reading lies nearer in time to the fix, but only if it is within 12
    /// hours (43200 seconds); otherwise it returns null. Example: last reading at 1000, next at
    /// 5000, fix at 2000 gives deltas of 1000 and 3000, so the last value wins. Equal deltas choose
    /// the next value.
    /// </summary>
    private static bool? DetermineFlag(uint lastTime, bool lastValue, uint nextTime, bool nextValue, uint gpsFixTime)
    {
      bool? result = null;
      // Subtracting the smaller value from the larger gives the absolute gap without unsigned
      // wraparound.
      uint lastDelta = Math.Max(lastTime, gpsFixTime) - Math.Min(lastTime, gpsFixTime);
      uint nextDelta = Math.Max(nextTime, gpsFixTime) - Math.Min(nextTime, gpsFixTime);
      // If lastDelta is smaller but is 12 hours or more, nextDelta is larger still, so the else
      // branch also fails and the result is null.
      if (lastDelta < nextDelta && lastDelta < 60 * 60 * 12)
        result = lastValue;
      else if (nextDelta < 60 * 60 * 12)
        result = nextValue;
      return result;
    }

    private class ERCoordinates
    {
      public readonly double lat;
      public readonly double lon;
      public ERCoordinates(double lat, double lon)
      {
        this.lat = lat;
        this.lon = lon;
      }
    }

    private class ERAdditionalData
    {
      public readonly bool? mortality;
      public readonly bool? low_voltage;
      public readonly string hdop;
      public readonly string horizontal_error;
      public readonly string satellite_count;
      public ERAdditionalData(bool? mortality, bool? low_voltage, string hdop, string horizontal_error, string satellite_count)
      {
        this.mortality = mortality;
        this.low_voltage = low_voltage;
        this.hdop = hdop;
        this.horizontal_error = horizontal_error;
        this.satellite_count = satellite_count;
      }
    }

    private class ERSourceAdditional
    {
      public readonly double? frequency;
      public ERSourceAdditional(double? frequency)
      {
        this.frequency = frequency;
      }
    }

    /// <summary>
    /// Field names are serialized as-is and form the JSON property names of each observation.
    /// </summary>
    private class ERObservation
    {
      public readonly ERCoordinates location;
      public readonly string recorded_at;
      public readonly string manufacturer_id;
      public readonly string subject_name;
      public readonly string source_type;
      public readonly ERSourceAdditional source_additional;
      public readonly ERAdditionalData additional;
      public ERObservation(double lat, double lon, string recorded_at, string manufacturer_id,
        string subject_name, string source_type, string vhfFrequency, bool? mortality, bool? low_voltage,
        string hdop, string horizontal_error, string satellite_count)
      {
        this.location = new ERCoordinates(lat, lon);
        this.recorded_at = SetToNullIfEmpty(recorded_at);
        this.manufacturer_id = SetToNullIfEmpty(manufacturer_id);
        this.subject_name = SetToNullIfEmpty(subject_name);
        this.source_type = SetToNullIfEmpty(source_type);

        double vhfFreq = 0;
        // The frequency is kept only when it parses to a value from 100 up to but not including
        // 300. Otherwise source_additional stays null and is left out of the JSON.
        if (vhfFrequency != null && vhfFrequency.Length > 0 && vhfFrequency != "?" && double.TryParse(vhfFrequency, NumberStyles.Any, CultureInfo.InvariantCulture, out vhfFreq) && vhfFreq >= 100 && vhfFreq < 300)
          this.source_additional = new ERSourceAdditional(vhfFreq);
        
        this.additional = new ERAdditionalData(mortality, low_voltage, SetToNullIfEmpty(hdop), SetToNullIfEmpty(horizontal_error),
          SetToNullIfEmpty(satellite_count));
      }
      /// <summary>
      /// Turning empty strings into null lets the serializer drop them, because nulls are ignored.
      /// </summary>
      private static string SetToNullIfEmpty(string value)
      {
        if (value != null && value.Length == 0)
          value = null;
        return value;
      }
    }

    /// <summary>
    /// Returns an empty string on success, or the message of the first exception caught. Subject,
    /// manufacturer and VHF values are copied into every observation.
    /// </summary>
    public static string ProcessLocations(string token, string site, string manufacturerId, string subjectName,  string vhf, List<ReportRow> reportRows)
    {
      string msg = string.Empty;
      try
      {
        var observations = new List<ERObservation>();
        // Array.IndexOf compares exactly, so a different case or extra text excludes the row.
        string[] gpsStatusesForLocation = new string[] { "Succeeded", "Succeeded (3D)", "Succeeded (2D)", "Resolved QFP" };
        // Starting at -1 makes the first row trigger a forward search.
        int lastMortalityChange = -1;
        bool lastMortalityValue = false;
        bool nextMortalityValue = false;
        uint lastMortalityTime = 0;
        uint nextMortalityTime = 0;
        int lastBatteryChange = -1;
        bool lastBatteryValue = false;
        bool nextBatteryValue = false;
        uint lastBatteryTime = 0;
        uint nextBatteryTime = 0;

        for (int i = 0; i < reportRows.Count; i++)
        {
          // Once i passes the row that supplied the previous "next" reading, that reading becomes
          // "last" and the search looks ahead from i for the following one. This keeps each row
          // between two readings without rescanning every time.
          if (i > lastMortalityChange)
          {
            lastMortalityValue = nextMortalityValue;
            lastMortalityTime = nextMortalityTime;
            int j = i;
            for (; j < reportRows.Count; j++)
            {
              string mortalityString = reportRows[j].GetField(DataColumn.Mortality);
              // A Reset or NA row ends the search with a false reading at time 0. DetermineFlag
              // then treats this reading as far from any real fix time.
              if (mortalityString.StartsWith("Reset", StringComparison.OrdinalIgnoreCase) || mortalityString.StartsWith("NA", StringComparison.OrdinalIgnoreCase))
              {
                nextMortalityTime = 0;
                nextMortalityValue = false;
                break;
              }
              if (mortalityString.Length > 0)
              {
                // Rows that have status text but no acquisition time cannot be placed in time, so
                // the search skips them.
                if (reportRows[j].AcquisitionStop > 0 || reportRows[j].AcquisitionStart > 0)
                {
                  nextMortalityTime = reportRows[j].AcquisitionStop > 0 ? reportRows[j].AcquisitionStop : reportRows[j].AcquisitionStart;
                  nextMortalityValue = mortalityString.StartsWith("Yes", StringComparison.OrdinalIgnoreCase);
                  break;
                }
              }
            }
            lastMortalityChange = j;
            // When no later reading exists, UInt32.MaxValue puts the next reading out of reach, so
            // only the last reading can apply.
            if (j == reportRows.Count)
            {
              nextMortalityTime = UInt32.MaxValue;
              nextMortalityValue = false;
            }
          }

          // Works the same way as the mortality search, except that no value ends the search
          // early.
          if (i > lastBatteryChange)
          {
            lastBatteryValue = nextBatteryValue;
            lastBatteryTime = nextBatteryTime;
            int j = i;
            for (; j < reportRows.Count; j++)
            {
              string lowBatteryString = reportRows[j].GetField(DataColumn.LowVoltage);
              if (lowBatteryString.Length > 0)
              {
                if (reportRows[j].AcquisitionStop > 0 || reportRows[j].AcquisitionStart > 0)
                {
                  nextBatteryTime = reportRows[j].AcquisitionStop > 0 ? reportRows[j].AcquisitionStop : reportRows[j].AcquisitionStart;
                  nextBatteryValue = lowBatteryString.StartsWith("Yes", StringComparison.OrdinalIgnoreCase);
                  break;
                }
              }
            }
            lastBatteryChange = j;
            if (j == reportRows.Count)
            {
              nextBatteryTime = UInt32.MaxValue;
              nextBatteryValue = false;
            }
          }

          string gpsStatus = reportRows[i].GetField(DataColumn.GpsFixAttempt);
          if (Array.IndexOf(gpsStatusesForLocation, gpsStatus) != -1)
          {
            ReportRow row = reportRows[i];
            // Time precedence: AcquisitionStop first, then the parsed GPS fix time, then
            // AcquisitionStart.
            uint time = row.AcquisitionStop;
            if (time == 0)
            {
              try
              {
                // A missing or malformed fix time throws, and the empty catch leaves time at 0 so
                // that the fallback is used.
                time = UnixTime.ConvertDateTimeEx(DateTime.ParseExact(row.GetField(DataColumn.GpsFixTime), "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
              }
              catch
              {
              }
            }

            if (time == 0)
              time = row.AcquisitionStart;
            // Rows with no usable time produce no observation.
            if (time > 0)
            {
              var tsGpsLatitude = ConvertStringToSignedCoordinate(row.GetField(DataColumn.GpsLatitude), "N", "S");
              var tsGpsLongitude = ConvertStringToSignedCoordinate(row.GetField(DataColumn.GpsLongitude), "E", "W");
              double latitude, longitude;
              // Both coordinates must be non-empty and parse as invariant-culture numbers;
              // otherwise the row is skipped.
              if (tsGpsLatitude.Length > 0 && tsGpsLongitude.Length > 0 && double.TryParse(tsGpsLatitude, NumberStyles.Any, CultureInfo.InvariantCulture, out latitude) && double.TryParse(tsGpsLongitude, NumberStyles.Any, CultureInfo.InvariantCulture, out longitude))
              {
                bool? mortalityFlag = DetermineFlag(lastMortalityTime, lastMortalityValue, nextMortalityTime, nextMortalityValue, time);
                bool? lowBatteryFlag = DetermineFlag(lastBatteryTime, lastBatteryValue, nextBatteryTime, nextBatteryValue, time);
                observations.Add(new ERObservation(latitude, longitude, UnixTime.ConvertUnixTimeEx(time).ToString(ErDateFormat, CultureInfo.InvariantCulture),
                  manufacturerId, subjectName, @"tracking_device", vhf, mortalityFlag, lowBatteryFlag, row.GetField(DataColumn.GpsPosDilution), row.GetField(DataColumn.GpsHorizontalErrorEstimate),
                  row.GetField(DataColumn.GpsSatCount)));
              }
            }
          }
        }

        using (var pc = new WebClient())
        {
          pc.Headers.Add(@"Authorization: Bearer " + token);
          pc.Headers.Add(@"Accept: application/json");
          pc.Headers.Add(@"Content-Disposition: attachment; filename={}");
          pc.Headers.Add(@"Content-Type: application/json");
          // The site value is used as the host's subdomain.
          string uri = @"https://" + site + @".pamdas.org/api/v1.0/sensors/generic/zennetia-collars/status";
          var settings = new JsonSerializerSettings();
          // Null fields, such as an absent frequency or empty strings turned to null, are left out
          // of the payload.
          settings.NullValueHandling = NullValueHandling.Ignore;
          // If no rows qualify, the list serializes as an empty JSON array and is still sent.
          string data = JsonConvert.SerializeObject(observations, settings);
          try
          {
            // UploadString with a URI and a body sends a POST request.
            pc.UploadString(uri, data);
          }
          catch (Exception ex)
          {
            // The exception message becomes the return value, so callers tell failure from success
            // by a non-empty string.
            msg = ex.Message;
          }
        }
      } 
      catch (Exception ex)
      {
        msg = ex.Message;
      }
      return msg;
    }
  }
}
