using System;
using System.Globalization;

namespace Zennetia.Tdc
{
	/// <summary>
	/// Converts geodetic latitude and longitude to UTM with the transverse Mercator series for the
	/// chosen datum's ellipsoid. It is static only, and the private constructor blocks instances.
	/// </summary>
	public class LatLonToUTMConverter
	{
		private const double DEGREES_TO_RADIANS = 0.017453292519943295;

		private const double RADIANS_TO_DEGREES = 57.29577951308232;

		private LatLonToUTMConverter()
		{
		}

		/// <summary>
		/// Uses one fixed factor of 111,123 m per degree, whatever the latitude or direction. For
		/// example, 0.001 degrees gives about 111 m.
		/// </summary>
		public static double DegreeDifferenceToMeterDistance(double degrees)
		{
			return 111123 * degrees;
		}

		/// <summary>
		/// Latitude and longitude are in decimal degrees, with south and west negative. Outputs are
		/// rounded whole metres, and the zone is a number plus a band letter, e.g. "32U".
		/// </summary>
		public static void LLtoUTM(GpsDatumClass.DatumTypes datumType, double latitude, double longitude, out int utmNorthing, out int utmEasting, out string utmZone)
		{
			double equatorialRadiusForType = (double)GpsDatumClass.GetEquatorialRadiusForType(datumType);
			double eccentricitySquaredForType = GpsDatumClass.GetEccentricitySquaredForType(datumType);
			// UTM central-meridian scale factor.
			double num = 0.9996;
			// Wraps longitudes past +180 back into range. For example, 190 gives -170, while 10
			// stays 10.
			double num2 = longitude + 180 - (int)((longitude + 180) / 360) * 360 - 180;
			double num3 = latitude * 0.017453292519943295;
			double num4 = num2 * 0.017453292519943295;
			// Standard 6-degree zones counted from -180. For example, longitude 10 gives (190 / 6)
			// + 1 = zone 32.
			int num5 = (int)((num2 + 180) / 6) + 1;
			// Standard UTM exceptions: zone 32 is widened over southwest Norway, and the Svalbard
			// band uses only the odd zones 31 to 37.
			if (latitude >= 56 && latitude < 64 && num2 >= 3 && num2 < 12)
			{
				num5 = 32;
			}
			if (latitude >= 72 && latitude < 84)
			{
				if (num2 >= 0 && num2 < 9)
				{
					num5 = 31;
				}
				else if (num2 >= 9 && num2 < 21)
				{
					num5 = 33;
				}
				else if (num2 >= 21 && num2 < 33)
				{
					num5 = 35;
				}
				else if (num2 >= 33 && num2 < 42)
				{
					num5 = 37;
				}
			}
			// Central meridian of the zone in radians. For example, zone 32 gives 31 * 6 - 180 + 3
			// = 9 degrees.
			double num6 = (double)((num5 - 1) * 6 - 180 + 3) * 0.017453292519943295;
			utmZone = string.Format(CultureInfo.InvariantCulture, "{0}{1}", new object[]
			{
				num5,
				LatLonToUTMConverter.UTMLetterDesignator(latitude)
			});
			// Series terms: second eccentricity squared, prime-vertical radius, tan squared, the C
			// term, the scaled longitude offset, and the meridian arc from the equator.
			double num7 = eccentricitySquaredForType / (1 - eccentricitySquaredForType);
			double num8 = equatorialRadiusForType / Math.Sqrt(1 - eccentricitySquaredForType * Math.Pow(Math.Sin(num3), 2));
			double num9 = Math.Pow(Math.Tan(num3), 2);
			double num10 = num7 * Math.Pow(Math.Cos(num3), 2);
			double num11 = Math.Cos(num3) * (num4 - num6);
			double num12 = equatorialRadiusForType * ((1 - eccentricitySquaredForType / 4 - 3 * Math.Pow(eccentricitySquaredForType, 2) / 64 - 5 * Math.Pow(eccentricitySquaredForType, 3) / 256) * num3 - (3 * eccentricitySquaredForType / 8 + 3 * Math.Pow(eccentricitySquaredForType, 2) / 32 + 45 * Math.Pow(eccentricitySquaredForType, 3) / 1024) * Math.Sin(2 * num3) + (15 * Math.Pow(eccentricitySquaredForType, 2) / 256 + 45 * Math.Pow(eccentricitySquaredForType, 3) / 1024) * Math.Sin(4 * num3) - 35 * Math.Pow(eccentricitySquaredForType, 3) / 3072 * Math.Sin(6 * num3));
			// A false easting of 500,000 m keeps eastings positive west of the central meridian.
			utmEasting = (int)Math.Round(num * num8 * (num11 + (1 - num9 + num10) * Math.Pow(num11, 3) / 6 + (5 - 18 * num9 + Math.Pow(num9, 2) + 72 * num10 - 58 * num7) * Math.Pow(num11, 5) / 120) + 500000);
			utmNorthing = (int)Math.Round(num * (num12 + num8 * Math.Tan(num3) * (Math.Pow(num11, 2) / 2 + (5 - num9 + 9 * num10 + 4 * Math.Pow(num10, 2)) * Math.Pow(num11, 4) / 24 + (61 - 58 * num9 + Math.Pow(num9, 2) + 600 * num10 - 330 * num7) * Math.Pow(num11, 6) / 720)));
			// Southern latitudes get a 10,000,000 m false northing so that northings stay
			// positive.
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
	/// Ellipsoid parameters per datum. Lookups index the table by the enum's numeric value, so the
	/// table and the enum must stay in the same order and have the same length.
	/// </summary>
	public class GpsDatumClass
	{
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
		/// Equatorial radius in whole metres and eccentricity squared, with rows in DatumTypes
		/// order.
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

		private GpsDatumClass()
		{
		}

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
