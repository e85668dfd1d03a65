/*
 * Reads one XML file at construction. Each Station element's latitude and longitude go into a
 * two-dimensional kd-tree that maps the point to the station ID. Its Velocities element is stored
 * under the same ID in an in-memory element. Callers search StationTree for nearby station IDs,
 * then pass an ID to GetStationVelocity to get that station's velocities.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using KdTree;
using KdTree.Math;

namespace GridService.Grids
{
  public class EurefStations
  {
    //xml-file to read station info and velocities from
    private KdTree<double, string> _stationtree;
    private XElement TheVelocities;

    public EurefStations(string EurefStationsFile)
    {
      int count = 0;
      // Must be created before ReadStatTree runs, because that method appends one VelocityID entry
      // per station to it; the station count it returns is discarded.
      TheVelocities = new  XElement("VelocityIDs");
      _stationtree = ReadStatTree(EurefStationsFile, out count);
    }
    //Returns reference to the station-tree, to find nearby stations in the kd-treed
    public KdTree<double, string> StationTree { get { return _stationtree; } }

    //Returns the velocities for the requested station
    public XElement GetStationVelocity(string statID)
    {
      XElement velout   = new XElement("Velocity");
      //Find the velocitynode for the station with the correct id
      var evs = (from node in TheVelocities.Elements("VelocityID")
                 where node.Element("ID").Value.CompareTo(statID) == 0
                 select node.Element("Velocities"));
      // Each call scans every stored station. If no ID matches, an empty Velocity element is
      // returned; if IDs repeat, the first station read wins.
      if (evs.Count() > 0)
        velout = evs.ElementAt(0);
      return velout;
    }
    #region prviate functiuons
    private KdTree<double, string> ReadStatTree(string File, out int aantal)
    {
      KdTree<double, string> _tree = new KdTree<double, string>(2, new GeoMathD());

      NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
      // Fixing the decimal point to "." makes parsing independent of the machine's culture.
      nfi.NumberDecimalSeparator = ".";

      XDocument GridDoc;
      using (XmlReader reader = XmlReader.Create(File, new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Parse }))
        GridDoc = XDocument.Load(reader);
      aantal = 0;
      foreach (XElement t in GridDoc.Root.Elements("Station"))
      {
        string statID   = t.Element("ID").Value;
        double GEOlat   = Convert.ToDouble(t.Element("Position").Element("Positions").Element("geo").Element("lat").Value, nfi);
        double GEOlon   = Convert.ToDouble(t.Element("Position").Element("Positions").Element("geo").Element("lon").Value, nfi);
        // Keys are latitude first, then longitude, so tree queries must use the same order.
        _tree.Add(new double[] { GEOlat, GEOlon }, statID);
        TheVelocities.Add(new XElement("VelocityID", new XElement("ID",statID)
                                                    ,t.Element("Velocities")));

        aantal++;

      }
      return _tree;
    }
    #endregion private functions
  }
}
