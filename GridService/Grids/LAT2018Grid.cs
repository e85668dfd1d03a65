using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;

namespace GridService.Grids
{
  public class LAT2018Grid
  {
    private string df_LAT2018 = string.Empty;
    private bool gridloaded;
    private double[] LATzCorr;
    private GridInfo matrixInfo;

    public void SetDataPath(string Lat2018Path)
    {
      df_LAT2018 = Lat2018Path;
    }

    public double[] Interpolate(double Xdeg, double Ydeg)//position in degrees
    {
      // fetches the correspondant grid point-value
      // for the given (X,Y)-values of the point to be converted (located within the calculated grid)
      // long/lat in DEGREES

      // an array will be returned with the grid value and a status flag
      var res = new double[2];
      // A NaN coordinate returns {0, 0} without loading the grid. Status in res[1]: -1 not loaded,
      // 0 outside the grid, 1 found.
      if (!double.IsNaN(Xdeg) && !double.IsNaN(Ydeg))
      {
        // if not already completed, loads the data
        if (!gridloaded)
        {
          // A failed load leaves gridloaded false, so each later call reads the file again.
          gridloaded = LoadGridData();
        }
        if (!gridloaded)
        {
          res[0] = double.NaN; //not loaded
          res[1] = -1;         //not loaded
        }
        else
        {
          // load the grid parameters
          //longitudinal steps (x-axis) and latitudinal step (y-axis)
          double step_lon = ((matrixInfo.EastLimit - matrixInfo.WestLimit) / (matrixInfo.NrLongitudePoints - 1));
          double step_lat = ((matrixInfo.NorthLimit - matrixInfo.SouthLimit) / (matrixInfo.NrLatitudePoints - 1));

          // checks if it's in the matrix
          if (Xdeg <= matrixInfo.WestLimit + step_lon || Xdeg >= matrixInfo.EastLimit - step_lon ||
              Ydeg <= matrixInfo.SouthLimit + step_lat || Ydeg >= matrixInfo.NorthLimit - step_lat)
          {   // No proper value found
            // The limits are shrunk by one step on every side, so points within one step of an
            // edge report status 0.
            res[0] = double.NaN;
            res[1] = 0;
          }
          else
          {  // Find the proper value in the Areagrid
            // Takes the node at or below-left of the point, with no blending of neighbours, e.g.
            // West 3.0, step 0.5 and X 4.2 give column 2.
            int xindex  = (int)((Xdeg - matrixInfo.WestLimit) / step_lon);
            // Values are stored row by row: row 3 with 10 longitude points starts at 30, so column
            // 2 is index 32.
            int yindex  = (int)((Ydeg - matrixInfo.SouthLimit) / step_lat)*(int)matrixInfo.NrLongitudePoints;
            int index   = yindex + xindex; 
            res[0] = LATzCorr[index];
            res[1] = 1;
          }
        }
      }
      //return the found value. The exceptions are handled in the calling function
      return res;
    }

    private bool LoadGridData()
    {
      bool loaded = false;
      int nr = 0;
      NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
      nfi.NumberDecimalDigits = 20;

      XElement matrixNode;
      // Read and parse errors are not caught here and propagate out of Interpolate.
      using (XmlReader reader = XmlReader.Create(df_LAT2018, new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Parse }))
        matrixNode = XDocument.Load(reader).Element("matrix");
      XElement information = matrixNode.Element("info");
      XElement valueset    = matrixNode.Element("vois");

      matrixInfo = new GridInfo(information);

      // to prevent if using the wrong area's transfrimation, an array is created beforehand and filled with 'Double.NaN'
      var ngrid = Convert.ToInt32(matrixInfo.NrLongitudePoints * matrixInfo.NrLatitudePoints);
      // Nodes without a voi entry stay NaN.
      this.LATzCorr = Enumerable.Repeat(double.NaN, ngrid).ToArray();

      // loops over all elements and puts data in a array
      foreach (XElement t in valueset.Elements("voi"))
      {
        // An index outside 0 to ngrid-1 throws.
        int index = Convert.ToInt32(t.Element("index").Value);
        double zc;
        if (t.Element("Zc").Value.CompareTo("NaN") == 0)
        {
          zc = double.NaN;
        }
        else
        {
          zc = Convert.ToDouble(t.Element("Zc").Value, nfi);
        }
        this.LATzCorr[index] = zc;
        nr++;
      }

      // This counts voi entries, so a duplicate index counts twice toward NRPOINTS.
      if (nr == Convert.ToInt32(matrixInfo.NrPointsInGrid)) //all values are loaded
      {
        loaded = true;
      }
      return loaded;
    }
  }
}
