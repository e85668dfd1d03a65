/*
 * Collects features into ILMP entries, each holding a line plus one coordinate taken from the
 * feature's point, together with the job's axis and flat values. The meridian flag is passed to
 * every entry. Only a single-step DataInfo is read; otherwise the list stays empty and axis and
 * flat stay 0.0.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListILMP
    {
        public List<ILMP> ilmps;
        public readonly Double axis;
        public readonly Double flat;

        public ListILMP(DataInfo DI, bool meridian)
        {
            ilmps = new List<ILMP>();
            int steps = DI.StepNodes.Count;
            if (steps == 1)
            {
                FromToInfo CRSs = new FromToInfo(DI, true);
                axis = CRSs.axis;
                flat = CRSs.flat;
                foreach (XElement fi in DI.InputFeatures())
                {
                    ilmps.Add(new ILMP(fi, meridian));
                }
            }
        }
    }

    public class ILMP
    {
        public readonly Line line;
        public readonly Double phiOrLam;
        public readonly String trxID;
        public ILMP(XElement ilcFeatureSet, bool meridian)
        {
            FeatureSet fs = new FeatureSet(ilcFeatureSet.Element("featureset"));
            trxID = ilcFeatureSet.Element("featureID").Value;

            line = fs.DefinedLine();
            Point pt = fs.DefinedPoint();
            // meridian true takes the point's PX, false takes PY.
            phiOrLam = meridian ? pt.PX : pt.PY;
        }
    }
}
