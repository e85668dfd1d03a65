/*
 * Stores the data for a perpendicular between a source line and a destination line, and does no
 * calculation itself. The source line is given by two points or an azimuth-distance record. The
 * destination has two points, a line type and its own record. Points move as [lon, lat, height]
 * arrays or whole coordinate objects, and both datum setters write the same string to all four
 * points. The constructor sets defaults and sample values only when asked, and destination point 2
 * can be reset to NaN.
 */
using System;
using PCXUserControls;
using PCXLibrary;

namespace PCXModules.ModuleData
{
	/// <summary>
	/// Module data for perpendicular (GC - changes between line and bearing)
	/// </summary>
	public class vdGCPerpend
	{
		/// <summary>
		/// True when the source line is given by two points; the constructor sets it true and this
		/// class only stores it.
		/// </summary>
		private bool LineDef2P;
		//
		private GeoCoordinate SrcCoordinateLP1;
		private GeoCoordinate SrcCoordinateLP2;
		private DOAzDist SrcAZDistInfo;
        private string SrcLineType;
		//
		private GeoCoordinate DstCoordinateLP1;
		private string DstLineType;
		private GeoCoordinate DstCoordinateLP2;
		/// <summary>
		/// Destination azimuth, back azimuth and distance record; SetSelfies never fills it, so its
		/// values and units stay as DOAzDist's constructor leaves them.
		/// </summary>
		private DOAzDist DstAZDistInfo;
		//
		private bool _useSelfies;

		/// <summary>
		/// All objects are created before SetSelfies, which writes into them; both line types
		/// default to "Geodetic".
		/// </summary>
		public vdGCPerpend(bool useSelfies)
		{
			_useSelfies=useSelfies;
			//
			SrcCoordinateLP1=new GeoCoordinate();
			SrcCoordinateLP2=new GeoCoordinate();
			SrcAZDistInfo=new DOAzDist();
			//
			DstCoordinateLP1=new GeoCoordinate();
			DstCoordinateLP2=new GeoCoordinate();
			DstAZDistInfo=new DOAzDist();
			//
            LineDef2P = true;
            SrcLineType = "Geodetic";
            DstLineType = "Geodetic";
			//
			if(_useSelfies==true)
			{
				this.SetSelfies();
			}
		}
		public void SetSelfies()
		{
            // Sample source line from lat 51 lon 1 to lat 53 lon 3, with destination point 1 at
            // lat 51.5 lon 3.5. Destination point 2 gets only a datum, so its position stays as
            // constructed.
            SrcCoordinateLP1.GeoLat = 51.0;
            SrcCoordinateLP1.GeoLon = 1.0;
            SrcCoordinateLP1.GeoHeight = 0.0;
            SrcCoordinateLP1.GeoDatum = "WGS84;WGS84;World";
            //
            SrcCoordinateLP2.GeoLat = 53.0;
            SrcCoordinateLP2.GeoLon = 3.0;
            SrcCoordinateLP2.GeoHeight = 0.0;
            SrcCoordinateLP2.GeoDatum = "WGS84;WGS84;World";
            //
            DstCoordinateLP1.GeoLat = 51.5;
            DstCoordinateLP1.GeoLon = 3.5;
            DstCoordinateLP1.GeoHeight = 0.0;
            DstCoordinateLP1.GeoDatum = "WGS84;WGS84;World";
            //
            DstCoordinateLP2.GeoDatum = "WGS84;WGS84;World";
            //
            SrcAZDistInfo.Azimuth = 45.0;
            // Unlike the other sample records, the back azimuth here is 0.0 rather than azimuth
            // plus 180.
            SrcAZDistInfo.AzimuthB = 0.0;
            SrcAZDistInfo.Distance = 18560.0;
            // The sample distance depends on the unit stored at call time: NM swaps in the smaller
            // number, and any other unit keeps 18560.0.
            if (SrcAZDistInfo.DistanceUnit == distanceUnit.NM)
            {
                SrcAZDistInfo.Distance = 10.0215983;
            }
            SrcAZDistInfo.Difference = 0.0;
		}
		//
		public bool LineDefinitionW2P
		{
			get{return LineDef2P;}
			set{LineDef2P=value;}
		}
		//
		public double[] SourceLineP1
		{
			get
			{
				double[] range={SrcCoordinateLP1.GeoLon,SrcCoordinateLP1.GeoLat,SrcCoordinateLP1.GeoHeight};
				return range;
			}
			set
			{
				SrcCoordinateLP1.GeoLon=value[0];
				SrcCoordinateLP1.GeoLat=value[1];
				SrcCoordinateLP1.GeoHeight=value[2];
			}
		}
		public object SourceLineP1Object
		{
			get{return SrcCoordinateLP1;}
			set{SrcCoordinateLP1=(GeoCoordinate) value;}
		}
		//
		public double[] SourceLineP2
		{
			get
			{
				double[] range={SrcCoordinateLP2.GeoLon,SrcCoordinateLP2.GeoLat,SrcCoordinateLP2.GeoHeight};
				return range;
			}
			set
			{
				SrcCoordinateLP2.GeoLon=value[0];
				SrcCoordinateLP2.GeoLat=value[1];
				SrcCoordinateLP2.GeoHeight=value[2];
			}
		}
		/// <summary>
		/// Six values: LP1 longitude, latitude and height, then LP2's.
		/// </summary>
		public double[] GetSourceLinePointsInOneArray()
		{
			double[] range={	SrcCoordinateLP1.GeoLon,SrcCoordinateLP1.GeoLat,SrcCoordinateLP1.GeoHeight,
					SrcCoordinateLP2.GeoLon,SrcCoordinateLP2.GeoLat,SrcCoordinateLP2.GeoHeight};
			return range;
		}
		public object SourceLineP2Object
		{
			get{return SrcCoordinateLP2;}
			set{SrcCoordinateLP2=(GeoCoordinate) value;}
		}
        public string SourceLineType
        {
            get { return SrcLineType; }
            set { SrcLineType = value; }
        }
		//
		public string SourceDatum
		{
			// Reads source point 1. This setter and DestinationDatum's both write all four points,
			// so the last one called wins.
			get{return SrcCoordinateLP1.GeoDatum;}
			set
			{
				SrcCoordinateLP1.GeoDatum=value;
				SrcCoordinateLP2.GeoDatum=value;
				DstCoordinateLP1.GeoDatum=value;
				DstCoordinateLP2.GeoDatum=value;
			}
		}
		public string DestinationDatum
		{
			// Reads source point 2, not a destination point, but it matches SourceDatum after
			// either setter because both write every point.
			get{return SrcCoordinateLP2.GeoDatum;}
			set
			{
				SrcCoordinateLP1.GeoDatum=value;
				SrcCoordinateLP2.GeoDatum=value;
				DstCoordinateLP1.GeoDatum=value;
				DstCoordinateLP2.GeoDatum=value;
			}
		}
		//
		public double SourceAzimuth
		{
			get{return SrcAZDistInfo.Azimuth;}
			set{SrcAZDistInfo.Azimuth=value;}
		}
		public PCXLibrary.azimuthUnit SourceAzimuthUnit
		{
			get{return SrcAZDistInfo.AzimuthUnit;}
			set{SrcAZDistInfo.AzimuthUnit=value;}
		}
		public double SourceDistance
		{
			get{return SrcAZDistInfo.Distance;}
			set{SrcAZDistInfo.Distance=value;}
		}
		public PCXLibrary.distanceUnit SourceDistanceUnit
		{
			get{return SrcAZDistInfo.DistanceUnit;}
			set{SrcAZDistInfo.DistanceUnit=value;}
		}
		//
		public double[] DestinationLineP1
		{
			get
			{
				double[] range={DstCoordinateLP1.GeoLon,DstCoordinateLP1.GeoLat,DstCoordinateLP1.GeoHeight};
				return range;
			}
			set
			{
				DstCoordinateLP1.GeoLon=value[0];
				DstCoordinateLP1.GeoLat=value[1];
				DstCoordinateLP1.GeoHeight=value[2];
			}
		}
		public object DestinationLineP1Object
		{
			get{return DstCoordinateLP1;}
			set{DstCoordinateLP1=(GeoCoordinate) value;}
		}
        public string DestinationLineType
        {
            get { return DstLineType; }
            set { DstLineType = value; }
        }
		public double[] DestinationLineP2
		{
			get
			{
				double[] range={DstCoordinateLP2.GeoLon,DstCoordinateLP2.GeoLat,DstCoordinateLP2.GeoHeight};
				return range;
			}
			set
			{
				DstCoordinateLP2.GeoLon=value[0];
				DstCoordinateLP2.GeoLat=value[1];
				DstCoordinateLP2.GeoHeight=value[2];
			}
		}
		public void DestinationLineP2Clean()
		{
			// All three parts become NaN so the point reads as empty; check it with double.IsNaN,
			// since NaN compares unequal to everything. The datum is kept.
			DstCoordinateLP2.GeoLon=double.NaN;
			DstCoordinateLP2.GeoLat=double.NaN;
			DstCoordinateLP2.GeoHeight=double.NaN;
		}
		public object DestinationLineP2Object
		{
			get{return DstCoordinateLP2;}
			set{DstCoordinateLP2=(GeoCoordinate) value;}
		}
		//
		public double DestinationAzimuth
		{
			// Azimuth and back azimuth are stored independently; neither is derived from the other
			// here.
			get{return DstAZDistInfo.Azimuth;}
			set{DstAZDistInfo.Azimuth=value;}
		}
		public double DestinationBWAzimuth
		{
			get{return DstAZDistInfo.AzimuthB;}
			set{DstAZDistInfo.AzimuthB=value;}
		}
		public PCXLibrary.azimuthUnit DestinationAzimuthUnit
		{
			get{return DstAZDistInfo.AzimuthUnit;}
			set{DstAZDistInfo.AzimuthUnit=value;}
		}
		public double DestinationDistance
		{
			get{return DstAZDistInfo.Distance;}
			set{DstAZDistInfo.Distance=value;}
		}
		public PCXLibrary.distanceUnit DestinationDistanceUnit
		{
			get{return DstAZDistInfo.DistanceUnit;}
			set{DstAZDistInfo.DistanceUnit=value;}
		}
	}
}
