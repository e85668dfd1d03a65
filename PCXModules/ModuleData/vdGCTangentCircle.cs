/*
 * Stores the data for tangents from a point to a circle, and does no calculation itself. It holds
 * the origin point, the circle centre, a radius record and two tangent results, each with a point
 * and an azimuth-distance record. The Init* methods replace the three records with ones supplied
 * by the caller. After that, the radius and tangent properties read and write those supplied
 * objects. Datum setters push one string onto all four points, and tangent points can be reset to
 * NaN.
 */
using System;
using PCXUserControls;
using PCXLibrary;

namespace PCXModules.ModuleData
{
	/// <summary>
	/// Module data for tangit circle (GC)
	/// </summary>
	public class vdGCTangentCircle
	{
		private GeoCoordinate SrcCoordinatePoint;
        private string SrcLineType;
		private GeoCoordinate SrcCoordinateCC;
		/// <summary>
		/// Replaced by InitCircleRad. Until then, CircleRadius writes go to the constructor's
		/// record and are lost when it is replaced.
		/// </summary>
		private DOAzDist SrcCircleRadiusInfo;
        /// <summary>
        /// Line type text for the radius, kept apart from the tangent line type.
        /// </summary>
        private string SrcRadiusType;
		//
		private GeoCoordinate DstTangentL1;
		private DOAzDist DstTangentL1Info;
		private GeoCoordinate DstTangentL2;
		private DOAzDist DstTangentL2Info;
		//
		private bool _useSelfies;

		public vdGCTangentCircle(bool useSelfies)
		{
			_useSelfies=useSelfies;
			//
			SrcCoordinatePoint=new GeoCoordinate();
			SrcCoordinateCC=new GeoCoordinate();
			SrcCircleRadiusInfo=new DOAzDist();
			DstTangentL1=new GeoCoordinate();
			DstTangentL1Info=new DOAzDist();
			DstTangentL2=new GeoCoordinate();
			DstTangentL2Info=new DOAzDist();
			//
			SrcLineType="Geodetic";
			// Copies "Geodetic" into the radius type. Afterwards the two fields are independent,
			// and setting TangentLineType does not change CircleRadiusLineType.
			SrcRadiusType=SrcLineType;
			//
			if(useSelfies==true){this.SetSelfies();}
		}
		public void SetSelfies()
		{
			// Sample origin at lat 52.95 lon 4.28 and centre at lat 52.50 lon 4.00. No radius is
			// set here; the sample radius comes from InitCircleRad.
			SrcCoordinatePoint.GeoLat=52.95;
			SrcCoordinatePoint.GeoLon=04.28;
			SrcCoordinatePoint.GeoHeight=0.0;
			SrcCoordinatePoint.GeoDatum="WGS84;WGS84;World";
			//
			SrcCoordinateCC.GeoLat=52.50;
			SrcCoordinateCC.GeoLon=04.00;
			SrcCoordinateCC.GeoHeight=0.0;
			SrcCoordinateCC.GeoDatum="WGS84;WGS84;World";
			//
			DstTangentL1.GeoDatum="WGS84;WGS84;World";
			DstTangentL2.GeoDatum="WGS84;WGS84;World";
		}
		//
		public double[] OriginCoordinate
		{
			get
			{
				// Longitude, latitude, height order, in a new array on each read; the setter needs
				// three elements.
				double[] range={SrcCoordinatePoint.GeoLon,SrcCoordinatePoint.GeoLat,SrcCoordinatePoint.GeoHeight};
				return range;
			}
			set
			{
				SrcCoordinatePoint.GeoLon=value[0];
				SrcCoordinatePoint.GeoLat=value[1];
				SrcCoordinatePoint.GeoHeight=value[2];
			}
		}
		public object OriginCoordinateObject
		{
			get{return SrcCoordinatePoint;}
			set{SrcCoordinatePoint=(GeoCoordinate) value;}
		}
        public string TangentLineType
        {
            get { return SrcLineType; }
            set { SrcLineType = value; }
        }
		//
		public string SourceDatum
		{
			// Reads the origin's datum; this setter and DestinationDatum's both write all four
			// points.
			get{return SrcCoordinatePoint.GeoDatum;}
			set
			{
				SrcCoordinatePoint.GeoDatum=value;
				SrcCoordinateCC.GeoDatum=value;
				DstTangentL1.GeoDatum=value;
				DstTangentL2.GeoDatum=value;
			}
		}
		//
		public double[] CircleCentrePoint
		{
			get
			{
				double[] range={SrcCoordinateCC.GeoLon,SrcCoordinateCC.GeoLat,SrcCoordinateCC.GeoHeight};
				return range;
			}
			set
			{
				SrcCoordinateCC.GeoLon=value[0];
				SrcCoordinateCC.GeoLat=value[1];
				SrcCoordinateCC.GeoHeight=value[2];
			}
		}
		public object CircleCentrePointObject
		{
			get{return SrcCoordinateCC;}
			set{SrcCoordinateCC=(GeoCoordinate) value;}
		}
        public double CircleRadius
        {
            // Passes through to whichever record is current, so after InitCircleRad it reads and
            // writes the caller's record.
            get { return SrcCircleRadiusInfo.Distance; }
            set { SrcCircleRadiusInfo.Distance = value; }
        }
        public distanceUnit CircleRadiusUnit
        {
            get { return SrcCircleRadiusInfo.DistanceUnit; }
            set { SrcCircleRadiusInfo.DistanceUnit = value; }
        }
        public string CircleRadiusLineType
        {
            get { return SrcRadiusType; }
            set { SrcRadiusType = value; }
        }
		//
		public string DestinationDatum
		{
			// Reads tangent point 1; it matches SourceDatum after either setter because both write
			// every point.
			get{return DstTangentL1.GeoDatum;}
			set
			{
				SrcCoordinatePoint.GeoDatum=value;
				SrcCoordinateCC.GeoDatum=value;
				DstTangentL1.GeoDatum=value;
				DstTangentL2.GeoDatum=value;
			}
		}
		//
		public double[] TangentLine1Point
		{
			get
			{
				double[] range={DstTangentL1.GeoLon,DstTangentL1.GeoLat,DstTangentL1.GeoHeight};
				return range;
			}
			set
			{
				DstTangentL1.GeoLon=value[0];
				DstTangentL1.GeoLat=value[1];
				DstTangentL1.GeoHeight=value[2];
			}
		}
		public void TangentLine1PointClean()
		{
			// NaN marks the point empty; test with double.IsNaN. The datum is kept.
			DstTangentL1.GeoLon=double.NaN;
			DstTangentL1.GeoLat=double.NaN;
			DstTangentL1.GeoHeight=double.NaN;
		}
		public object TangentLine1PointObject
		{
			get{return DstTangentL1;}
			set{DstTangentL1=(GeoCoordinate) value;}
		}
		//
		public double TangentLine1Azimuth
		{
			get{return DstTangentL1Info.Azimuth;}
			set{DstTangentL1Info.Azimuth=value;}
		}
		public double TangentLine1BAzimuth
		{
			get{return DstTangentL1Info.AzimuthB;}
			set{DstTangentL1Info.AzimuthB=value;}
		}
		public PCXLibrary.azimuthUnit TangentLine1AzimuthUnit
		{
			get{return DstTangentL1Info.AzimuthUnit;}
			set{DstTangentL1Info.AzimuthUnit=value;}
		}
		public double TangentLine1Distance
		{
			get{return DstTangentL1Info.Distance;}
			set{DstTangentL1Info.Distance=value;}
		}
		public PCXLibrary.distanceUnit TangentLine1DistanceUnit
		{
			get{return DstTangentL1Info.DistanceUnit;}
			set{DstTangentL1Info.DistanceUnit=value;}
		}
		//
		public double[] TangentLine2Point
		{
			get
			{
				double[] range={DstTangentL2.GeoLon,DstTangentL2.GeoLat,DstTangentL2.GeoHeight};
				return range;
			}
			set
			{
				DstTangentL2.GeoLon=value[0];
				DstTangentL2.GeoLat=value[1];
				DstTangentL2.GeoHeight=value[2];
			}
		}
		public void TangentLine2PointClean()
		{
			DstTangentL2.GeoLon=double.NaN;
			DstTangentL2.GeoLat=double.NaN;
			DstTangentL2.GeoHeight=double.NaN;
		}
		public object TangentLine2PointObject
		{
			get{return DstTangentL2;}
			set{DstTangentL2=(GeoCoordinate) value;}
		}
		//
		public double TangentLine2Azimuth
		{
			get{return DstTangentL2Info.Azimuth;}
			set{DstTangentL2Info.Azimuth=value;}
		}
		public double TangentLine2BAzimuth
		{
			get{return DstTangentL2Info.AzimuthB;}
			set{DstTangentL2Info.AzimuthB=value;}
		}
		public PCXLibrary.azimuthUnit TangentLine2AzimuthUnit
		{
			get{return DstTangentL2Info.AzimuthUnit;}
			set{DstTangentL2Info.AzimuthUnit=value;}
		}
		public double TangentLine2Distance
		{
			get{return DstTangentL2Info.Distance;}
			set{DstTangentL2Info.Distance=value;}
		}
		public PCXLibrary.distanceUnit TangentLine2DistanceUnit
		{
			get{return DstTangentL2Info.DistanceUnit;}
			set{DstTangentL2Info.DistanceUnit=value;}
		}
        public void InitCircleRad(DOAzDist dad)
        {
            // The field now refers to the object passed in, and the radius properties act on it
            // from here on. When _useSelfies was given to the constructor, a sample radius is
            // written into it. That radius is 1000.0, or 0.5399568 if the record's unit is already
            // NM, so the result depends on the unit set before this call.
            SrcCircleRadiusInfo = dad;
            //
            if (_useSelfies == true)
            {
                SrcCircleRadiusInfo.Distance = 1000.0;
                if (SrcCircleRadiusInfo.DistanceUnit == PCXLibrary.distanceUnit.NM)
                {
                    SrcCircleRadiusInfo.Distance = 0.5399568;
                }
                SrcCircleRadiusInfo.Difference = 0.0;
            }
        }
		public void InitDstL1AziDis(DOAzDist dad)
		{
			// Replaces the tangent 1 record. Values set earlier through the TangentLine1*
			// properties stayed on the old record and are not carried over.
			DstTangentL1Info=dad;
		}
		public void InitDstL2AziDis(DOAzDist dad)
		{
			DstTangentL2Info=dad;
		}
	}
}
