/*
 * Collects polygon features for an area computation, together with the ellipsoid axis and
 * flattening of the single transformation step. Each Area turns one polygon feature set into a
 * flat array of vertex triples.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListArea
    {
        public readonly double axis;
        public readonly double flat;
        public List<Area> Areas;

        public ListArea(DataInfo DI)
        {
            Areas = new List<Area>();

            var stepnodes = DI.StepNodes.Count;

            // Only a single-step job is read; with any other count Areas stays empty and axis and
            // flat keep 0.
            if (stepnodes == 1)
            {
                //AREAfeatures vinden

                var ell = new FromToInfo(DI, true);
                axis = ell.axis;
                flat = ell.flat;
                foreach (var item in DI.InputPolygonFeatures())
                {
                    Areas.Add(new Area(item));
                }
            }
        }
    }

    public class Area
    {
        public readonly string trxID;
        public readonly double[] Polygon;
        public double surface;

        /// <summary>
        /// Each PCXFeature is one vertex, and trxID ends up holding the ID of the last vertex.
        /// </summary>
        public Area(XElement areaFeatureSet)
        {
            var pointlist = new List<double>();
            
            foreach (var item in areaFeatureSet.Elements("PCXFeature"))
            {
                var FSet = new FeatureSet(item.Element("featureset"));
                trxID = item.Element("featureID").Value;
                var point = FSet.DefinedPoint().PointInArray();
                //De onderstaand type is bepalend voor de polygon-berekening.
                point[2] = FSet.DefinedLine().loxodrome ? 10 : 100;
                // Type 10 marks a loxodrome segment and 100 any other line; two vertices give six
                // values.
                pointlist.AddRange(new double[] { point[1], point[0], point[2] }); //GetArea verwacht lat, lon (als vdGCArea)
            }

            Polygon = pointlist.ToArray();
        }
    }
}
