using PCXUserControls;

namespace PCXModules.ModuleData {
	/// <summary>
	/// Class of Astronomy data for a geoid - position and geoid computations
	/// </summary>
	public class vdGeoidAstronomy {
		private GeoCoordinate         SrcGeoPoint;
		private GeoCoordinate         DstGeoPoint;
		private AstronomyParameters AstronomyPanelInfo;

		#region Constructor
		/// <summary>
		/// Gets the data to initial values - a valid geoidAstronomy dataset
		/// </summary>
		public vdGeoidAstronomy(bool  useSelfies) {
			SrcGeoPoint = new GeoCoordinate();
			DstGeoPoint = new GeoCoordinate();
			AstronomyPanelInfo = new AstronomyParameters();
			if (useSelfies) {
				SetSelfies();
			}
		}

		/// <summary>
		/// Sets the data to initial values - the complete dataset of the demo program
		/// then contains a valid geoidAstronomy dataset.
		/// </summary>
		public void SetSelfies() {
			// Only the source point is set here.
			SrcGeoPoint.GeoLat    = 52.5;
			SrcGeoPoint.GeoLon    = 3.5;
			SrcGeoPoint.GeoHeight = 0d;
			SrcGeoPoint.GeoDatum  = "WGS84;WGS84;World";
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the geo coordinates (X - Lon, Y - Lat, Z - Height) of the source geo point
		/// </summary>
		public double[] SourceGeoPoint {
			// Returns a new array on each call in Lon, Lat, Height order, so writing into it
			// leaves the point unchanged.
			get => new[] {SrcGeoPoint.GeoLon, SrcGeoPoint.GeoLat, SrcGeoPoint.GeoHeight};
			set {
				// The value needs at least three elements or indexing throws; any beyond the third
				// are ignored.
				SrcGeoPoint.GeoLon    = value[0];
				SrcGeoPoint.GeoLat    = value[1];
				SrcGeoPoint.GeoHeight = value[2];
			}
		}

		public object SourceGeoPointObject {
			get => SrcGeoPoint;
			// Replaces the held object, so later array and datum access goes through the caller's
			// instance; a non-GeoCoordinate throws on the cast.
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
			// NaN never equals itself, so test with double.IsNaN; the datum is kept.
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

		public AstronomyParameters AstronomyParameters {
			get => AstronomyPanelInfo;
			set => AstronomyPanelInfo = value;
		}
		#endregion
	}
}
