/*
 * Collects features that define a line and a point into NA entries, each also recording the line
 * definition's loxodrome flag. The job's axis and flat values are kept alongside. Only a
 * single-step DataInfo is read; otherwise Nas stays empty and axis and flat stay 0.0.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListNA
    {
        public List<NA> Nas;
        public readonly Double axis;
        public readonly Double flat;

        public ListNA(DataInfo DI)
        {
            Nas = new List<NA>();
            int steps = DI.StepNodes.Count;
            if (steps == 1)
            {
                FromToInfo CRSs = new FromToInfo(DI, true);
                axis = CRSs.axis;
                flat = CRSs.flat;
                foreach (XElement fi in DI.InputFeatures())
                {
                    Nas.Add(new NA(fi));
                }
            }
        }
    }

    public class NA
    {
        public readonly Line line;
        public readonly Point point;
        public readonly bool ApproachLineLoxodrome;
        public readonly String trxID;
        public NA(XElement naFeatureSet)
        {
            FeatureSet fs = new FeatureSet(naFeatureSet.Element("featureset"));
            trxID = naFeatureSet.Element("featureID").Value;

            line = fs.DefinedLine();
            point = fs.DefinedPoint();
            ApproachLineLoxodrome = fs.LineDefinition().loxodrome;
        }
    }
}
