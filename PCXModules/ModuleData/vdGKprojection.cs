using System.Linq;
using System.Xml.Linq;
using PCXLibrary;
using PCXUserControls;
using System.Globalization;

namespace PCXModules.ModuleData {
	/// <summary>
	/// Class of coordinate data for the gaussian-kruger projection
	/// </summary>
	public class vdGKprojection {
		#region Data members

		/// <summary>
		/// Holds a geographic and a planar point for each side of a Gauss-Kruger conversion, the
		/// zone settings both sides share, and an Mc/Sf pair.
		/// </summary>
		private GeoCoordinate SrcGeoPoint;
		private GeoCoordinate DstGeoPoint;
		private ZoneCMDO ZoneCMInfo;
		private UTMCoordinate SrcXYZPoint;
		private UTMCoordinate DstXYZPoint;
		private MCSFPanelDO MCSFInfo;


		/// <summary>
		/// Constructor of class vdGKprojection, an object that contains the data
		/// for the Gauss-Kruger transformation
		/// </summary>
		/// <param name="useSelfies"></param>
		public vdGKprojection(bool useSelfies) {
			SrcGeoPoint = new GeoCoordinate();
			DstGeoPoint = new GeoCoordinate();
			// Defaults are zone 2 with the zone number written into the easting. The selfie
			// easting 2599574.534 starts with 2 to match.
			ZoneCMInfo = new ZoneCMDO {
				FalseEasting = 500000.0,
				ScaleFactor = 1.0,
				ZoneNumber = 2,
				ZoneInRechtswert = true
			};
			SrcXYZPoint = new UTMCoordinate();
			DstXYZPoint = new UTMCoordinate();

			SrcXYZPoint.UtmDatum = "RAU-7-01;DHDN;Germany (FRG)";
			// Mc and Sf stay NaN until a value is assigned.
			MCSFInfo = new MCSFPanelDO {
				Mc = double.NaN,
				Sf = double.NaN
			};
		    if (useSelfies) {
				SetSelfies();
			}
		}
		#endregion

		#region Set selfies
		/// <summary>
		/// Sets the data to initial values - the complete dataset of the demo program
		/// then contains a valid test dataset for Gauss-Kruger
		/// </summary>
		public void SetSelfies() {
			SrcGeoPoint.GeoLat    = 53.5;
			SrcGeoPoint.GeoLon    = 7.5;
			SrcGeoPoint.GeoHeight = 0.0;
			SrcGeoPoint.GeoDatum  = "WGS84;WGS84;World";

			SrcXYZPoint.Eas = 2599574.534;
			SrcXYZPoint.Nor = 5930873.54;
			SrcXYZPoint.CM  = 6.0;
			SrcXYZPoint.Hem = "N";
		}
		#endregion

		/// <summary>
		/// Gets or sets the geo coordinates (X - Lon, Y - Lat, Z - Height) of the source geo point
		/// </summary>
		public double[] SourceGeoPoint {
			get => new[] {SrcGeoPoint.GeoLon, SrcGeoPoint.GeoLat, SrcGeoPoint.GeoHeight};
			set {
				SrcGeoPoint.GeoLon    = value[0];
				SrcGeoPoint.GeoLat    = value[1];
				SrcGeoPoint.GeoHeight = value[2];
			}
		}

		public object SourceGeoPointObject {
			get => SrcGeoPoint;
			set => SrcGeoPoint = (GeoCoordinate) value;
		}

		public string SourceGeoDatum {
			get => SrcGeoPoint.GeoDatum;
			set => SrcGeoPoint.GeoDatum = value;
		}

		/// <summary>
		/// Gets or sets the geo coordinates (X - Lon, Y - Lat, Z - Height) of the destination geo point
		/// </summary>
		public double[] DestinationGeoPoint {
			get => new[] {DstGeoPoint.GeoLon, DstGeoPoint.GeoLat, DstGeoPoint.GeoHeight};
			set {
				DstGeoPoint.GeoLon    = value[0];
				DstGeoPoint.GeoLat    = value[1];
				DstGeoPoint.GeoHeight = value[2];
			}
		}

		/// <summary>
		/// Sets the geo coordinates (X - Lon, Y - Lat, Z - Height) of the destination geo point to nan
		/// </summary>
		public void DestinationGeoPointClean() {
			DstGeoPoint.GeoLon    = double.NaN;
			DstGeoPoint.GeoLat    = double.NaN;
			DstGeoPoint.GeoHeight = double.NaN;
		}

		public object DestinationGeoPointObject {
			get => DstGeoPoint;
			set => DstGeoPoint = (GeoCoordinate) value;
		}

		public string DestinationGeoDatum {
			get => DstGeoPoint.GeoDatum;
			set => DstGeoPoint.GeoDatum = value;
		}

		/// <summary>
		/// Gets or sets the planar coordinates (X - Eas, Y - Nor, Z - Hem) of the source 'xyz' or 'utm' point
		/// </summary>
		public double[] SourceXYZPoint {
			get {
				// An empty hemisphere is written back as "N" before reading, so this getter can
				// change the source point.
				if (SrcXYZPoint.Hem.Length == 0) {
					SrcXYZPoint.Hem = "N";
				}

				// Returns four values: easting, northing, the central meridian from zoneCMInfo
				// (not SrcXYZPoint.CM), then 0 for "N" or -1 for any other hemisphere.
				return new[] {
					SrcXYZPoint.Eas, SrcXYZPoint.Nor, zoneCMInfo.CentralMeridian,
					SrcXYZPoint.Hem.CompareTo("N") == 0 ? 0 : -1
				};
			}

			set {
				SrcXYZPoint.Eas = value[0];
				SrcXYZPoint.Nor = value[1];
				// Accepts the getter's four-value layout (index 2 is the central meridian, index 3
				// the hemisphere) or three values where index 2 is the hemisphere. Any negative
				// number means "S".
				if (value.Length == 4) {
					SrcXYZPoint.CM  = value[2];
					SrcXYZPoint.Hem = value[3] < 0 ? "S" : "N";
				} else {
					SrcXYZPoint.Hem = value[2] < 0 ? "S" : "N";
				}
			}
		}

		public object SourceXYZPointObject {
			get => SrcXYZPoint;
			set => SrcXYZPoint = (UTMCoordinate) value;
		}

		public string SourceXYZDatum {
			get => SrcXYZPoint.UtmDatum;
			set => SrcXYZPoint.UtmDatum = value;
		}

		public double SourceXYZCM {
			get => SrcXYZPoint.CM;
			set => SrcXYZPoint.CM = value;
		}

		/// <summary>
		/// Gets or sets the planar coordinates (X - Eas, Y - Nor, Z - Hem) of the destination 'xyz' or 'utm' point
		/// </summary>
		public double[] DestinationXYZPoint {
			// Same layout as SourceXYZPoint. Any Hem other than exactly "N" maps to -1.
			get => new[] {
				DstXYZPoint.Eas, DstXYZPoint.Nor, zoneCMInfo.CentralMeridian,
				DstXYZPoint.Hem.CompareTo("N") == 0 ? 0 : -1
			};
			set {
				DstXYZPoint.Eas = value[0];
				DstXYZPoint.Nor = value[1];
				if (value.Length == 4) {
					DstXYZPoint.CM  = value[2];
					DstXYZPoint.Hem = value[3] < 0 ? "S" : "N";
				} else {
					DstXYZPoint.Hem = value[2] < 0 ? "S" : "N";
				}
			}
		}

		/// <summary>
		/// Sets the planar coordinates (X - Eas, Y - Nor, Z - Hem) of the destination 'xyz' or 'utm' point to nan
		/// </summary>
		public void DestinationXYZPointClean() {
			DstXYZPoint.Eas = double.NaN;
			DstXYZPoint.Nor = double.NaN;
			DstXYZPoint.CM  = double.NaN;
			DstXYZPoint.Hem = "";
		}

		public object DestinationXYZPointObject {
			get => DstXYZPoint;
			set => DstXYZPoint = (UTMCoordinate) value;
		}

		public string DestinationXYZDatum {
			get => DstXYZPoint.UtmDatum;
			set => DstXYZPoint.UtmDatum = value;
		}

		/// <summary>
		/// Gets a parameter XML element for use with Proj4 software when using
		/// a combined seven parameter transformation.
		/// </summary>
		/// <returns></returns>
		public XElement GKProjectionParamsForCRS() {
			var result = new XElement("Proj4params"); //container for Proj4 parameters in string ready XElement
			// The fixed '.' separator keeps the output independent of the current culture, so
			// 500000.5 never becomes 500000,5.
			var nfi    = new NumberFormatInfo {NumberDecimalSeparator = "."};

			var Lat_0 = new XElement("lat_0",new XAttribute("name","Central Parallel"),"0.0");
			result.Add(Lat_0);

			// The central meridian is passed to XElement as a double, so XElement formats it
			// instead of nfi.
			var Lon_0 = new XElement("lon_0",new XAttribute("name","Central Meridian"), zoneCMInfo.CentralMeridian);
			result.Add(Lon_0);

			var x_0 = new XElement("x_0",new XAttribute("name","False Easting"),zoneCMInfo.FalseEasting.ToString(nfi));
			result.Add(x_0);

			var k0 = new XElement("k",new XAttribute("name","Scale factor"),zoneCMInfo.ScaleFactor.ToString(nfi));
			result.Add(k0);

			var measureUnit = new XElement("units",new XAttribute("name","Measure unit"),"m");
			result.Add(measureUnit);					
			return result;
		}

		/// <summary>
		/// Gets a parameter array when using Proj4 software with a combined seven
		/// parameter transformation.
		/// </summary>
		/// <returns></returns>
		public string[] GKProjectionParamsForCRS_sa() {
			var result = new string[5]; //container for Proj4 parameters in string ready XElement
			var nfi    = new NumberFormatInfo {NumberDecimalSeparator = "."};

			result[0] = $"lat_0, 0.0";
			
			result[1] = $"lon_0, {zoneCMInfo.CentralMeridian.ToString(nfi)}";

			result[2] = $"x_0, {zoneCMInfo.FalseEasting.ToString(nfi)}";
			
			result[3] = $"k, {zoneCMInfo.ScaleFactor.ToString(nfi)}";
			
			result[4] = $"units, m";
		
			return result;
		}

		/// <summary>
		/// Gets or sets the values of the central meridian, zone number,
		/// false easting and scale factor for the calculation of
		/// the gaussian-kruger projection
		/// </summary>
		public ZoneCMDO zoneCMInfo {
			get => ZoneCMInfo;
			set => ZoneCMInfo = value;
		}

		/// <summary>
		/// Gets or sets the Mc and Sf values of the gaussian-kruger projection
		/// </summary>
		public MCSFPanelDO McSfValues {
			get => MCSFInfo;
			set => MCSFInfo = value;
		}

		public void McSfValuesClean() {
			MCSFInfo.Mc = double.NaN;
			MCSFInfo.Sf = double.NaN;
		}
		#region Synchronize

		/// <summary>
		/// This method makes the easting values of the source utm point and
		/// the zone & central meridian data correspond with each other
		/// </summary>
		public void Synchronize() {
			// With ZoneInRechtswert the millions digit of the easting must equal the zone. For
			// example, easting 2599574.534 with zone 3 becomes 599574.534 + 3000000 = 3599574.534.
			if (ZoneCMInfo.ZoneInRechtswert) {
				if ((int)(SrcXYZPoint.Eas / 1000000) != zoneCMInfo.ZoneNumber) {
					SrcXYZPoint.Eas = (SrcXYZPoint.Eas % 1000000) + (zoneCMInfo.ZoneNumber * 1000000);
				}
			} else {
				// Otherwise a prefix equal to the zone is removed, so 2599574.534 with zone 2
				// becomes 599574.534. A prefix that matches a different zone is left alone.
				if ((int)(SrcXYZPoint.Eas / 1000000) == zoneCMInfo.ZoneNumber) {
					SrcXYZPoint.Eas = SrcXYZPoint.Eas - (zoneCMInfo.ZoneNumber * 1000000);
				}
			}
		}
		#endregion

		#region XYZPointWOzone

		public double[] XYZpointWOzone(bool destinationXYZ) {
			double[] Coordinates = null;
			// The property getters return new arrays, so replacing the easting here leaves the
			// stored point unchanged. The source getter may still default its hemisphere.
			if (destinationXYZ) {
				Coordinates = DestinationXYZPoint;
			} else {
				Coordinates = SourceXYZPoint;
			}
			Coordinates[0] = NoZoneInRecht(Coordinates[0]);
			return Coordinates;
		}

		private double NoZoneInRecht(double easting) {
			var    recht  = easting;
			// The invariant culture guarantees the '.' separator that the split relies on.
			var    str    = easting.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
			var dec    = "0";
			if (str.Count() == 2) {
				dec = str[1];
			}

			// Keeps the last six digits of the integer part and reattaches the printed decimals,
			// so 2599574.534 gives 599574.534. An integer part of six digits or fewer is returned
			// as given.
			if (str[0].Length > 6) {
				recht = System.Convert.ToDouble(str[0].Substring(str[0].Length - 6)+"."+dec,  System.Globalization.CultureInfo.InvariantCulture);
			}

			return recht;
		}
		#endregion
	}
}
