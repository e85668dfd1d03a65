using System;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;

namespace GridService.Grids
{
  /// <summary>
  /// Height correction grid read from the XML file on the first valid query, with bilinear
  /// interpolation between the four surrounding nodes.
  /// </summary>
  public class BelgiumHGrid
  {
    // all variables
    // 'voi' variables
    private bool BelHgridloaded;
    private double[] BelHCorr;
    private GridInfo matrixInfo;

    // other variables
    private double step_size_x = double.NaN;//The increment of longitude in arc minutes for every step in the x-direction in the matrix, pre-calculated
    private double step_size_y = double.NaN;//The increment of latitude in arc minutes for every step in the y-direction in the matrix, pre-calculated
    private string df_BelHeight = string.Empty;

    public BelgiumHGrid(string HeightPath)
    {
      df_BelHeight = HeightPath;
    }
    public double GetHeight(double lon, double lat)
    {
      double H = double.NaN;
      if (!double.IsNaN(lat) && !double.IsNaN(lon))
      {
        // if not already completed, loads the data and interpolates
        if (!BelHgridloaded)
        {
          // A load that returns false is tried again on the next call.
          BelHgridloaded = LoadGridData();
        }
        if (!BelHgridloaded)
        {
          // -1 marks a grid that could not be loaded. NaN marks a point outside the grid or a node
          // without data.
          H = -1; // not loaded
        }
        else
        {
          //load the grid parameters
          //longitudinal steps (x-axis) and latitudinal step (y-axis)
          step_size_x = ((matrixInfo.EastLimit * 60 - matrixInfo.WestLimit * 60) / (matrixInfo.NrLongitudePoints - 1));
          // Steps are in arc minutes. For example, limits 2° and 6° with 41 points give (360 -
          // 120) / 40 = 6.
          step_size_y = ((matrixInfo.NorthLimit * 60 - matrixInfo.SouthLimit * 60) / (matrixInfo.NrLatitudePoints - 1));

          //CHECK IF IT'S IN THE MATRIX
          if (lon < matrixInfo.WestLimit || lon > matrixInfo.EastLimit || lat < matrixInfo.SouthLimit || lat > matrixInfo.NorthLimit)
          {
            H = double.NaN;
          }
          else
          {
            //Turn lon and lat coordinates in arc minutes in the correction matrix
            //In this case, list is too long to be searched. So only the coordinates of the nearest neighbours are calculated
            double x_ccmm = lon * 60;
            double y_ccmm = lat * 60;
            // Snapping uses multiples of the step counted from zero, so the limits must lie on
            // such multiples. For example, 261' with a 6' step gives x0 = 258 and x1 = 264.
            double x0 = x_ccmm - (x_ccmm % step_size_x);
            double x1 = x0 + step_size_x;
            double y0 = y_ccmm - (y_ccmm % step_size_y);
            double y1 = y0 + step_size_y;

            //the surrounding points have been found, check them in the matrix
            double Hcorr = CheckMatrix(x0, x1, y0, y1, lon, lat);
            if (!double.IsNaN(Hcorr))
            {
              H = Hcorr;
            }
            else
            {
              H = double.NaN;
            }
          }
        }
      }
      return H;
    }

    public GridInfo MatrixInfo
    {
      get { return matrixInfo; }
    }

    private bool LoadGridData() //Position as arc minutes
    {
      bool loaded = false;
      int nr = 0;
      // A fixed en-US format keeps '.' as the decimal separator whatever the current culture is.
      NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
      nfi.NumberDecimalDigits = 20;

      XElement matrixNode;
      // The DTD is parsed, but with no resolver, external references are not fetched.
      using (XmlReader reader = XmlReader.Create(df_BelHeight, new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Parse }))
        matrixNode = XDocument.Load(reader).Element("matrix");
      XElement information = matrixNode.Element("info");
      XElement valueset    = matrixNode.Element("vois");

      matrixInfo = new GridInfo(information);

      //array containing the correctors for the calculation is created
      BelHCorr = new double[Convert.ToInt32(matrixInfo.NrLongitudePoints * matrixInfo.NrLatitudePoints)];

      //Loop over all elements (lat-values * lon-values)
      foreach (XElement p in valueset.Elements("voi"))
      {
        int index = Convert.ToInt32(p.Element("index").Value);
        double heightCorrection;
        // A literal "NaN" becomes double.NaN, and any interpolation that touches this node then
        // yields NaN.
        if (p.Element("Hc").Value.CompareTo("NaN") == 0)
        {
          heightCorrection = double.NaN;
        }
        else
        {
          heightCorrection = Convert.ToDouble(p.Element("Hc").Value, nfi);
        }

        //the record is added to the datagrid
        BelHCorr[index] = heightCorrection;
        nr++;
      }

      // The load counts as complete only when the number of records equals the declared point
      // count.
      if (nr == matrixInfo.NrPointsInGrid)
      {
        loaded = true; //Loading was okay
      }
      return loaded; //Grid had problems, no grid available, outcome NaN
    }

    private double CheckMatrix(double xo, double x1, double yo, double y1, double Lon, double Lat)
    {// interpolation of the values is done here, at the grid points
      double res = double.NaN;
      double Hcorrxoyo = double.NaN;
      double Hcorrxoy1 = double.NaN;
      double Hcorrx1yo = double.NaN;
      double Hcorrx1y1 = double.NaN;
      double x1x0 = double.NaN;
      double x1xx = double.NaN;
      double yoyy = double.NaN;
      double y0yo = double.NaN;
      int index_ll = -1;
      int index_lr = -1;
      int index_ul = -1;
      int index_ur = -1;

      //row index = row number * total columns in a single row (not modified to prevent later confusion, using the given x and y corners)
      index_ll = (int)(Math.Round((xo - matrixInfo.WestLimit * 60) / step_size_x) + Math.Round((yo - matrixInfo.SouthLimit * 60) / step_size_y) * matrixInfo.NrLongitudePoints);
      index_ul = (int)(Math.Round((xo - matrixInfo.WestLimit * 60) / step_size_x) + Math.Round((y1 - matrixInfo.SouthLimit * 60) / step_size_y) * matrixInfo.NrLongitudePoints);
      index_lr = (int)(Math.Round((x1 - matrixInfo.WestLimit * 60) / step_size_x) + Math.Round((yo - matrixInfo.SouthLimit * 60) / step_size_y) * matrixInfo.NrLongitudePoints);
      index_ur = (int)(Math.Round((x1 - matrixInfo.WestLimit * 60) / step_size_x) + Math.Round((y1 - matrixInfo.SouthLimit * 60) / step_size_y) * matrixInfo.NrLongitudePoints);

      //the values for x and y must be transformed into degrees once again
      xo = xo / (60);
      x1 = x1 / (60);
      yo = yo / (60);
      y1 = y1 / (60);

      //check which point is round point
      if (Math.Abs(xo - Lon) < 0.0000004 && Math.Abs(yo - Lat) < 0.0000004)
      {
        res = BelHCorr[index_ll]; 
      } 
      else 
      {
        Hcorrxoyo = BelHCorr[index_ll]; 
      }

      if (Math.Abs(xo - Lon) < 0.0000004 && Math.Abs(y1 - Lat) < 0.0000004)
      {
        res = BelHCorr[index_ul]; 
      } 
      else 
      {
        Hcorrxoy1 = BelHCorr[index_ul];
      }

      if (Math.Abs(x1 - Lon) < 0.0000004 && Math.Abs(yo - Lat) < 0.0000004)
      {
        res = BelHCorr[index_lr]; 
      }
      else 
      {
        Hcorrx1yo = BelHCorr[index_lr];
      }

      if (Math.Abs(x1 - Lon) < 0.0000004 && Math.Abs(y1 - Lat) < 0.0000004) 
      {
        res = BelHCorr[index_ur]; 
      } 
      else 
      {
        Hcorrx1y1 = BelHCorr[index_ur];
      }

      //the points are all calculated
      if ((!double.IsNaN(Hcorrxoyo)) && (!double.IsNaN(Hcorrxoy1)) && (!double.IsNaN(Hcorrx1yo)) && (!double.IsNaN(Hcorrx1y1)))
      {
        // The weights of each pair sum to 1. A point a quarter of the way from xo gives 0.75 for
        // xo and 0.25 for x1.
        x1x0 = (Lon - x1) / (xo - x1);
        x1xx = (Lon - xo) / (x1 - xo);
        yoyy = (Lat - y1) / (yo - y1);
        y0yo = (Lat - yo) / (y1 - yo);
        res = Hcorrxoyo * x1x0 * yoyy + Hcorrxoy1 * x1x0 * y0yo + Hcorrx1yo * x1xx * yoyy + Hcorrx1y1 * x1xx * y0yo;
      }
      //return the calculated value. The three exceptions are handled in the calling function
      return res;
    }
  }
}
