/*
 * Collects features that define both a line and a circle into ILC entries, together with the job's
 * axis and flat values. Only a single-step DataInfo is read. Any other step count leaves Ilcs
 * empty and axis and flat at 0.0.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListILC
    {
        public List<ILC> Ilcs;
        public readonly Double axis;
        public readonly Double flat;

        public ListILC(DataInfo DI)
        {
            Ilcs = new List<ILC>();
            int steps = DI.StepNodes.Count;
            if (steps == 1)
            {
                FromToInfo CRSs = new FromToInfo(DI, true);
                axis = CRSs.axis;
                flat = CRSs.flat;
                foreach (XElement fi in DI.InputFeatures())
                {
                    Ilcs.Add(new ILC(fi));
                }
            }
        }
    }

    public class ILC
    {
        public readonly Line line;
        public readonly Circle circle;
        public readonly String trxID;
        public ILC(XElement ilcFeatureSet)
        {
            FeatureSet fs = new FeatureSet(ilcFeatureSet.Element("featureset"));
            trxID = ilcFeatureSet.Element("featureID").Value;

            line = fs.DefinedLine();
            circle = fs.DefinedCircle();
        }
    }
}
