/*
 * Collects features that define two circles into T2C entries, each also recording the line
 * definition's loxodrome flag. The job's axis and flat values are kept alongside. Only a
 * single-step DataInfo is read; otherwise T2Cs stays empty and axis and flat stay 0.0.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListT2C
    {
        public List<T2C> T2Cs;
        public readonly Double axis;
        public readonly Double flat;

        public ListT2C(DataInfo DI)
        {
            T2Cs = new List<T2C>();
            int steps = DI.StepNodes.Count;
            if (steps == 1)
            {
                FromToInfo CRSs = new FromToInfo(DI, true);
                axis = CRSs.axis;
                flat = CRSs.flat;
                foreach (XElement fi in DI.InputFeatures())
                {
                    T2Cs.Add(new T2C(fi));
                }
            }
        }
    }

    public class T2C
    {
        public readonly Circle circleA;
        public readonly Circle circleB;
        public readonly bool TangentLineLoxodrome;
        public readonly String trxID;
        public T2C(XElement ttcFeatureSet)
        {
            FeatureSet fs = new FeatureSet(ttcFeatureSet.Element("featureset"));
            trxID = ttcFeatureSet.Element("featureID").Value;

            circleA = fs.DefinedCircleA();
            circleB = fs.DefinedCircleB();
            TangentLineLoxodrome = fs.LineDefinition().loxodrome;
        }
    }
}
