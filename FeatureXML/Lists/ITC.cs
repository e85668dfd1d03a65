/*
 * Collects features that define two circles into ITC entries, together with the job's axis and
 * flat values. Only a single-step DataInfo is read; otherwise the list stays empty and axis and
 * flat stay 0.0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListITC
    {
        public List<ITC> Itcs;
        public readonly Double axis;
        public readonly Double flat;

        public ListITC(DataInfo DI)
        {
            Itcs = new List<ITC>();
            int steps = DI.StepNodes.Count;
            if (steps == 1)
            {
                FromToInfo CRSs = new FromToInfo(DI, true);
                axis = CRSs.axis;
                flat = CRSs.flat;
                foreach (XElement fi in DI.InputFeatures())
                {
                    Itcs.Add(new ITC(fi));
                }
            }
        }
    }

    public class ITC
    {
        public readonly Circle circleA;
        public readonly Circle circleB;
        public readonly String trxID;
        public ITC(XElement ilsFeatureSet)
        {
            FeatureSet fs = new FeatureSet(ilsFeatureSet.Element("featureset"));
            trxID = ilsFeatureSet.Element("featureID").Value;

            circleA = fs.DefinedCircleA();
            circleB = fs.DefinedCircleB();
        }
        /// <summary>
        /// Concatenates circle A's centre values with circle B's. If each PointInArray returns {x,
        /// y}, the result is {xA, yA, xB, yB}, with A always first.
        /// </summary>
        public Double[] circlecentrepointsinarray()
        {
            List<double> cp = new List<double>(circleA.CircleCentre.PointInArray());
            cp.AddRange(circleB.CircleCentre.PointInArray());
            return cp.ToArray();
        }
    }

}
