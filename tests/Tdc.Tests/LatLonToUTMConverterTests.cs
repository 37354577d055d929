using Xunit;

namespace Zennetia.Tdc.Tests
{
	/// <summary>
	/// UTM positions of the reports' UTM and distance columns, checked against points whose zone,
	/// easting and northing follow directly from the definition of the projection on WGS84.
	/// </summary>
	public class LatLonToUTMConverterTests
	{
		[Theory]
		// On a central meridian south of the equator: the false easting, and the false northing of
		// 10,000,000 m less the scaled meridian arc.
		[InlineData(-45.0, -75.0, "18G", 500000, 5017050)]
		// Three degrees west of the central meridian of zone 31, on the equator.
		[InlineData(0.0, 0.0, "31N", 166021, 0)]
		public void LLtoUTM_GivesZoneEastingAndNorthing(double latitude, double longitude, string zone, int easting, int northing)
		{
			LatLonToUTMConverter.LLtoUTM(GpsDatumClass.DatumTypes.WGS84, latitude, longitude, out int utmNorthing, out int utmEasting, out string utmZone);

			Assert.Equal(zone, utmZone);
			Assert.Equal(easting, utmEasting);
			Assert.Equal(northing, utmNorthing);
		}
	}
}
