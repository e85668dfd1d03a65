/*
 * Stores two geographic points, a line type and one azimuth-distance record for the inverse
 * problem, and does no calculation itself. Points go in and out as [lon, lat, height] arrays or
 * whole coordinate objects. The record's azimuth, back azimuth, distance and units are exposed as
 * separate pass-through properties.
 */
using System;
using PCXUserControls;
using PCXLibrary;

namespace PCXModules.ModuleData
{
	/// <summary>
	/// Module data for inverse (GC)
	/// </summary>
	public class vdGCInverse
	{
		private GeoCoordinate SrcCoordinateP1;
		private GeoCoordinate SrcCoordinateP2;
        private string lineType;
		private DOAzDist AZDistInfo;
		private bool _useSelfies;

		/// <summary>
		/// Units are set to degrees and metres before SetSelfies runs, so sample data always starts
		/// in deg and m.
		/// </summary>
		public vdGCInverse(bool useSelfies)
		{
			_useSelfies=useSelfies;
			//
			SrcCoordinateP1=new GeoCoordinate();
			SrcCoordinateP2=new GeoCoordinate();
			AZDistInfo=new DOAzDist();
			//
            lineType = "Geodetic";
			AZDistInfo.AzimuthUnit=azimuthUnit.deg;
			AZDistInfo.DistanceUnit=distanceUnit.m;
			//
			if(_useSelfies==true)
			{
				this.SetSelfies();
			}
		}
		public void SetSelfies()
		{
            // Sample P2 lies one degree south and one degree west of P1 (52.95, 4.28 to 51.95,
            // 3.28). Only positions and datums are set; the azimuth-distance record is untouched.
            SrcCoordinateP1.GeoLat = 52.95;
            SrcCoordinateP1.GeoLon = 4.28;
            SrcCoordinateP1.GeoHeight = 0.0;
            SrcCoordinateP1.GeoDatum = "WGS84;WGS84;World";
            //
            SrcCoordinateP2.GeoLat = 51.95;
            SrcCoordinateP2.GeoLon = 3.28;
            SrcCoordinateP2.GeoHeight = 0.0;
            SrcCoordinateP2.GeoDatum = "WGS84;WGS84;World";
		}
		//
		public double[] SourcePointP1
		{
			get
			{
				// Longitude first, then latitude and height, in a new array on each read. The
				// setter needs at least three elements.
				double[] range={SrcCoordinateP1.GeoLon,SrcCoordinateP1.GeoLat,SrcCoordinateP1.GeoHeight};
				return range;
			}
			set
			{
				SrcCoordinateP1.GeoLon=value[0];
				SrcCoordinateP1.GeoLat=value[1];
				SrcCoordinateP1.GeoHeight=value[2];
			}
		}
		public object SourcePointP1Object
		{
			get{return SrcCoordinateP1;}
			set{SrcCoordinateP1=(GeoCoordinate) value;}
		}
		//
		public double[] SourcePointP2
		{
			get
			{
				double[] range={SrcCoordinateP2.GeoLon,SrcCoordinateP2.GeoLat,SrcCoordinateP2.GeoHeight};
				return range;
			}
			set
			{
				SrcCoordinateP2.GeoLon=value[0];
				SrcCoordinateP2.GeoLat=value[1];
				SrcCoordinateP2.GeoHeight=value[2];
			}
		}
		public object SourcePointP2Object
		{
			get{return SrcCoordinateP2;}
			set{SrcCoordinateP2=(GeoCoordinate) value;}
		}
        public string LineType
        {
            get { return lineType; }
            set { lineType = value; }
        }
		//
		public string SourceDatum
		{
			// Reads P1's datum; the setter writes both points.
			get{return SrcCoordinateP1.GeoDatum;}
			set
			{
				SrcCoordinateP1.GeoDatum=value;
				SrcCoordinateP2.GeoDatum=value;
			}
		}
		//
		public double Azimuth
		{
			get{return AZDistInfo.Azimuth;}
			set{AZDistInfo.Azimuth=value;}
		}
		/// <summary>
		/// The back azimuth is stored on its own and is not derived from Azimuth here.
		/// </summary>
		public double BWAzimuth
		{
			get{return AZDistInfo.AzimuthB;}
			set{AZDistInfo.AzimuthB=value;}
		}
		public PCXLibrary.azimuthUnit AzimuthUnit
		{
			get{return AZDistInfo.AzimuthUnit;}
			set{AZDistInfo.AzimuthUnit=value;}
		}
		public double Distance
		{
			get{return AZDistInfo.Distance;}
			set{AZDistInfo.Distance=value;}
		}
		public PCXLibrary.distanceUnit DistanceUnit
		{
			get{return AZDistInfo.DistanceUnit;}
			set{AZDistInfo.DistanceUnit=value;}
		}
	}
}
