/*
 * Collects source and target projection elements plus ellipsoid data from a DataInfo. The
 * ellipsoid name always comes from the source, while axis and flattening come from the node chosen
 * by the FromNode flag.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace FeatureXML
{
    /// <summary>
    /// Source and target CRS with the ellipsoid axis and flattening
    /// </summary>
    public class FromToInfo
    {
        public readonly XElement CRSsrc;
        public readonly XElement CRStgt;
        public readonly string ellipsnameformgrs;
        public readonly double axis, flat;

        public FromToInfo(DataInfo DI, bool FromNode = true)
        {
            XElement ProjC1 = DI.FromNode.Element("PCXFeature").Element("feature").Element("projection");
            CRSsrc = ProjC1;
            if (DI.ToNode != null)
            {
                ProjC1 = DI.ToNode.Element("PCXFeature").Element("feature").Element("projection");
                CRStgt = ProjC1;
            }
            ellipsnameformgrs = DI.FromNode.Element("PCXFeature").Element("feature").Element("projection").Element("datum").Element("ellipsoide").Element("name").Value;

            // FromNode false selects the target node, falling back to the source when DI.ToNode is
            // null.
            XElement prj = FromNode ? DI.FromNode : DI.ToNode;
            if (prj == null)
            {
                prj = DI.FromNode;
            }

            XElement ell = prj.Element("PCXFeature").Element("feature").Element("projection").Element    ("datum").Element("ellipsoide");
            // Parsed with the invariant culture, so the decimal separator is always '.' whatever
            // the machine locale; a missing axis_a or flattening element throws.
            axis = Convert.ToDouble(ell.Element("axis_a").Value, CultureInfo.InvariantCulture);
            flat = Convert.ToDouble(ell.Element("flattening").Value, CultureInfo.InvariantCulture);
        }
    }
}
