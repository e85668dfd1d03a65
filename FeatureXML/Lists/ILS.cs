/*
 * Collects features that define two lines, A and B, into ILS entries, together with the job's axis
 * and flat values. Only a single-step DataInfo is read. Any other step count leaves Ilss empty and
 * axis and flat at 0.0.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListILS
    {
        public List<ILS> Ilss;
        public readonly Double axis;
        public readonly Double flat;

        public ListILS(DataInfo DI)
        {
            Ilss = new List<ILS>();
            int steps = DI.StepNodes.Count;
            if (steps == 1)
            {
                FromToInfo CRSs = new FromToInfo(DI, true);
                axis = CRSs.axis;
                flat = CRSs.flat;
                foreach (XElement fi in DI.InputFeatures())
                {
                    Ilss.Add(new ILS(fi));
                }
            }
        }
    }

    public class ILS
    {
        public readonly Line lineA;
        public readonly Line lineB;
        public readonly String trxID;
        public ILS(XElement ilsFeatureSet)
        {
            FeatureSet fs = new FeatureSet(ilsFeatureSet.Element("featureset"));
            trxID = ilsFeatureSet.Element("featureID").Value;

            lineA = fs.DefinedLineA();
            lineB = fs.DefinedLineB();
        }
    }
}
