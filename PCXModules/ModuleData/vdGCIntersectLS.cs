/*
 * Stores the inputs and output point for intersecting two lines on geographic coordinates, and
 * does no calculation itself. Each line has two points, an azimuth-distance record, a line type
 * string and a flag for whether it is defined by two points. Callers read and write points as
 * [lon, lat, height] arrays or replace whole coordinate objects. Either datum setter pushes one
 * datum string onto all five points. The constructor fills defaults and fills sample values only
 * when asked, and the destination can be reset to NaN before a new result is written.
 */
using System;
using PCXUserControls;
using PCXLibrary;

namespace PCXModules.ModuleData
{
	/// <summary>
	/// Module data for intersection between two lines (GC)
	/// </summary>
	public class vdGCIntersectLS
	{
		private bool Line1Def2P;
		private bool Line2Def2P;
		//
		private GeoCoordinate SrcCoordinateL1P1;
		private GeoCoordinate SrcCoordinateL1P2;
		private DOAzDist SrcAZDistL1Info;
        /// <summary>
        /// Free-form line type text; the constructor sets "Geodetic" and any string, including
        /// null, is accepted by SourceLine1Type.
        /// </summary>
        private string SrcLine1Type;
		//
		private GeoCoordinate SrcCoordinateL2P1;
		private GeoCoordinate SrcCoordinateL2P2;
		private DOAzDist SrcAZDistL2Info;
        private string SrcLine2Type;
		//
		private GeoCoordinate DstCoordinate;
		//
		private bool _useSelfies;

		/// <summary>
		/// Every coordinate and record object is created before SetSelfies runs, because SetSelfies
		/// writes into them and would fail on unset fields.
		/// </summary>
		public vdGCIntersectLS(bool useSelfies)
		{
			_useSelfies=useSelfies;
			//
			SrcCoordinateL1P1=new GeoCoordinate();
			SrcCoordinateL1P2=new GeoCoordinate();
			SrcAZDistL1Info=new DOAzDist();
			//
			SrcCoordinateL2P1=new GeoCoordinate();
			SrcCoordinateL2P2=new GeoCoordinate();
			SrcAZDistL2Info=new DOAzDist();
			//
			DstCoordinate=new GeoCoordinate();
            //
            Line1Def2P = true;
            // Both lines start as two-point definitions of type "Geodetic"; SetSelfies later
            // leaves these four values alone.
            SrcLine1Type = "Geodetic";
            Line2Def2P = true;
            SrcLine2Type = "Geodetic";
			//
			if(_useSelfies==true)
			{
				this.SetSelfies();
			}
		}
		public void SetSelfies()
		{
            SrcCoordinateL1P1.GeoLat = 51.0;
            SrcCoordinateL1P1.GeoLon = 1.0;
            SrcCoordinateL1P1.GeoHeight = 0.0;
            SrcCoordinateL1P1.GeoDatum = "WGS84;WGS84;World";
            //
            SrcCoordinateL1P2.GeoLat = 52.0;
            SrcCoordinateL1P2.GeoLon = 2.0;
            SrcCoordinateL1P2.GeoHeight = 0.0;
            SrcCoordinateL1P2.GeoDatum = "WGS84;WGS84;World";
            //
            SrcCoordinateL2P1.GeoLat = 52.0;
            SrcCoordinateL2P1.GeoLon = 1.0;
            SrcCoordinateL2P1.GeoHeight = 0.0;
            SrcCoordinateL2P1.GeoDatum = "WGS84;WGS84;World";
            //
            SrcCoordinateL2P2.GeoLat = 51.0;
            SrcCoordinateL2P2.GeoLon = 2.0;
            SrcCoordinateL2P2.GeoHeight = 0.0;
            SrcCoordinateL2P2.GeoDatum = "WGS84;WGS84;World";
            //
            DstCoordinate.GeoDatum = "WGS84;WGS84;World";
            //
            SrcAZDistL1Info.Azimuth = 45.0;
            SrcAZDistL1Info.AzimuthB = 225.0;
            SrcAZDistL1Info.Distance = 18560.0;
            // The unit is read at call time, so the sample distance depends on the unit already
            // stored. With NM the smaller value replaces 18560.0; with any other unit 18560.0
            // stays.
            if (SrcAZDistL1Info.DistanceUnit == distanceUnit.NM)
            {
                SrcAZDistL1Info.Distance = 10.0215983;
            }
            SrcAZDistL1Info.Difference = 0.0;
            //
            SrcAZDistL2Info.Azimuth = 135.0;
            SrcAZDistL2Info.AzimuthB = 315.0;
            SrcAZDistL2Info.Distance = 18560.0;
            if (SrcAZDistL2Info.DistanceUnit == distanceUnit.NM)
            {
                SrcAZDistL2Info.Distance = 10.0215983;
            }
            SrcAZDistL2Info.Difference = 0.0;
		}
        //
		public bool Line1DefinitionW2P
		{
			get{return Line1Def2P;}
			set{Line1Def2P=value;}
		}
		public bool Line2DefinitionW2P
		{
			get{return Line2Def2P;}
			set{Line2Def2P=value;}
		}
		//
		public double[] SourceLine1P1
		{
			get
			{
				// Order is longitude, latitude, height, with index 0 as longitude. A fresh array
				// is built on each read, so editing it does not move the point; write it back
				// through the setter.
				double[] range={SrcCoordinateL1P1.GeoLon,SrcCoordinateL1P1.GeoLat,SrcCoordinateL1P1.GeoHeight};
				return range;
			}
			set
			{
				// The setter reads indexes 0 to 2 in turn. A two-element array writes longitude
				// and latitude before value[2] throws IndexOutOfRangeException, leaving a partial
				// update. Extra elements are ignored.
				SrcCoordinateL1P1.GeoLon=value[0];
				SrcCoordinateL1P1.GeoLat=value[1];
				SrcCoordinateL1P1.GeoHeight=value[2];
			}
		}
		public object SourceLine1P1Object
		{
			get{return SrcCoordinateL1P1;}
			// Replaces the stored coordinate. The array and datum properties then act on the new
			// object. A value that is not a GeoCoordinate throws InvalidCastException.
			set{SrcCoordinateL1P1=(GeoCoordinate) value;}
		}
		//
		public double[] SourceLine1P2
		{
			get
			{
				double[] range={SrcCoordinateL1P2.GeoLon,SrcCoordinateL1P2.GeoLat,SrcCoordinateL1P2.GeoHeight};
				return range;
			}
			set
			{
				SrcCoordinateL1P2.GeoLon=value[0];
				SrcCoordinateL1P2.GeoLat=value[1];
				SrcCoordinateL1P2.GeoHeight=value[2];
			}
		}
		public object SourceLine1P2Object
		{
			get{return SrcCoordinateL1P2;}
			set{SrcCoordinateL1P2=(GeoCoordinate) value;}
		}
		//
		public double[] GetSourceLine1PointsInOneArray()
		{
			// Six values: P1 longitude, latitude and height, followed by the same three for P2.
			double[] range={	SrcCoordinateL1P1.GeoLon,SrcCoordinateL1P1.GeoLat,SrcCoordinateL1P1.GeoHeight,
													SrcCoordinateL1P2.GeoLon,SrcCoordinateL1P2.GeoLat,SrcCoordinateL1P2.GeoHeight};
			return range;
		}
        public string SourceLine1Type
        {
            get { return SrcLine1Type; }
            set { SrcLine1Type = value; }
        }
        //
        public double[] SourceLine2P1
		{
			get
			{
				double[] range={SrcCoordinateL2P1.GeoLon,SrcCoordinateL2P1.GeoLat,SrcCoordinateL2P1.GeoHeight};
				return range;
			}
			set
			{
				SrcCoordinateL2P1.GeoLon=value[0];
				SrcCoordinateL2P1.GeoLat=value[1];
				SrcCoordinateL2P1.GeoHeight=value[2];
			}
		}
		public object SourceLine2P1Object
		{
			get{return SrcCoordinateL2P1;}
			set{SrcCoordinateL2P1=(GeoCoordinate) value;}
		}
		//
		public double[] SourceLine2P2
		{
			get
			{
				double[] range={SrcCoordinateL2P2.GeoLon,SrcCoordinateL2P2.GeoLat,SrcCoordinateL2P2.GeoHeight};
				return range;
			}
			set
			{
				SrcCoordinateL2P2.GeoLon=value[0];
				SrcCoordinateL2P2.GeoLat=value[1];
				SrcCoordinateL2P2.GeoHeight=value[2];
			}
		}
		public object SourceLine2P2Object
		{
			get{return SrcCoordinateL2P2;}
			set{SrcCoordinateL2P2=(GeoCoordinate) value;}
		}
		//
		public double[] GetSourceLine2PointsInOneArray()
		{
			double[] range={	SrcCoordinateL2P1.GeoLon,SrcCoordinateL2P1.GeoLat,SrcCoordinateL2P1.GeoHeight,
					SrcCoordinateL2P2.GeoLon,SrcCoordinateL2P2.GeoLat,SrcCoordinateL2P2.GeoHeight};
			return range;
		}
        public string SourceLine2Type
        {
            get { return SrcLine2Type; }
            set { SrcLine2Type = value; }
        }
		//
		public string SourceDatum
		{
			get{return SrcCoordinateL1P1.GeoDatum;}
			set
			{
				SrcCoordinateL1P1.GeoDatum=value;
				SrcCoordinateL1P2.GeoDatum=value;
				SrcCoordinateL2P1.GeoDatum=value;
				SrcCoordinateL2P2.GeoDatum=value;
				DstCoordinate.GeoDatum=value;
			}
		}
		//
		public double SourceL1Azimuth
		{
			get{return SrcAZDistL1Info.Azimuth;}
			set{SrcAZDistL1Info.Azimuth=value;}
		}
		public PCXLibrary.azimuthUnit SourceL1AzimuthUnit
		{
			get{return SrcAZDistL1Info.AzimuthUnit;}
			set{SrcAZDistL1Info.AzimuthUnit=value;}
		}
		public double SourceDistanceL1
		{
			get{return SrcAZDistL1Info.Distance;}
			set{SrcAZDistL1Info.Distance=value;}
		}
		public PCXLibrary.distanceUnit SourceDistanceL1Unit
		{
			get{return SrcAZDistL1Info.DistanceUnit;}
			set{SrcAZDistL1Info.DistanceUnit=value;}
		}
		//
		public double SourceL2Azimuth
		{
			get{return SrcAZDistL2Info.Azimuth;}
			set{SrcAZDistL2Info.Azimuth=value;}
		}
		public PCXLibrary.azimuthUnit SourceL2AzimuthUnit
		{
			get{return SrcAZDistL2Info.AzimuthUnit;}
			set{SrcAZDistL2Info.AzimuthUnit=value;}
		}
		public double SourceDistanceL2
		{
			get{return SrcAZDistL2Info.Distance;}
			set{SrcAZDistL2Info.Distance=value;}
		}
		public PCXLibrary.distanceUnit SourceDistanceL2Unit
		{
			get{return SrcAZDistL2Info.DistanceUnit;}
			set{SrcAZDistL2Info.DistanceUnit=value;}
		}
		//
		public double[] DestinationCoordinate
		{
			get
			{
				double[] range={DstCoordinate.GeoLon,DstCoordinate.GeoLat,DstCoordinate.GeoHeight};
				return range;
			}
			set
			{
				DstCoordinate.GeoLon=value[0];
				DstCoordinate.GeoLat=value[1];
				DstCoordinate.GeoHeight=value[2];
			}
		}
		public void DestinationCoordinateClean()
		{
			// NaN marks the point as empty. Comparisons with NaN are always false, so test it with
			// double.IsNaN. The datum is kept.
			DstCoordinate.GeoLon=double.NaN;
			DstCoordinate.GeoLat=double.NaN;
			DstCoordinate.GeoHeight=double.NaN;
		}
		public object DestinationCoordinateObject
		{
			get{return DstCoordinate;}
			set{DstCoordinate=(GeoCoordinate) value;}
		}
		//
		public string DestinationDatum
		{
			get{return SrcCoordinateL2P1.GeoDatum;}
			set
			{
				SrcCoordinateL1P1.GeoDatum=value;
				SrcCoordinateL1P2.GeoDatum=value;
				SrcCoordinateL2P1.GeoDatum=value;
				SrcCoordinateL2P2.GeoDatum=value;
				DstCoordinate.GeoDatum=value;
			}
		}
	}
}
