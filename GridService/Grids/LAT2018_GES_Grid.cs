using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;

namespace GridService.Grids
{
  /// <summary>
  /// Nearest-node lookup of geoid, ellipsoid and separation values from an XML matrix. The file is
  /// read once, on the first call or when a subclass asks for it.
  /// </summary>
  public class LAT2018GESGrid
  {
    private string df_LAT2018 = string.Empty;
    protected bool gridloaded;
    private double[] LATgeoid;
    private double[] LATellips;
    private double[] LATsepar;
    private GridInfo matrixInfo;

    public void SetDataPath(string Lat2018Path)
    {
      df_LAT2018 = Lat2018Path;
    }

    /// <summary>
    /// Returns [geoid, ellips, separation, status]. Status is -1 when the grid is not loaded, 0
    /// outside the grid and 1 when found. NaN input returns all four as 0.
    /// </summary>
    public double[] Interpolate(double Xdeg, double Ydeg)
    {
      // fetches the correspondant grid point-values
      // for the given (X,Y)-values of the point to be converted (located within the calculated grid)
      // long/lat in DEGREES
      // 'res' holds the grid values and a status flag and will be returned by the function
      var res = new double[4];
      if (!double.IsNaN(Xdeg) && !double.IsNaN(Ydeg))
      {
        // if not already completed, loads the data
        if (!gridloaded)
        {
          // A failed load leaves the flag false, so every later call reads the file again.
          gridloaded = LoadGridData();
        }
        if (!gridloaded)
        {
          res[0] = double.NaN; //not loaded
          res[1] = double.NaN; //not loaded
          res[2] = double.NaN; //not loaded
          res[3] = -1;         //not loaded
        }
        else
        {
          //load the grid parameters
          //longitudinal steps (x-axis) and latitudinal step (y-axis)
          double step_lon = ((matrixInfo.EastLimit - matrixInfo.WestLimit) / (matrixInfo.NrLongitudePoints - 1));
          double step_lat = ((matrixInfo.NorthLimit - matrixInfo.SouthLimit) / (matrixInfo.NrLatitudePoints - 1));

          //check if it's in the matrix
          if (Xdeg <= matrixInfo.WestLimit + step_lon || Xdeg >= matrixInfo.EastLimit - step_lon ||
              Ydeg <= matrixInfo.SouthLimit + step_lat || Ydeg >= matrixInfo.NorthLimit - step_lat)
          {   // No proper value found
            res[0] = double.NaN;
            res[1] = double.NaN;
            res[2] = double.NaN;
            res[3] = 0;
          }
          else
          {  // Find the proper value in the Areagrid
            // The bounds test keeps one step clear of every edge. The index truncates to the node
            // west and south of the point and does not interpolate: West 0, step 0.5 and X 2.3
            // give column 4.
            int xindex  = (int)((Xdeg - matrixInfo.WestLimit) / step_lon);
            int yindex  = (int)((Ydeg - matrixInfo.SouthLimit) / step_lat) * (int)matrixInfo.NrLongitudePoints;
            //result array contains [geoid,ellips,separation,status]
            int index   = yindex + xindex;
            // A node absent from the file reads as NaN but still reports status 1.
            res[0] = LATgeoid[index];
            res[1] = LATellips[index];
            res[2] = LATsepar[index];
            res[3] = 1;
          }
        }
      }
      //return the found values. The exceptions are handled in the calling function
      return res;
    }

    protected bool LoadGridData()
    {
      bool loaded = false;
      int nr      = 0;
      // define separator and number of decimal places
      NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
      nfi.NumberDecimalDigits = 20;

      XElement matrixNode;
      // With a null resolver the DTD is parsed but no external resource is fetched.
      using (XmlReader reader = XmlReader.Create(df_LAT2018, new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Parse }))
        matrixNode = XDocument.Load(reader).Element("matrix");
      XElement information = matrixNode.Element("info");
      XElement valueset    = matrixNode.Element("vois");

      matrixInfo = new GridInfo(information);

      // to prevent if using the wrong area's transfrimation, an array is created beforehand and filled with 'Double.NaN'
      var ngrid = Convert.ToInt32(matrixInfo.NrLongitudePoints * matrixInfo.NrLatitudePoints);
      this.LATgeoid   = Enumerable.Repeat(double.NaN, ngrid).ToArray();
      this.LATellips  = Enumerable.Repeat(double.NaN, ngrid).ToArray();
      this.LATsepar   = Enumerable.Repeat(double.NaN, ngrid).ToArray();

      foreach (XElement t in valueset.Elements("voi"))
      {
        int index       = Convert.ToInt32(t.Element("index").Value);
        this.LATgeoid[index]  = Convert.ToDouble(t.Element("Gc").Value, nfi);
        this.LATellips[index] = Convert.ToDouble(t.Element("Ec").Value, nfi);
        this.LATsepar[index]  = Convert.ToDouble(t.Element("Sc").Value, nfi);
        nr++;
      }

      // Counts as loaded only when the number of voi elements equals NrPointsInGrid. A repeated
      // index counts twice, and an index beyond the grid throws.
      if (nr == Convert.ToInt32(matrixInfo.NrPointsInGrid)) 
      {
        loaded = true;
      }
      return loaded;
    }
  }
}
