/*
 * Turns a feature XML element into a list of read-only WPF controls, then answers queries about
 * the values those controls hold. The constructor stores the element, the settings and the XYZ
 * factor. setFeatureControls then reads the second segment of pcxType and routes the featureset to
 * the point, line or circle interpreter. These build Coordinator, DiffVector and LineTypePanel
 * controls through the Do* helpers, parsing XML text with the invariant culture and disabling
 * input. Point, PointA, PointB, LineType and DiffVector look values up by exact control type, list
 * size and Tag, so they depend on the order and count the interpreters produce.
 */
using PCXFeature;
using PCXLibrary;
using PCXLibrary.Converters;
using PCXLibrary.POI;
using PCXUserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace PCXModules
{
    public class FeatureControl
    {
        /// <summary>
        /// Root feature element; pcxDatum, pcxType, pcxCartAcc and featureset are read from it.
        /// </summary>
        XElement _feature;
        /// <summary>
        /// Controls built from _feature, in XML order; when the constructor gets a null feature
        /// this stays null and getFeatureControls returns null.
        /// </summary>
        List<UserControl> _featureControls;
        /// <summary>
        /// Accuracy settings applied to every Coordinator and DiffVector made here; stored even
        /// when the feature is null.
        /// </summary>
        Defaults AccuracySettings;

        /// <summary>
        /// xyzfactor only matters for XYZ coordinates; the default -1, like any value of zero or
        /// less, leaves them unscaled.
        /// </summary>
        public FeatureControl(PoiGeometry Feature, Defaults UserSettings, int xyzfactor = -1)
        {
            AccuracySettings = UserSettings;
            if (Feature != null)
            {
                _feature = Feature.pcxFeature;
                // Must be set before setFeatureControls, because DoCoordinateFeature reads it
                // while the controls are built.
                _xyzFactor = xyzfactor;
                setFeatureControls();
            }
        }

        public List<UserControl> getFeatureControls()
        {
            return _featureControls;
        }
        private void setFeatureControls()
        {
            // Starting with an empty list means an unknown or malformed feature yields no controls
            // rather than null.
            _featureControls = new List<UserControl>();
            if (_feature != null)
            {
                // Only a root named exactly PCXFeature is interpreted; any other name leaves the
                // list empty.
                if (_feature.Name.ToString().Equals("PCXFeature"))
                {
                    string GeoDatum = _feature.Element("pcxDatum").Value;

                    // Example: a pcxType of "PCX_Line" splits into {"PCX","Line"}, and the second
                    // part, upper-cased, selects InterpretLine; a value without an underscore
                    // gives one part and no controls.
                    string[] FeatureType = _feature.Element("pcxType").Value.Split('_');

                    bool CartesianAccuracy = false;
                    // The flag stays false when pcxCartAcc is absent and becomes true only when
                    // its text equals "true"; other text such as "True" leaves it false.
                    if (_feature.Elements("pcxCartAcc").Count() > 0)
                    {
                        CartesianAccuracy = !(_feature.Element("pcxCartAcc").Value.CompareTo("true") != 0);
                    }
                    if (FeatureType.Count() > 1)
                    {
                        // Only POINT, LINE and CIRCLE are handled, and any other second part keeps
                        // the empty list; only point features receive the Cartesian flag.
                        switch (FeatureType[1].ToUpper())
                        {
                            case "POINT":
                                _featureControls = InterpretPoint(_feature.Element("featureset"), GeoDatum, CartesianAccuracy);
                                break;
                            case "LINE":
                                _featureControls = InterpretLine(_feature.Element("featureset"), GeoDatum);
                                break;
                            case "CIRCLE":
                                _featureControls = InterpretCircle(_feature.Element("featureset"), GeoDatum);
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a one-entry list from the first feature child's pointa, which is the shape
        /// Point() requires.
        /// </summary>
        private List<UserControl> InterpretPoint(XElement features, string datum, bool cartesian = false)
        {
            List<UserControl> feature = new List<UserControl>();
            XElement point = features.Element("feature");
            ConvertPcxHydroType con = new ConvertPcxHydroType();
            Coordinator CU = new Coordinator();
            // The specialize text decides the coordinate type, and with it which branch of
            // DoCoordinateFeature fills the control.
            CU.TypeOfCoordinate = con.GetHydroType(point.Element("featuretype").Element("specialize").Value);

            //Doe coordinaat gedeelte
            feature.Add(DoCoordinateFeature(point.Element("pointa"), datum, CU, con.IsGausKruger(), cartesian));

            return feature;
        }
        private List<UserControl> InterpretLine(XElement features, string datum)
        {
            XElement line = features.Element("feature");
            return lineobject(line, datum);
        }
        private List<UserControl> InterpretCircle(XElement features, string datum)
        {
            XElement circle = features.Element("feature");
            return circleobject(circle, datum);
        }
        /// <summary>
        /// Walks the line's children in document order, so the control list follows the XML order;
        /// names are matched case-insensitively by upper-casing, and unlisted children such as
        /// featuretype are skipped.
        /// </summary>
        private List<UserControl> lineobject(XElement line, string datum)
        {
            List<UserControl> feature = new List<UserControl>();
            ConvertPcxHydroType con = new ConvertPcxHydroType();
            foreach (XElement element in line.Elements())
            {
                switch (element.Name.ToString().ToUpper())
                {
                    case "DEFINITION":
                        feature.Add(DoLineType(element));
                        break;
                    case "POINTA":
                        Coordinator CU = new Coordinator();
                        CU.TypeOfCoordinate = con.GetHydroType(line.Element("featuretype").Element("specialize").Value);
                        // Tag 0 marks the start point, which PointA searches for; PointB searches
                        // for Tag 1.
                        CU.Tag = 0;
                        feature.Add(DoCoordinateFeature(element, datum, CU, con.IsGausKruger()));
                        break;
                    case "POINTB":
                        Coordinator CU2 = new Coordinator();
                        CU2.TypeOfCoordinate = con.GetHydroType(line.Element("featuretype").Element("specialize").Value);
                        CU2.Tag = 1;
                        feature.Add(DoCoordinateFeature(element, datum, CU2, con.IsGausKruger()));
                        // LineW2P is decided by whichever of POINTB or AZIMUTHDISTANCE comes last
                        // in document order; with neither present it keeps its initial true.
                        LineW2P = true;
                        break;
                    case "AZIMUTHDISTANCE":
                        DiffVector DV = new DiffVector();
                        // Azimuth, distance and height accuracies come from the shared settings;
                        // the circle radius uses the same call.
                        DV.SetAccuracy(AccuracySettings.Azimuth, AccuracySettings.GetDistance(), AccuracySettings.Height);
                        feature.Add(DoAZimuthDist(element, DV));
                        LineW2P = false;
                        break;
                }
            }
            return feature;
        }
        /// <summary>
        /// Produces the centre Coordinator with Tag 0 plus the two entries from DoRadiusFeature, so
        /// a circle with pointa and radius gives three entries.
        /// </summary>
        private List<UserControl> circleobject(XElement circle, string datum)
        {
            List<UserControl> feature = new List<UserControl>();
            ConvertPcxHydroType con = new ConvertPcxHydroType();
            foreach (XElement element in circle.Elements())
            {
                switch (element.Name.ToString().ToUpper())
                {
                    case "POINTA":
                        Coordinator CU = new Coordinator();
                        CU.TypeOfCoordinate = con.GetHydroType(circle.Element("featuretype").Element("specialize").Value);
                        CU.Tag = 0;
                        feature.Add(DoCoordinateFeature(element, datum, CU, con.IsGausKruger()));
                        break;
                    case "RADIUS":
                        DiffVector DV = new DiffVector();
                        DV.SetAccuracy(AccuracySettings.Azimuth, AccuracySettings.GetDistance(), AccuracySettings.Height);
                        // AddRange adds both the DiffVector and the line-type panel, which is null
                        // when radius has no definition child.
                        feature.AddRange(DoRadiusFeature(element, DV));
                        break;
                }
            }
            return feature;
        }
        /// <summary>
        /// Fills the Coordinator according to its TypeOfCoordinate, sets the matching accuracy,
        /// makes the datum read-only and disables input. A type outside these five cases leaves
        /// Point unset but still returns the disabled control. Values come from children of the
        /// coordinate element, and a missing child makes the call throw.
        /// </summary>
        private UserControl DoCoordinateFeature(XElement point, string datum, Coordinator UC, bool gkMode, bool cartesian = false)
        {
            switch (UC.TypeOfCoordinate)
            {
                case CoordinateType.geo:
                    UC.SetAccuracy(AccuracySettings.GeoCoord, AccuracySettings.Height); //Nodig voor de goede afronding!
                    GeoCoordinate geo = new GeoCoordinate();
                    geo.GeoDatum = datum;
                    // The invariant culture makes text such as "52.1" parse with a decimal point
                    // whatever the machine's locale.
                    geo.GeoLat = Convert.ToDouble(point.Element("coordinate").Element("lat").Value, System.Globalization.CultureInfo.InvariantCulture);
                    geo.GeoLon = Convert.ToDouble(point.Element("coordinate").Element("lon").Value, System.Globalization.CultureInfo.InvariantCulture);
                    geo.GeoHeight = Convert.ToDouble(point.Element("coordinate").Element("hgt").Value, System.Globalization.CultureInfo.InvariantCulture);
                    UC.Point = geo;
                    UC.DatumFieldReadonly = true;
                    break;
                case CoordinateType.utm:
                    UC.SetAccuracy(AccuracySettings.CartCoord, AccuracySettings.Height);
                    UTMCoordinate utm = new UTMCoordinate();
                    utm.UtmDatum = datum;
                    utm.Eas = Convert.ToDouble(point.Element("coordinate").Element("eas").Value, System.Globalization.CultureInfo.InvariantCulture);
                    utm.Nor = Convert.ToDouble(point.Element("coordinate").Element("nor").Value, System.Globalization.CultureInfo.InvariantCulture);
                    // CM is read only for UTM, and EnableCM is set true only in this branch.
                    utm.CM = Convert.ToDouble(point.Element("coordinate").Element("cm").Value, System.Globalization.CultureInfo.InvariantCulture);
                    utm.Hem = point.Element("coordinate").Element("hem").Value;

                    // SetGausKrugerMode is called only when the converter that resolved the type
                    // reports true.
                    if (gkMode == true)
                        UC.SetGausKrugerMode();

                    UC.Point = utm;
                    UC.EnableCM = true;
                    UC.DatumFieldReadonly = true;
                    break;
                case CoordinateType.rd:
                    UC.SetAccuracy(AccuracySettings.CartCoord, AccuracySettings.Height);
                    RDCoordinate rd = new RDCoordinate();
                    rd.RDDatum = datum;
                    rd.X = Convert.ToDouble(point.Element("coordinate").Element("X").Value, System.Globalization.CultureInfo.InvariantCulture);
                    rd.Y = Convert.ToDouble(point.Element("coordinate").Element("Y").Value, System.Globalization.CultureInfo.InvariantCulture);
                    rd.Z = Convert.ToDouble(point.Element("coordinate").Element("Z").Value, System.Globalization.CultureInfo.InvariantCulture);
                    rd.MSLHeight = Convert.ToDouble(point.Element("coordinate").Element("MSLHeight").Value, System.Globalization.CultureInfo.InvariantCulture);
                    rd.NAPHeight = Convert.ToDouble(point.Element("coordinate").Element("NAPHeight").Value, System.Globalization.CultureInfo.InvariantCulture);
                    UC.Point = rd;
                    UC.DatumFieldReadonly = true;
                    break;
                case CoordinateType.xyz:
                    // Cartesian accuracy applies only when a point feature had pcxCartAcc "true";
                    // lines and circles never pass the flag, so they always get MapXY here.
                    if (cartesian == true)
                        UC.SetAccuracy(AccuracySettings.CartCoord, AccuracySettings.Height);
                    else
                        UC.SetAccuracy(AccuracySettings.MapXY, AccuracySettings.Height);
                    XYZCoordinate xyz = new XYZCoordinate();
                    xyz.XYZDatum = datum;
                    xyz.X = Convert.ToDouble(point.Element("coordinate").Element("X").Value, System.Globalization.CultureInfo.InvariantCulture);
                    xyz.Y = Convert.ToDouble(point.Element("coordinate").Element("Y").Value, System.Globalization.CultureInfo.InvariantCulture);
                    xyz.Z = Convert.ToDouble(point.Element("coordinate").Element("Z").Value, System.Globalization.CultureInfo.InvariantCulture);
                    // Example: with _xyzFactor 30, an X of 0.5 becomes 15, and Y and Z scale the
                    // same way, after parsing and before the point reaches the control.
                    if (_xyzFactor > 0)
                    {
                        xyz.X *= _xyzFactor;
                        xyz.Y *= _xyzFactor;
                        xyz.Z *= _xyzFactor;
                    }
                    UC.Point = xyz;
                    UC.DatumFieldReadonly = true;
                    break;
                case CoordinateType.ecef:
                    UC.SetAccuracy(AccuracySettings.CartCoord, AccuracySettings.Height);
                    ECEFCoordinate ecef = new ECEFCoordinate();
                    // ECEF takes the datum as its frame and also reads an epoch.
                    ecef.XYZFrame = datum;
                    ecef.Epoch = Convert.ToDouble(point.Element("coordinate").Element("epoch").Value, System.Globalization.CultureInfo.InvariantCulture);
                    ecef.X = Convert.ToDouble(point.Element("coordinate").Element("X").Value, System.Globalization.CultureInfo.InvariantCulture);
                    ecef.Y = Convert.ToDouble(point.Element("coordinate").Element("Y").Value, System.Globalization.CultureInfo.InvariantCulture);
                    ecef.Z = Convert.ToDouble(point.Element("coordinate").Element("Z").Value, System.Globalization.CultureInfo.InvariantCulture);
                    UC.Point = ecef;
                    UC.DatumFieldReadonly = true;
                    break;
            }
            // Whatever branch ran, the returned control is display-only.
            UC.EnableInput = false;
            return UC;
        }
        /// <summary>
        /// Fills DV from the Azimuth and Distance children of azidis, which must both exist; their
        /// own children are optional and matched by upper-cased name.
        /// </summary>
        private UserControl DoAZimuthDist(XElement azidis, DiffVector DV)
        {
            foreach (XElement element in azidis.Element("Azimuth").Elements())
            {
                switch (element.Name.ToString().ToUpper())
                {
                    case "SIZE":
                        // Any size other than exactly "deg", including an empty value, selects
                        // radians.
                        if (element.Value.CompareTo("deg") == 0)
                            DV.AzimuthUnit = azimuthUnit.deg;
                        else
                            DV.AzimuthUnit = azimuthUnit.rad;
                        break;
                    case "AZIMUTHAB":
                        DV.Azimuth = Convert.ToDouble(element.Value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "AZIMUTHBA":
                        DV.AzimuthB = Convert.ToDouble(element.Value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                }
            }

            foreach (XElement element in azidis.Element("Distance").Elements())
            {
                switch (element.Name.ToString().ToUpper())
                {
                    case "SIZE":
                        // Any size other than exactly "m" selects NM.
                        if (element.Value.CompareTo("m") == 0)
                            DV.DistanceUnit = distanceUnit.m;
                        else
                            DV.DistanceUnit = distanceUnit.NM;
                        break;
                    case "DISTANCE":
                        DV.Distance = Convert.ToDouble(element.Value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                }
            }
            // These calls come after all values are assigned, whereas DoRadiusFeature makes its
            // enable calls before reading values.
            DV.Activate(false);
            DV.EnableHeight(false);
            return DV;
        }
        /// <summary>
        /// Wraps the definition text in an inactive LineTypePanel; LineType() later reads that text
        /// back.
        /// </summary>
        private UserControl DoLineType(XElement lt)
        {
            LineTypePanel ltp = new LineTypePanel();
            ltp.Active(false);
            ltp.LineType = lt.Value;
            return ltp;
        }
        /// <summary>
        /// Sets the enable flags first, switching azimuth, distance and height off and radius on,
        /// then reads the values. Returns exactly two entries: DV first, then the line-type panel
        /// or null.
        /// </summary>
        private List<UserControl> DoRadiusFeature(XElement radius, DiffVector DV)
        {
            List<UserControl> feature = new List<UserControl>();
            UserControl linetype = null;
            DV.EnableAzimuth(false);
            DV.EnableDistance(false, true);
            DV.EnableHeight(false);
            DV.EnableRadius(true);
            DV.Activate(false);

            foreach (XElement element in radius.Elements())
            {
                switch (element.Name.ToString().ToUpper())
                {
                    case "SIZE":
                        if (element.Value.CompareTo("m") == 0)
                            DV.DistanceUnit = distanceUnit.m;
                        else
                            DV.DistanceUnit = distanceUnit.NM;
                        break;
                    case "R":
                        // The radius is stored in Distance, in the unit chosen by SIZE.
                        DV.Distance = Convert.ToDouble(element.Value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "DEFINITION":
                        linetype = DoLineType(element);
                        break;
                }
            }
            feature.Add(DV);
            // Added even when null, which is why LineType and DiffVector skip null entries.
            feature.Add(linetype);
            return feature;
        }

        /// <summary>
        /// Defaults to true, so point and circle features, which never change it, report true.
        /// </summary>
        private bool LineW2P = true;

        public bool LineWith2Points()
        { return LineW2P; }

        private int _xyzFactor = -1;//is de factor die wordt gebruikt voor het omzetten van bijvoorbeeld seconden naar meters. Wordt gebruikt in combinatie met XYZ coordinaat.

        /// <summary>
        /// Returns the coordinate object only for a one-entry list whose entry is exactly a
        /// Coordinator, as InterpretPoint builds; any other list gives null. The exact type
        /// comparison does not match subclasses.
        /// </summary>
        public Object Point()
        {
            Object rtn = null;
            if (_featureControls.Count == 1 && _featureControls.ElementAt(0).GetType() == typeof(Coordinator))
            {
                rtn = (_featureControls.ElementAt(0) as Coordinator).Point;
            }
            return rtn;
        }
        /// <summary>
        /// The size check passes for a line with definition and two points, a line with definition,
        /// pointa and azimuth-distance, and a circle with pointa and radius, so PointA also returns
        /// a circle centre. Lists of any other size return null, and Tag is unboxed as int.
        /// </summary>
        public Object PointA()
        {
            if (_featureControls.Count == 3)
            {
                foreach (var element in _featureControls)
                {
                    if (element.GetType() == typeof(Coordinator))
                    {
                        Coordinator CU = element as Coordinator;
                        if ((int)CU.Tag == 0)
                            return CU.Point;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Uses the same size rule as PointA but looks for Tag 1, which only the POINTB case sets.
        /// </summary>
        public Object PointB()
        {
            if (_featureControls.Count == 3)
            {
                foreach (var element in _featureControls)
                {
                    if (element.GetType() == typeof(Coordinator))
                    {
                        Coordinator CU = element as Coordinator;
                        if ((int)CU.Tag == 1)
                            return CU.Point;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the text of the first LineTypePanel, skipping null entries left by
        /// DoRadiusFeature, or null when there is none.
        /// </summary>
        public Object LineType()
        {
            if (_featureControls.Count > 0)
            {
                foreach (var element in _featureControls)
                {
                    if (element != null && element.GetType() == typeof(LineTypePanel))
                    {
                        return (element as LineTypePanel).LineType;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first DiffVector control itself, not its values, or null for point features
        /// and for lines defined by two points.
        /// </summary>
        public Object DiffVector()
        {
            if (_featureControls.Count > 0)
            {
                foreach (var element in _featureControls)
                {
                    if (element != null && element.GetType() == typeof(DiffVector))
                    {
                        return (element as DiffVector);
                    }
                }
            }
            return null;
        }
    }
}
