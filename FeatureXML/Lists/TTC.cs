/*
 * Collects features that define a point and a circle into TTC entries, each also recording the
 * line definition's loxodrome flag. The job's axis and flat values are kept alongside. Only a
 * single-step DataInfo is read; otherwise TTCs stays empty and axis and flat stay 0.0.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListTTC
    {
        public List<TTC> TTCs;
        public readonly Double axis;
        public readonly Double flat;

        public ListTTC(DataInfo DI)
        {
            TTCs = new List<TTC>();
            int steps = DI.StepNodes.Count;
            if (steps == 1)
            {
                FromToInfo CRSs = new FromToInfo(DI, true);
                axis = CRSs.axis;
                flat = CRSs.flat;
                foreach (XElement fi in DI.InputFeatures())
                {
                    TTCs.Add(new TTC(fi));
                }
            }
        }
    }

    public class TTC
    {
        public readonly Point point;
        public readonly Circle circle;
        public readonly bool TangentLineLoxodrome;
        public readonly String trxID;
        public TTC(XElement ttcFeatureSet)
        {
            FeatureSet fs = new FeatureSet(ttcFeatureSet.Element("featureset"));
            trxID = ttcFeatureSet.Element("featureID").Value;

            point = fs.DefinedPoint();
            circle = fs.DefinedCircle();
            TangentLineLoxodrome = fs.LineDefinition().loxodrome;
        }
    }
}
