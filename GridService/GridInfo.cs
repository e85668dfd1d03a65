using System;
using System.Xml.Linq;
using System.Globalization;

namespace GridService
{
  //Holds the Grid meta-information xml-tag.
  public class GridInfo
  {
    private string _unit;//Type of grid-unit (angles)
    //The <GridSize> meta-data
    private int _nrPointsInMatrix;//In case of complete grid coverage, the number of points in the matrix
    private double _nrXpt, _nrYpt;//Number of longitude and laitutde points
    //The <UpperLeftCorner> and <LowerRightCorner> meta-data
    private double _LLX, _LLY, _URX, _URY;// Coordinates of the lower left and upper right corners
    // The <GridStep> meta-data
    private double _XstepSize, _YstepSize;// Steps in grid longitude and latitude, calculated
    // The <crs> and <ValueUnit> meta-data
    private string _crsF, _crsT;// Base and destination geo-datum
    private string _valUnit;// value unit for the grid
    // The <additional info> meta-data
    private string _annex;//Comment
    private XElement _xannex;//Comment as xml element (could be formatted in forms)
    private DateTime _date;
    private string _description;
    private string _name;

    private NumberFormatInfo nfi;

    public GridInfo(XElement infotag)
    {
      //Load the xml grid info
      nfi = new CultureInfo("en-US", false).NumberFormat;
      nfi.NumberDecimalDigits = 20;
      // Tag names are matched case-insensitively. Unknown tags are skipped, and the fields of a
      // section that is absent keep their defaults.
      foreach (XElement t in infotag.Elements())
      {
        switch (t.Name.ToString().ToUpper())
        {
          case "METRIC" :
            // If both METRIC and NTV2 are present, the later one overwrites the fields they share.
            FillMetric(t);//File framework independent NRCAN-grid
            break;
          case "NTV2":
            FillNTv2(t);//File NTv2-grid
            break;
          case "COMMENT":
            FillComment(t);//Grid comment
            break;
        }
      }
    }

    public string GridUnit
    {
      get { return _unit; }
    }
    public int NrPointsInGrid
    {
      get { return _nrPointsInMatrix; }
    }
    public string BaseCRS
    {
      get { return _crsF; }
    }
    public string DestCRS
    {
      get { return _crsT; }
    }
    public string ValueUnit
    {
      get { return _valUnit; }
    }
    public string GridName
    {
      get { return _name; }
    }
    public DateTime GridDate
    {
      get { return _date; }
    }
    public string AdditionalInfo
    {
      get { return _annex; }
    }
    public XElement XAdditionalInfo
    {
      get { return _xannex; }
    }

    public string Description
    {
      get { return _description; }
    }

    //Properties of the defining corners of the grid with 'X' as if they belong to a mathematical coordiante systems. 
    //'Y' is the latitude and 'X' is the longitude.
    public double EastLimit
    {
      get { return _URX; }
    }

    public double WestLimit
    {
      get { return _LLX; }
    }

    public double SouthLimit
    {
      get { return _LLY; }
    }

    public double NorthLimit
    {
      get { return _URY; }
    }

    public double LatitudeStep
    {
      get { return _YstepSize; }
    }

    public double LongitudeStep
    {
      get { return _XstepSize; }
    }

    public double NrLatitudePoints
    {
      get { return _nrYpt; }
    }

    public double NrLongitudePoints
    {
      get { return _nrXpt; }
    }

    private void FillMetric(XElement metricnode)
    {
      //Assuming there is an information node, obtain grid values from that information node

      foreach (XElement t in metricnode.Elements())
      {
        // Each recognised tag overwrites its field, so a repeated tag keeps its last value.
        switch (t.Name.ToString().ToUpper())
        {
          case "UNIT":
            _unit = t.Value;
            break;
          case "NRXPOINT":
            _nrXpt = Convert.ToDouble(t.Value, nfi);
            break;
          case "NRYPOINT":
            _nrYpt = Convert.ToDouble(t.Value, nfi);
            break;
          case "NRPOINTS":
            _nrPointsInMatrix = Convert.ToInt32(t.Value);
            break;
          case "LOWERLEFTCORNER":
            // A corner without an X or Y child throws, because Element returns null.
            _LLX = Convert.ToDouble(t.Element("X").Value, nfi);
            _LLY = Convert.ToDouble(t.Element("Y").Value, nfi);
            break;
          case "UPPERRIGHTCORNER":
            _URX = Convert.ToDouble(t.Element("X").Value, nfi);
            _URY = Convert.ToDouble(t.Element("Y").Value, nfi);
            break;
          case "CRS":
            _crsF = t.Value;
            break;
          case "VALUEUNIT":
            _valUnit = t.Value;
            break;
        }
      }

      // Steps come from the corners and point counts, e.g. LLX 3.0, URX 7.0 and 5 points give a
      // step of 1.0. With a single point the divisor is zero and the step becomes infinity or NaN.
      _XstepSize = (_URX - _LLX) / (_nrXpt - 1);
      _YstepSize = (_URY - _LLY) / (_nrYpt - 1);
      // A METRIC grid carries a single CRS, so the destination is left empty.
      _crsT = string.Empty;
    }

    private void FillNTv2(XElement NTv2node)
    {
      // Assuming there is an information node, obtain grid values from that information node

      foreach (XElement t in NTv2node.Elements())
      {
        switch (t.Name.ToString().ToUpper())
        {
          case "UNIT":
            _unit = t.Value;
            break;
          case "SOUTH":
            _LLY = Convert.ToDouble(t.Value, nfi);
            break;
          case "NORTH":
            _URY = Convert.ToDouble(t.Value, nfi);
            break;
          case "EAST":
            _URX = Convert.ToDouble(t.Value, nfi);
            break;
          case "WEST":
            _LLX = Convert.ToDouble(t.Value, nfi);
            break;
          case "LATSTEPSIZE":
            _YstepSize = Convert.ToDouble(t.Value, nfi);
            break;
          case "LONGSTEPSIZE":
            _XstepSize = Convert.ToDouble(t.Value, nfi);
            break;
          case "NRPOINTS":
            _nrPointsInMatrix = Convert.ToInt32(t.Value);
            break;
          case "SYSTEM_F":
            _crsF = t.Value;
            break;
          case "SYSTEM_T":
            _crsT = t.Value;
            break;
        }
      }

      _nrXpt = (int)((_LLX - _URX) / _XstepSize) + 1;
      // The int cast truncates, so a span that is not a whole number of steps loses the partial
      // cell: a span of 10.5 with step 2 gives 5 + 1 = 6 points.
      _nrYpt = (int)((_URY - _LLY) / _YstepSize) + 1;
    }
    private void FillComment(XElement Commentnode)
    {
      // Assumes a comment node
      foreach (XElement t in Commentnode.Elements())
      {
        switch (t.Name.ToString().ToUpper())
        {
          case "NAME":
            _name = t.Value;
            break;
          case "DATE":
            // Only an exact yyyyMMdd value is accepted. Any other text sets the date to the
            // current UTC time.
            if (!DateTime.TryParseExact(t.Value, "yyyyMMdd", null, DateTimeStyles.None, out _date))
              _date = DateTime.UtcNow;
            break;
          case "DESCRIPTION":
            _description = t.Value;
            break;
          case "ANNEX":
            // Exactly one of the two annex fields holds content: the element when it has children,
            // otherwise the plain text.
            if (t.HasElements)
            {// store a formatted annex
              _xannex = t;
              _annex = string.Empty;
            }
            else
            {
              _annex = t.Value;
              _xannex = null;
            }
            break;
        }

      }

    }
  }
}
