using PCXLibrary;
using PCXUserControls;

namespace PCXModules.ModuleData {
	/// <summary>
	/// A class of geodetic data for the Tangent line between two circles
	/// </summary>
	public class vdGCTangentTwoCircles {

		#region Datamembers

		/// <summary>
		/// Fields come in three groups: two source circles (centre, radius record, radius line
		/// type) and two result tangent lines, each with a start point P1, an end point P2 and an
		/// azimuth/distance record.
		/// </summary>
		private string _typeTangentLine;

		private GeoCoordinate                 SrcCoordinateCC1;
		private DOAzDist                      SrcCircle1RadiusInfo;
		private string                        SrcRadius1Type;

		private GeoCoordinate SrcCoordinateCC2;
		private DOAzDist      SrcCircle2RadiusInfo;
		private string        SrcRadius2Type;


		private GeoCoordinate dstTangentL1P1;
		private GeoCoordinate dstTangentL1P2;
		private DOAzDist      Tl1Info;


		private GeoCoordinate dstTangentL2P1;
		private GeoCoordinate dstTangentL2P2;
		private DOAzDist      Tl2Info;

		private bool _useSelfies;
		#endregion

		#region Constructor

		/// <summary>
		/// Constructor of class 'vdGCTangentTwoCircles', an object that
		/// contains the data for a geodetic tangent line between two circles
		/// </summary>
		/// <param name="useSelfies"></param>
		public vdGCTangentTwoCircles(bool useSelfies) {
			this._useSelfies = useSelfies;

			// Every member is created here, so no getter meets a null unless a caller assigns null
			// through one of the Object setters.
			SrcCoordinateCC1       = new GeoCoordinate();
			SrcCircle1RadiusInfo   = new DOAzDist();
			SrcCoordinateCC2       = new GeoCoordinate();
			SrcCircle2RadiusInfo   = new DOAzDist();
			this.dstTangentL1P1    = new GeoCoordinate();
			this.dstTangentL1P2    = new GeoCoordinate();
			this.Tl1Info           = new DOAzDist();
			this.dstTangentL2P1    = new GeoCoordinate();
			this.dstTangentL2P2    = new GeoCoordinate();
			this.Tl2Info           = new DOAzDist();
			// The two radius line types copy this string once; later changes to TangentLineType do
			// not reach them.
			_typeTangentLine       = "Geodetic";
			SrcRadius1Type         = _typeTangentLine;
			SrcRadius2Type         = _typeTangentLine;
			if (useSelfies) {
				SetSelfies();
			}
		}

		/// <summary>
		/// Sets the data to initial values - the complete dataset of the demo program
		/// then contains a valid geodetic tangent line between two circles.
		/// </summary>
		public void SetSelfies() {
			// Only the source circles receive coordinates; the four tangent points only receive a
			// datum.
			SrcCoordinateCC1.GeoLat    = 52.0;
			SrcCoordinateCC1.GeoLon    = 5.0;
			SrcCoordinateCC1.GeoHeight = 0.0;
			SrcCoordinateCC1.GeoDatum  = "WGS84;WGS84;World";

			SrcCircle1RadiusInfo.Distance   = 1000.0;
			SrcCircle1RadiusInfo.Difference = 0.0;

			SrcCoordinateCC2.GeoLat    = 52.5;
			SrcCoordinateCC2.GeoLon    = 4.0;
			SrcCoordinateCC2.GeoHeight = 0.0;
			SrcCoordinateCC2.GeoDatum  = "WGS84;WGS84;World";

			SrcCircle2RadiusInfo.Distance   = 1000.0;

			SrcCircle2RadiusInfo.Difference = 0.0;

			dstTangentL1P1.GeoDatum = "WGS84;WGS84;World";
			dstTangentL1P2.GeoDatum = "WGS84;WGS84;World";

			dstTangentL2P1.GeoDatum = "WGS84;WGS84;World";
			dstTangentL2P2.GeoDatum = "WGS84;WGS84;World";

			// When the radius unit is NM the radius becomes 1000 m in nautical miles, 1000 / 1852
			// ≈ 0.5399568; any other unit keeps the number 1000.
			SrcCircle1RadiusInfo.Distance = 1000.0;
			if (SrcCircle1RadiusInfo.DistanceUnit == distanceUnit.NM) {
				SrcCircle1RadiusInfo.Distance = 0.53995680000000004;
			}

			SrcCircle1RadiusInfo.Difference = 0.0;

			// Same unit check as for the first circle.
			SrcCircle2RadiusInfo.Distance = 1000.0;
			if (SrcCircle2RadiusInfo.DistanceUnit == distanceUnit.NM) {
				SrcCircle2RadiusInfo.Distance = 0.53995680000000004;
			}

			SrcCircle2RadiusInfo.Difference = 0.0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the line type of the Tangent - External or Internal
		/// </summary>
		public string TangentLineType {
			get { return _typeTangentLine; }
			set { _typeTangentLine = value; }
		}

		/// <summary>
		/// Setting the source datum also overwrites the datum of the second centre and of all four
		/// tangent points. Reading returns the first centre's datum only.
		/// </summary>
		public string SourceDatum {

			get => this.SrcCoordinateCC1.GeoDatum;
			set {
				SrcCoordinateCC1.GeoDatum = value;
				SrcCoordinateCC2.GeoDatum = value;
				dstTangentL1P1.GeoDatum   = value;
				dstTangentL1P2.GeoDatum   = value;
				dstTangentL2P1.GeoDatum   = value;
				dstTangentL2P2.GeoDatum   = value;
			}
		}

		/// <summary>
		/// Gets or sets the coordinates (X - Lon, Z - Height) of the center for the First circle
		/// </summary>
		public double[] Circle1CentrePoint {

			// The order is lon, lat, height. The getter builds a new array, so editing the
			// returned array does not move the centre.
			get => new double[]{SrcCoordinateCC1.GeoLon, SrcCoordinateCC1.GeoLat, SrcCoordinateCC1.GeoHeight};
			// The setter needs at least three elements and ignores any beyond the third.
			set {
				SrcCoordinateCC1.GeoLon    = value[0];
				SrcCoordinateCC1.GeoLat    = value[1];
				SrcCoordinateCC1.GeoHeight = value[2];
			}
		}

		/// <summary>
		/// The setter stores the caller's reference, so later edits to that object change this
		/// circle. A value that is not a GeoCoordinate throws InvalidCastException.
		/// </summary>
		public object Circle1CentrePointObject {
			get => SrcCoordinateCC1;
			set => SrcCoordinateCC1 = (GeoCoordinate) value;
		}

		public double Circle1Radius {
			get => SrcCircle1RadiusInfo.Distance;
			set => SrcCircle1RadiusInfo.Distance = value;
		}

		public distanceUnit Circle1RadiusUnit {
			get => SrcCircle1RadiusInfo.DistanceUnit;
			set => SrcCircle1RadiusInfo.DistanceUnit = value;
		}

		public string Circle1RadiusLineType {
			get => SrcRadius1Type;
			set => SrcRadius1Type = value;
		}

		/// <summary>
		/// Setting this has the same effect as SourceDatum: all six points get the datum. Reading
		/// returns the first tangent point's datum.
		/// </summary>
		public string DestinationDatum {

			get => this.dstTangentL1P1.GeoDatum;
			set {
				SrcCoordinateCC1.GeoDatum = value;
				SrcCoordinateCC2.GeoDatum = value;
				dstTangentL1P1.GeoDatum   = value;
				dstTangentL1P2.GeoDatum   = value;
				dstTangentL2P1.GeoDatum   = value;
				dstTangentL2P2.GeoDatum   = value;
			}
		}

		/// <summary>
		/// Gets or sets the coordinates (X - Lon, Z - Height) of the center for the second circle
		/// </summary>
		public double[] Circle2CentrePoint {
			// The order is lon, lat, height, the same as Circle1CentrePoint.
			get => new[] {SrcCoordinateCC2.GeoLon, SrcCoordinateCC2.GeoLat, SrcCoordinateCC2.GeoHeight};
			set {
				SrcCoordinateCC2.GeoLon    = value[0];
				SrcCoordinateCC2.GeoLat    = value[1];
				SrcCoordinateCC2.GeoHeight = value[2];
			}
		}

		public object Circle2CentrePointObject {
			get => SrcCoordinateCC2;
			set => SrcCoordinateCC2 = (GeoCoordinate) value;
		}

		public double Circle2Radius {
			get => SrcCircle2RadiusInfo.Distance;
			set => SrcCircle2RadiusInfo.Distance = value;
		}

		public distanceUnit Circle2RadiusUnit {
			get => SrcCircle2RadiusInfo.DistanceUnit;
			set => SrcCircle2RadiusInfo.DistanceUnit = value;
		}

		public string Circle2RadiusLineType {
			get => SrcRadius2Type;
			set => SrcRadius2Type = value;
		}

		/// <summary>
		/// Gets or sets the coordinates (X - Lon, Z - Height) of the starting point
		/// of the first tangent line
		/// </summary>
		public double[] TangentLine1P1 {
			get => new[] {dstTangentL1P1.GeoLon, dstTangentL1P1.GeoLat, dstTangentL1P1.GeoHeight};
			set {
				dstTangentL1P1.GeoLon    = value[0];
				dstTangentL1P1.GeoLat    = value[1];
				dstTangentL1P1.GeoHeight = value[2];
			}
		}

		/// <summary>
		/// This method sets the coordinates (X - Lon, Z - Height) of the starting point
		/// of the first tangent line to nan
		/// </summary>
		public void TangentLine1P1Clean() {
			// NaN is used rather than 0, because 0/0 is a real position.
			dstTangentL1P1.GeoLon    = double.NaN;
			dstTangentL1P1.GeoLat    = double.NaN;
			dstTangentL1P1.GeoHeight = double.NaN;
		}

		public object TangentL1P1Object {
			get => dstTangentL1P1;
			set => dstTangentL1P1 = (GeoCoordinate) value;
		}

		/// <summary>
		/// Gets or sets the coordinates (X - Lon, Z - Height) of the end point
		/// of the first tangent line
		/// </summary>
		public double[] TangentLine1P2 {
			get => new[] {dstTangentL1P2.GeoLon, dstTangentL1P2.GeoLat, dstTangentL1P2.GeoHeight};
			set {
				dstTangentL1P2.GeoLon    = value[0];
				dstTangentL1P2.GeoLat    = value[1];
				dstTangentL1P2.GeoHeight = value[2];
			}
		}

		/// <summary>
		/// This method sets the coordinates (X - Lon, Z - Height) of the end point
		/// of the first tangent line to nan
		/// </summary>
		public void TangentLine1P2Clean() {
			dstTangentL1P2.GeoLon    = double.NaN;
			dstTangentL1P2.GeoLat    = double.NaN;
			dstTangentL1P2.GeoHeight = double.NaN;
		}

		public object TangentL1P2Object {
			get => dstTangentL1P2;
			set => dstTangentL1P2 = (GeoCoordinate) value;
		}

		/// <summary>
		/// Gets or sets the value for the azimuth of the tangent line
		/// </summary>
		public double TangentLine1Azimuth {
			get => Tl1Info.Azimuth;
			set => Tl1Info.Azimuth = value;
		}

		/// <summary>
		/// Gets or sets the value for the back azimuth of the tangent line
		/// </summary>
		public double TangentLine1BAzimuth {
			get => Tl1Info.AzimuthB;

			set => Tl1Info.AzimuthB = value;
		}

		/// <summary>
		/// Gets or sets the type/measurement unit (DMS or Radial) of the azimuth
		/// of the tangent line
		/// </summary>
		public azimuthUnit TangentLine1AzimuthUnit {
			get => Tl1Info.AzimuthUnit;
			set => Tl1Info.AzimuthUnit = value;
		}

		/// <summary>
		/// Gets or sets the spherical distance (in current distance unit) between the 
		/// respective tangent points of the tangent line
		/// </summary>
		public double TangentLine1Distance {
			get => Tl1Info.Distance;
			set => Tl1Info.Distance = value;
		}

		/// <summary>
		/// Gets or sets the unit of the spherical distance between the 
		/// respective tangent points of the tangent line
		/// </summary>
		public distanceUnit TangentLine1DistanceUnit {
			get => Tl1Info.DistanceUnit;
			set => Tl1Info.DistanceUnit = value;
		}

		/// <summary>
		/// Gets or sets the coordinates (X - Lon, Z - Height) of the starting point
		/// of the second tangent line
		/// </summary>
		public double[] TangentLine2P1 {
			get => new[] {dstTangentL2P1.GeoLon, dstTangentL2P1.GeoLat, dstTangentL2P1.GeoHeight};
			set {
				dstTangentL2P1.GeoLon    = value[0];
				dstTangentL2P1.GeoLat    = value[1];
				dstTangentL2P1.GeoHeight = value[2];
			}
		}

		/// <summary>
		/// This method sets the coordinates (X - Lon, Z - Height) of the starting point
		/// of the second tangent line to nan
		/// </summary>
		public void TangentLine2P1Clean() {
			dstTangentL2P1.GeoLon    = double.NaN;
			dstTangentL2P1.GeoLat    = double.NaN;
			dstTangentL2P1.GeoHeight = double.NaN;
		}

		public object TangentL2P1Object {
			get => dstTangentL2P1;
			set => dstTangentL2P1 = (GeoCoordinate) value;
		}

		/// <summary>
		/// Gets or sets the coordinates (X - Lon, Z - Height) of the end point
		/// of the second tangent line
		/// </summary>
		public double[] TangentLine2P2 {
			get => new[] {dstTangentL2P2.GeoLon, dstTangentL2P2.GeoLat, dstTangentL2P2.GeoHeight};
			set {
				dstTangentL2P2.GeoLon    = value[0];
				dstTangentL2P2.GeoLat    = value[1];
				dstTangentL2P2.GeoHeight = value[2];
			}
		}

		/// <summary>
		/// This method sets the coordinates (X - Lon, Z - Height) of the end point
		/// of the second tangent line to nan
		/// </summary>
		public void TangentLine2P2Clean() {
			dstTangentL2P2.GeoLon    = double.NaN;
			dstTangentL2P2.GeoLat    = double.NaN;
			dstTangentL2P2.GeoHeight = double.NaN;
		}

		public object TangentL2P2Object {
			get => dstTangentL2P2;
			set => dstTangentL2P2 = (GeoCoordinate) value;
		}

		/// <summary>
		/// Gets or sets the value for the azimuth of the second tangent line
		/// </summary>
		public double TangentLine2Azimuth {
			get => Tl2Info.Azimuth;
			set => Tl2Info.Azimuth = value;
		}

		/// <summary>
		/// Gets or sets the value for the back azimuth of the second tangent line
		/// </summary>
		public double TangentLine2BAzimuth {
			get => Tl2Info.AzimuthB;
			set => Tl2Info.AzimuthB = value;
		}

		/// <summary>
		/// Gets or sets the type/measurement unit (DMS or Radial) of the azimuth
		/// of the tangent line
		/// </summary>
		public azimuthUnit TangentLine2AzimuthUnit {
			get => Tl2Info.AzimuthUnit;
			set => Tl2Info.AzimuthUnit = value;
		}

		/// <summary>
		/// Gets or sets the spherical distance (in current distance unit) between the 
		/// respective tangent points of the tangent line
		/// </summary>
		public double TangentLine2Distance {
			get => Tl2Info.Distance;
			set => Tl2Info.Distance = value;
		}

		/// <summary>
		/// Gets or sets the unit of the spherical distance between the 
		/// respective tangent points of the tangent line
		/// </summary>
		public distanceUnit TangentLine2DistanceUnit {
			get => Tl2Info.DistanceUnit;
			set => Tl2Info.DistanceUnit = value;
		}
		#endregion
	}
}
