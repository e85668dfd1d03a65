/*
 * Collects line features into IGP entries, each a feature ID plus its defined line, together with
 * the job's axis and flat values. Only a single-step DataInfo is read. Any other step count leaves
 * the list empty and axis and flat at 0.0.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListIGP
    {
        public List<IGP> igps;
        public readonly Double axis;
        public readonly Double flat;

        public ListIGP(DataInfo DI)
        {
            igps = new List<IGP>();
            int steps = DI.StepNodes.Count;
            if (steps == 1)
            {
                FromToInfo CRSs = new FromToInfo(DI, true);
                axis = CRSs.axis;
                flat = CRSs.flat;
                foreach (XElement fi in DI.InputFeatures())
                {
                    igps.Add(new IGP(fi));
                }
            }
        }
    }

    public class IGP
    {
        public readonly Line LineDef;
        public readonly String trxID;
        public IGP(XElement dgFeatureSet)
        {
            FeatureSet fs = new FeatureSet(dgFeatureSet.Element("featureset"));
            trxID = dgFeatureSet.Element("featureID").Value;

            LineDef = fs.DefinedLine();
        }
    }
}
