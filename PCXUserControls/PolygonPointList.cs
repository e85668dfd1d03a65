/*
 * Holds a titled list of polygon points, storing coordinates as text, and numbers each point by
 * its position when it is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PCXUserControls
{  
   public class PolygonPointList
   {
      public PolygonPointList() { }
      private List<PolygonPoint> _pointsList;

      public string Title { get; set; }

      public void AddToList(double Lat, double Lon, string PointType)
      {
         // The list is created on the first add, so ListOfPoints returns null until a point is
         // added or a list is assigned.
         if (_pointsList == null)
         {
            _pointsList = new List<PolygonPoint>();
         }
         // The count before adding becomes the number, so the numbers start at 0 and continue from
         // any list assigned through ListOfPoints.
         int nr = _pointsList.Count();
         _pointsList.Add(new PolygonPoint(nr, Lat, Lon, PointType));
      }
      public List<PolygonPoint> ListOfPoints
      {
         get
         {
            return _pointsList;
         }
         set
         {
            _pointsList = value;
         }
      }
      public class PolygonPoint
      {
         #region Constructor
         public PolygonPoint() { }
         public PolygonPoint(int nr, double phi, double Lambda, string type)
         {
            PointNr = nr;
            // Coordinates are turned into text with Convert.ToString, which uses the current
            // culture's decimal separator.
            PointLat = Convert.ToString(phi);
            PointLon = Convert.ToString(Lambda);
            LegType = type;
         }
         #endregion
         #region Properties
         public int PointNr { get; set; }
         public string PointLat { get; set; }
         public string PointLon { get; set; }
         public string LegType { get; set; }
         #endregion
      }
   }
}
