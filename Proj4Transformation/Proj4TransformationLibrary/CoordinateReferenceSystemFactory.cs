/*
 * Builds a CoordinateReferenceSystem from projection XML. The Proj4type and the numeric
 * Proj4params form the Projection, the datum's ellipsoid gives the semi-major axis and inverse
 * flattening, and the datum's realization gives seven WGS84 shift values. Any missing required
 * part, or any exception while reading, gives null. Text and Number read trimmed child values,
 * giving "" or NaN for a missing element.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Proj4TransformationLibrary
{
    /// <summary>
    /// Creates a CoordinateReferenceSystem from the PCTrans &lt;projection&gt; XML
    /// (Proj4type, Proj4params, datum with ellipsoide and realization parameters).
    /// </summary>
    public class CoordinateReferenceSystemFactory
    {
        /// <returns>the CRS, or null when the XML cannot be read</returns>
        public CoordinateReferenceSystem CreateFromXml(string xml)
        {
            try
            {
                XElement prj = XElement.Parse(xml);
                XElement type = prj.Element("Proj4type");
                if (prj.Name.LocalName != "projection" || type == null || type.Value.Trim().Length == 0)
                {
                    return null;
                }
                Projection projection = new Projection();
                projection.Name = type.Value.Trim();
                XElement prms = prj.Element("Proj4params");
                if (prms != null)
                {
                    foreach (XElement p in prms.Elements())
                    {
                        double v;
                        if (double.TryParse(p.Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                        {
                            // Names are lowercased, non-numeric values are skipped, and a repeated
                            // name keeps its last value.
                            projection.Parameters[p.Name.LocalName.ToLowerInvariant()] = v;
                        }
                    }
                }
                XElement datum = prj.Element("datum");
                XElement ell = datum == null ? null : datum.Element("ellipsoide");
                if (ell == null)
                {
                    return null;
                }
                Ellipsoid ellipsoid = new Ellipsoid();
                ellipsoid.Name = Text(ell, "name");
                // Falls back to the acronym when the name is empty or "unknown"; the acronym may
                // also be empty.
                if (ellipsoid.Name.Length == 0 || ellipsoid.Name == "unknown")
                {
                    ellipsoid.Name = Text(ell, "acronym");
                }
                double a = Number(ell, "axis_a");
                double b = Number(ell, "axis_b");
                double f = Number(ell, "flattening");
                // Also rejects NaN, so a missing or unparseable axis_a gives null.
                if (!(a > 0))
                {
                    return null;
                }
                // A flattening between 0 and 1 is inverted; for example, 0.0033528107 gives about
                // 298.257. A value of 1 or more is taken as the inverse flattening already.
                if (f > 0 && f < 1)
                {
                    f = 1.0 / f;
                }
                else if (!(f > 0) && b > 0 && b < a)
                {
                    // Example: a = 6378137 and b = 6356752.314 give about 298.257.
                    f = a / (a - b);
                }
                else if (!(f > 0))
                {
                    // With no usable flattening or b, the ellipsoid is treated as a sphere, whose
                    // inverse flattening is infinite.
                    f = double.PositiveInfinity;
                }
                ellipsoid.A = a;
                ellipsoid.InverseFlattening = f;
                projection.Ellipsoid = ellipsoid;

                CoordinateReferenceSystem crs = new CoordinateReferenceSystem();
                crs.Projection = projection;
                // datum is not null here, since ell was found inside it. An empty datum name
                // leaves the CRS name starting with a space.
                crs.DatumName = Text(datum, "name");
                crs.Name = crs.DatumName + " " + projection.Name;
                // All seven values default to 0 when the realization or its parameters are
                // missing, and each missing or non-numeric value is 0 as well, in the order DX,
                // DY, DZ, RX, RY, RZ, ScaleFactor.
                double[] towgs = new double[7];
                XElement real = datum.Element("realization");
                XElement pars = real == null ? null : real.Element("parameters");
                if (pars != null)
                {
                    string[] names = { "DX", "DY", "DZ", "RX", "RY", "RZ", "ScaleFactor" };
                    for (int i = 0; i < names.Length; i++)
                    {
                        double v = Number(pars, names[i]);
                        towgs[i] = double.IsNaN(v) ? 0.0 : v;
                    }
                }
                crs.ToWgs84 = towgs;
                return crs;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Text(XElement parent, string name)
        {
            XElement e = parent.Element(name);
            return e == null ? "" : e.Value.Trim();
        }

        private static double Number(XElement parent, string name)
        {
            double v;
            if (double.TryParse(Text(parent, name), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            {
                return v;
            }
            return double.NaN;
        }
    }
}
