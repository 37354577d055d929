/*
 * Converts a latitude and longitude in degrees to Universal Transverse Mercator coordinates on a
 * chosen reference ellipsoid. LLtoUTM gets the ellipsoid's equatorial radius and eccentricity
 * squared from the GpsDatumClass table. It then picks the zone number, including the standard
 * exceptions, and the latitude band letter. Finally it evaluates the transverse Mercator series to
 * get easting and northing rounded to whole meters. Both classes hold only static members. The
 * datum table is indexed directly by the DatumTypes value, so the enum and the table must stay in
 * the same order.
 */
using System;
using System.Globalization;

namespace Zennetia.Tdc
{
	public class LatLonToUTMConverter
	{
		private const double DEGREES_TO_RADIANS = 0.017453292519943295;

		private const double RADIANS_TO_DEGREES = 57.29577951308232;

		/// <summary>
		/// Private so no instances exist; every member is static.
		/// </summary>
		private LatLonToUTMConverter()
		{
		}

		/// <summary>
		/// Scales linearly by 111123, with no dependence on latitude or direction; for example,
		/// 0.01 gives 1111.23.
		/// </summary>
		public static double DegreeDifferenceToMeterDistance(double degrees)
		{
			return 111123 * degrees;
		}

		/// <summary>
		/// Sets all three outputs on every path. The zone is the number followed by the band
		/// letter; for example, latitude 50 and longitude 10 give "32U". Latitude is not checked,
		/// so values outside the band table still produce numbers, but the letter becomes 'Z'.
		/// </summary>
		public static void LLtoUTM(GpsDatumClass.DatumTypes datumType, double latitude, double longitude, out int utmNorthing, out int utmEasting, out string utmZone)
		{
			double equatorialRadiusForType = GpsDatumClass.GetEquatorialRadiusForType(datumType);
			double eccentricitySquaredForType = GpsDatumClass.GetEccentricitySquaredForType(datumType);
			// UTM central-meridian scale factor; it multiplies both the easting and the northing
			// series.
			double scaleFactor = 0.9996;
			// Subtracts whole turns counted by integer truncation; for example, 190 gives 370 -
			// 360 - 180 = -170.
			double wrappedLongitude = longitude + 180 - (int)((longitude + 180) / 360) * 360 - 180;
			double latitudeRadians = latitude * DEGREES_TO_RADIANS;
			double longitudeRadians = wrappedLongitude * DEGREES_TO_RADIANS;
			// Six-degree zones are counted from -180. For example, longitude 10 gives 190 / 6 = 31
			// after truncation, plus 1, which is zone 32.
			int zoneNumber = (int)((wrappedLongitude + 180) / 6) + 1;
			// Standard UTM exception: inside this window, zone 32 is widened westward and
			// overrides the computed zone 31.
			if (latitude >= 56 && latitude < 64 && wrappedLongitude >= 3 && wrappedLongitude < 12)
			{
				zoneNumber = 32;
			}
			// Between 72 and 84 degrees north, the branches below allow only the odd zones 31, 33,
			// 35 and 37 over longitudes 0 to 42, with widths of 9 or 12 degrees.
			if (latitude >= 72 && latitude < 84)
			{
				if (wrappedLongitude >= 0 && wrappedLongitude < 9)
				{
					zoneNumber = 31;
				}
				else if (wrappedLongitude >= 9 && wrappedLongitude < 21)
				{
					zoneNumber = 33;
				}
				else if (wrappedLongitude >= 21 && wrappedLongitude < 33)
				{
					zoneNumber = 35;
				}
				else if (wrappedLongitude >= 33 && wrappedLongitude < 42)
				{
					zoneNumber = 37;
				}
			}
			// Uses the zone after any exception, 3 degrees east of its western edge; for example,
			// zone 32 gives 31 * 6 - 180 + 3 = 9 degrees.
			double centralMeridianRadians = ((zoneNumber - 1) * 6 - 180 + 3) * DEGREES_TO_RADIANS;
			// The invariant culture keeps the zone digits free of locale formatting.
			utmZone = string.Format(CultureInfo.InvariantCulture, "{0}{1}", zoneNumber, UTMLetterDesignator(latitude));
			// Second eccentricity squared, e'^2 = e^2 / (1 - e^2), used in the higher-order terms.
			double eccentricityPrimeSquared = eccentricitySquaredForType / (1 - eccentricitySquaredForType);
			// Radius of curvature in the prime vertical, a / sqrt(1 - e^2 sin^2 lat).
			double primeVerticalRadius = equatorialRadiusForType / Math.Sqrt(1 - eccentricitySquaredForType * Math.Pow(Math.Sin(latitudeRadians), 2));
			double tangentSquared = Math.Pow(Math.Tan(latitudeRadians), 2);
			double cosineTerm = eccentricityPrimeSquared * Math.Pow(Math.Cos(latitudeRadians), 2);
			// Longitude difference from the central meridian in radians, scaled by cos(lat); the
			// easting and northing series are powers of this value.
			double scaledLongitudeOffset = Math.Cos(latitudeRadians) * (longitudeRadians - centralMeridianRadians);
			// Meridian arc length from the equator to the latitude, as a four-term series in e^2;
			// it is negative for southern latitudes.
			double meridianArc = equatorialRadiusForType * ((1 - eccentricitySquaredForType / 4 - 3 * Math.Pow(eccentricitySquaredForType, 2) / 64 - 5 * Math.Pow(eccentricitySquaredForType, 3) / 256) * latitudeRadians - (3 * eccentricitySquaredForType / 8 + 3 * Math.Pow(eccentricitySquaredForType, 2) / 32 + 45 * Math.Pow(eccentricitySquaredForType, 3) / 1024) * Math.Sin(2 * latitudeRadians) + (15 * Math.Pow(eccentricitySquaredForType, 2) / 256 + 45 * Math.Pow(eccentricitySquaredForType, 3) / 1024) * Math.Sin(4 * latitudeRadians) - 35 * Math.Pow(eccentricitySquaredForType, 3) / 3072 * Math.Sin(6 * latitudeRadians));
			// Series up to the fifth power of the scaled offset. The added 500000 is the false
			// easting, so the central meridian maps to 500000 and points west of it stay positive.
			utmEasting = (int)Math.Round(scaleFactor * primeVerticalRadius * (scaledLongitudeOffset + (1 - tangentSquared + cosineTerm) * Math.Pow(scaledLongitudeOffset, 3) / 6 + (5 - 18 * tangentSquared + Math.Pow(tangentSquared, 2) + 72 * cosineTerm - 58 * eccentricityPrimeSquared) * Math.Pow(scaledLongitudeOffset, 5) / 120) + 500000);
			// Series up to the sixth power, added to the meridian arc; rounding happens before the
			// southern adjustment below.
			utmNorthing = (int)Math.Round(scaleFactor * (meridianArc + primeVerticalRadius * Math.Tan(latitudeRadians) * (Math.Pow(scaledLongitudeOffset, 2) / 2 + (5 - tangentSquared + 9 * cosineTerm + 4 * Math.Pow(cosineTerm, 2)) * Math.Pow(scaledLongitudeOffset, 4) / 24 + (61 - 58 * tangentSquared + Math.Pow(tangentSquared, 2) + 600 * cosineTerm - 330 * eccentricityPrimeSquared) * Math.Pow(scaledLongitudeOffset, 6) / 720)));
			// The southern hemisphere gets a 10000000 false northing so values stay positive; for
			// example, a raw -1000000 becomes 9000000.
			if (latitude < 0)
			{
				utmNorthing += 10000000;
			}
		}

		private static char UTMLetterDesignator(double latitude)
		{
			char result;
			if (84 >= latitude && latitude >= 72)
			{
				result = 'X';
			}
			else if (72 > latitude && latitude >= 64)
			{
				result = 'W';
			}
			else if (64 > latitude && latitude >= 56)
			{
				result = 'V';
			}
			else if (56 > latitude && latitude >= 48)
			{
				result = 'U';
			}
			else if (48 > latitude && latitude >= 40)
			{
				result = 'T';
			}
			else if (40 > latitude && latitude >= 32)
			{
				result = 'S';
			}
			else if (32 > latitude && latitude >= 24)
			{
				result = 'R';
			}
			else if (24 > latitude && latitude >= 16)
			{
				result = 'Q';
			}
			else if (16 > latitude && latitude >= 8)
			{
				result = 'P';
			}
			else if (8 > latitude && latitude >= 0)
			{
				result = 'N';
			}
			else if (0 > latitude && latitude >= -8)
			{
				result = 'M';
			}
			else if (-8 > latitude && latitude >= -16)
			{
				result = 'L';
			}
			else if (-16 > latitude && latitude >= -24)
			{
				result = 'K';
			}
			else if (-24 > latitude && latitude >= -32)
			{
				result = 'J';
			}
			else if (-32 > latitude && latitude >= -40)
			{
				result = 'H';
			}
			else if (-40 > latitude && latitude >= -48)
			{
				result = 'G';
			}
			else if (-48 > latitude && latitude >= -56)
			{
				result = 'F';
			}
			else if (-56 > latitude && latitude >= -64)
			{
				result = 'E';
			}
			else if (-64 > latitude && latitude >= -72)
			{
				result = 'D';
			}
			else if (-72 > latitude && latitude >= -80)
			{
				result = 'C';
			}
			else
			{
				result = 'Z';
			}
			return result;
		}
	}
	/// <summary>
	/// Static lookup of ellipsoid parameters by DatumTypes. Each getter casts the enum to int and
	/// indexes the table, so a value outside the enum's range throws IndexOutOfRangeException.
	/// </summary>
	public class GpsDatumClass
	{
		/// <summary>
		/// Immutable row: the fields are set only by the constructor and exposed only through
		/// getters.
		/// </summary>
		private class GpsDatumRow
		{
			private string name;

			private int equatorialRadius;

			private double eccentricitySquared;

			public string Name
			{
				get
				{
					return this.name;
				}
			}

			public int EquatorialRadius
			{
				get
				{
					return this.equatorialRadius;
				}
			}

			public double EccentricitySquared
			{
				get
				{
					return this.eccentricitySquared;
				}
			}

			public GpsDatumRow(string nameOfDatum, int radiusOfEquator, double squareOfEccentricity)
			{
				this.name = nameOfDatum;
				this.equatorialRadius = radiusOfEquator;
				this.eccentricitySquared = squareOfEccentricity;
			}
		}

		/// <summary>
		/// Member order is the table index, so a new member needs its row at the same position in
		/// allDatumRows.
		/// </summary>
		public enum DatumTypes
		{
			Airy,
			AustralianNational,
			Bessel1841,
			Bessel1841Nambia,
			Clarke1866,
			Clarke1880,
			Everest,
			Fischer1960Mercury,
			Fischer1968,
			GRS1967,
			GRS1980,
			Helmert1906,
			Hough,
			International,
			Krassovsky,
			ModifiedAiry,
			ModifiedEverest,
			ModifiedFischer1960,
			SouthAmerican1969,
			WGS60,
			WGS66,
			WGS72,
			WGS84
		}

		/// <summary>
		/// Built once; position i holds the name, equatorial radius in whole meters and
		/// eccentricity squared for enum value i.
		/// </summary>
		private static readonly GpsDatumClass.GpsDatumRow[] allDatumRows = new GpsDatumClass.GpsDatumRow[]
		{
			new GpsDatumClass.GpsDatumRow("Airy", 6377563, 0.00667054),
			new GpsDatumClass.GpsDatumRow("Australian National", 6378160, 0.006694542),
			new GpsDatumClass.GpsDatumRow("Bessel 1841", 6377397, 0.006674372),
			new GpsDatumClass.GpsDatumRow("Bessel 1841 (Nambia) ", 6377484, 0.006674372),
			new GpsDatumClass.GpsDatumRow("Clarke 1866", 6378206, 0.006768658),
			new GpsDatumClass.GpsDatumRow("Clarke 1880", 6378249, 0.006803511),
			new GpsDatumClass.GpsDatumRow("Everest", 6377276, 0.006637847),
			new GpsDatumClass.GpsDatumRow("Fischer 1960 (Mercury) ", 6378166, 0.006693422),
			new GpsDatumClass.GpsDatumRow("Fischer 1968", 6378150, 0.006693422),
			new GpsDatumClass.GpsDatumRow("GRS 1967", 6378160, 0.006694605),
			new GpsDatumClass.GpsDatumRow("GRS 1980", 6378137, 0.00669438),
			new GpsDatumClass.GpsDatumRow("Helmert 1906", 6378200, 0.006693422),
			new GpsDatumClass.GpsDatumRow("Hough", 6378270, 0.00672267),
			new GpsDatumClass.GpsDatumRow("International", 6378388, 0.00672267),
			new GpsDatumClass.GpsDatumRow("Krassovsky", 6378245, 0.006693422),
			new GpsDatumClass.GpsDatumRow("Modified Airy", 6377340, 0.00667054),
			new GpsDatumClass.GpsDatumRow("Modified Everest", 6377304, 0.006637847),
			new GpsDatumClass.GpsDatumRow("Modified Fischer 1960", 6378155, 0.006693422),
			new GpsDatumClass.GpsDatumRow("South American 1969", 6378160, 0.006694542),
			new GpsDatumClass.GpsDatumRow("WGS-60", 6378165, 0.006693422),
			new GpsDatumClass.GpsDatumRow("WGS-66", 6378145, 0.006694542),
			new GpsDatumClass.GpsDatumRow("WGS-72", 6378135, 0.006694318),
			new GpsDatumClass.GpsDatumRow("WGS-84 (Default)", 6378137, 0.00669438)
		};

		/// <summary>
		/// Private so no instances exist; all lookups are static.
		/// </summary>
		private GpsDatumClass()
		{
		}

		/// <summary>
		/// Returns the name string exactly as stored in the table row.
		/// </summary>
		public static string GetNameForType(GpsDatumClass.DatumTypes datumType)
		{
			return GpsDatumClass.allDatumRows[(int)datumType].Name;
		}

		public static int GetEquatorialRadiusForType(GpsDatumClass.DatumTypes datumType)
		{
			return GpsDatumClass.allDatumRows[(int)datumType].EquatorialRadius;
		}

		public static double GetEccentricitySquaredForType(GpsDatumClass.DatumTypes datumType)
		{
			return GpsDatumClass.allDatumRows[(int)datumType].EccentricitySquared;
		}
	}
}
