/*
 * Loads point features into GK entries, each with a feature ID, its defined point and an optional
 * remark. It also keeps the CRS source and target XML text for a one- or two-step DataInfo.
 * Features are read only on the first step's pass. The second step contributes only its CRS pair,
 * which is read after DI.SetStep(1).
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListGK
    {
        public List<GK> GKS;
        public readonly String FromCRS_S1;
        public readonly String ToCRS_S1;
        public readonly String FromCRS_S2;
        public readonly String ToCRS_S2;
        public ListGK(DataInfo DI)
        {
            GKS = new List<GK>();
            int steps = DI.StepNodes.Count;
            switch (steps)
            {
                case 1:
                    {
                        // With one step the CRS pair is read without calling SetStep, from
                        // whichever step the DataInfo currently has selected.
                        FromToInfo CRSs = new FromToInfo(DI, true);
                        FromCRS_S1 = CRSs.CRSsrc.ToString();
                        ToCRS_S1 = CRSs.CRStgt.ToString();
                        foreach (XElement fi in DI.InputFeatures())
                        {
                            GKS.Add(new GK(fi));
                        }

                        break;
                    }
                case 2:
                    {
                        // Each pass first builds a FromToInfo from the current step. On the second
                        // pass that object is replaced after SetStep(1), so the S2 fields come
                        // from step 1.
                        for (int i = 0; i < 2; i++)
                        {
                            FromToInfo CRSs = new FromToInfo(DI, true);
                            if (i == 0)
                            {
                                FromCRS_S1 = CRSs.CRSsrc.ToString();
                                ToCRS_S1 = CRSs.CRStgt.ToString();
                                foreach (XElement fi in DI.InputFeatures())
                                {
                                    GKS.Add(new GK(fi));
                                }
                            }
                            else
                            {
                                DI.SetStep(i);
                                CRSs = new FromToInfo(DI, true);
                                FromCRS_S2 = CRSs.CRSsrc.ToString();
                                ToCRS_S2 = CRSs.CRStgt.ToString();
                            }
                        }
                        break;
                    }
                // Any other step count, including zero, leaves GKS empty and every CRS string
                // null.
                default:
                    break;
            }
        }
    }

    public class GK
    {
        public readonly Point point;
        public readonly String trxID;
        public readonly String remark;
        public GK(XElement cpFeatureSet)
        {
            FeatureSet fs = new FeatureSet(cpFeatureSet.Element("featureset"));
            trxID = cpFeatureSet.Element("featureID").Value;

            point = fs.DefinedPoint();
            // remark stays null when the feature set has no remark or an empty one.
            if (!String.IsNullOrEmpty(fs.Remark)) { remark = fs.Remark; }
        }
    }
}
