using System.Collections.Generic;

namespace Proj4TransformationLibrary
{
    /// <summary>
    /// An ellipsoid: semi-major axis and inverse flattening.
    /// </summary>
    public class Ellipsoid
    {
        public string Name { get; set; }
        public double A { get; set; }
        /// <summary>
        /// The factory stores positive infinity here for a sphere, meaning zero flattening.
        /// </summary>
        public double InverseFlattening { get; set; }
    }

    /// <summary>
    /// The projection part of a CRS: the Proj4type (longlat, ecef, tmerc, sterea, ...), its parameters and ellipsoid.
    /// </summary>
    public class Projection
    {
        public string Name { get; set; }
        public Ellipsoid Ellipsoid { get; set; }
        /// <summary>
        /// Keys are the lower-cased Proj4params element names, holding only the values that parsed
        /// as numbers. The private setter keeps the dictionary itself fixed, but entries can still
        /// be added.
        /// </summary>
        public Dictionary<string, double> Parameters { get; private set; }

        public Projection()
        {
            Parameters = new Dictionary<string, double>();
        }
    }

    /// <summary>
    /// A coordinate reference system read from the PCTrans &lt;projection&gt; XML.
    /// </summary>
    public class CoordinateReferenceSystem
    {
        public string Name { get; set; }
        public Projection Projection { get; set; }
        /// <summary>Datum name.</summary>
        public string DatumName { get; set; }
        /// <summary>Towards WGS84: DX, DY, DZ (m), RX, RY, RZ (arc-seconds), scale (ppm).</summary>
        public double[] ToWgs84 { get; set; }
    }
}
