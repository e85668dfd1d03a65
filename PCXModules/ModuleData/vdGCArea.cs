/*
 * Collects the vertices of a polygon one at a time. SrcCoordinate and lineType act as an editing
 * buffer that callers fill through SourcePoint, SourceDatum, SourcePointObject and LineType.
 * AddPoint or ReplacePoint then stores a CopyCoord() of the point in AreaPointsList, paired with
 * the current leg type, and SetPoint loads a stored vertex back into the buffer. The list is read
 * out either as a PolygonPointList or as a flat array of numbers. AreaSize and AreaUnit are only
 * stored here and are not computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using PCXUserControls;

using PCXLibrary;

namespace PCXModules.ModuleData
{
  public class vdGCArea
  {
    private GeoCoordinate SrcCoordinate;
    private string lineType;
    private areaUnit _areaUnit;
    private double _areaSize;
    private List<Coordinate> AreaPointsList;

    private PolygonPointList PPL;

    //------------------------------------
    //Constructor
    //------------------------------------
    public vdGCArea(bool useSelfies)
    {
      SrcCoordinate = new GeoCoordinate();
      AreaPointsList = new List<Coordinate>();
      PPL = new PolygonPointList();
      PPL.Title = "Polygon Points List";
      lineType = "Geodetic";

      if (useSelfies)
        SetSelfies();
    }

    //--------------------------------
    //VMD for Source
    //Set some values, etc. 
    //--------------------------------
    public void SetSelfies()
    {
      SrcCoordinate.IDnr = 1;  //SourcePoint-Like -> PointsytemId
      SrcCoordinate.GeoLat = 52.95;
      SrcCoordinate.GeoLon = 4.28;
      SrcCoordinate.GeoHeight = 0.0000;
      SrcCoordinate.GeoDatum = "WGS84;WGS84;World";
    }

    public double[] SourcePoint
    {
      set
      {
        SrcCoordinate.GeoLon = value[0];
        SrcCoordinate.GeoLat = value[1];
        SrcCoordinate.GeoHeight = value[2];
      }
      get
      {
        return new double[3] { SrcCoordinate.GeoLon, SrcCoordinate.GeoLat, SrcCoordinate.GeoHeight };
      }
    }

    public object SourcePointObject
    {
      set { SrcCoordinate = (GeoCoordinate)value; }
      get { return SrcCoordinate.CopyCoord(); }
    }

    public string SourceDatum
    {
      set { SrcCoordinate.GeoDatum = value; }
      get { return SrcCoordinate.GeoDatum; }
    }

    public string LineType
    {
      get
      {
        return lineType;
      }
      set
      {
        lineType = value;
      }
    }

    public PolygonPointList ListOfAreaPoints()
    {
      // The list is reset before it is refilled so that repeated calls do not append duplicates;
      // the same PPL object is returned each time.
      PPL.ListOfPoints = new List<PolygonPointList.PolygonPoint>();
      foreach (Coordinate c in AreaPointsList)
      {
        // Latitude is passed before longitude here, unlike the SourcePoint arrays.
        PPL.AddToList(c.Point.GeoLat, c.Point.GeoLon, c.LegType);
      }
      return PPL;
    }

    public void AddPoint()
    {
      AreaPointsList.Add(new Coordinate(SrcCoordinate.CopyCoord(), LineType));
    }

    public void ReplacePoint(int AtPoint)
    {
      // An index outside the list makes RemoveAt throw ArgumentOutOfRangeException before anything
      // is inserted. A valid index keeps the list length and the order of the other vertices.
      AreaPointsList.RemoveAt(AtPoint);
      AreaPointsList.Insert(AtPoint, new Coordinate(SrcCoordinate.CopyCoord(), LineType));
    }

    public void RemovePoint(int index)
    {
      // Passing -1 clears every vertex, and any other index outside 0..Count-1 is ignored without
      // error.
      if (index == -1)
      {
        AreaPointsList = new List<Coordinate>();
        return;
      }
      if (index >= 0 && index < AreaPointsList.Count)
      {
        AreaPointsList.RemoveAt(index);
      }
    }

    public void SetPoint(int Index)
    {
      if (Index >= 0 && Index < AreaPointsList.Count)
      {
        Coordinate coor = AreaPointsList.ElementAt(Index);
        // The point is loaded through CopyCoord(), in the same way AddPoint and ReplacePoint store
        // points. An out-of-range Index leaves the buffer unchanged.
        this.SourcePointObject = coor.Point.CopyCoord();
        this.LineType = coor.LegType;
      }
    }

    public double[] AreaPointsToArray()
    {
      // Each vertex takes three slots: latitude, longitude, then a leg code. Two vertices give six
      // values, and an empty list gives an empty array.
      double[] arr = new double[AreaPointsList.Count * 3];
      int cnt = 0;
      foreach (Coordinate c in AreaPointsList)
      {
        arr[cnt] = c.Point.GeoLat;
        arr[cnt + 1] = c.Point.GeoLon;
        // The code is 10.0 when the leg type starts with "L" or "l" and 100.0 otherwise, so
        // "Geodetic" gives 100.0. An empty LegType makes Substring throw
        // ArgumentOutOfRangeException.
        arr[cnt + 2] = (c.LegType.Substring(0, 1).ToUpper().CompareTo("L") == 0 ? 10.0 : 100.0);
        cnt += 3;
      }
      return arr;
    }

    public double AreaSize
    {
      get { return _areaSize; }
      set { _areaSize = value; }
    }

    public areaUnit AreaUnit
    {
      get { return _areaUnit; }
      set { _areaUnit = value; }
    }
   }

   /// <summary>
   /// Pairs one polygon vertex with the leg type that was current when the vertex was stored.
   /// </summary>
   public class Coordinate
   {
     public GeoCoordinate Point { get; set; }
     public string LegType { get; set; }

     public Coordinate(GeoCoordinate point, string legType)
     {
       this.Point = point;
       this.LegType = legType;
     }
    }
}
