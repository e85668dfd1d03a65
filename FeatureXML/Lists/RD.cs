/*
 * Loads point features into RD entries, each with a feature ID, its defined point and an optional
 * remark. It also keeps the CRS source and target XML text for a one- or two-step DataInfo. Unlike
 * the similar lists, both passes of a two-step job add features. The first pass reads before any
 * SetStep call, the second after DI.SetStep(1).
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListRD
    {
        public List<RD> RDS;
        public readonly String FromCRS_S1;
        public readonly String ToCRS_S1;
        public readonly String FromCRS_S2;
        public readonly String ToCRS_S2;
        public ListRD(DataInfo DI)
        {
            RDS = new List<RD>();
            int steps = DI.StepNodes.Count;
            switch (steps)
            {
                case 1:
                    {
                        // With one step the pair is read without calling SetStep, from whichever
                        // step the DataInfo currently has selected.
                        FromToInfo CRSs = new FromToInfo(DI, true);
                        FromCRS_S1 = CRSs.CRSsrc.ToString();
                        ToCRS_S1 = CRSs.CRStgt.ToString();
                        foreach (XElement fi in DI.InputFeatures())
                        {
                            RDS.Add(new RD(fi));
                        }

                        break;
                    }
                case 2:
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            FromToInfo CRSs = new FromToInfo(DI, true);
                            if (i == 0)
                            {
                                FromCRS_S1 = CRSs.CRSsrc.ToString();
                                ToCRS_S1 = CRSs.CRStgt.ToString();
                                foreach (XElement fi in DI.InputFeatures())
                                {
                                    RDS.Add(new RD(fi));
                                }
                            }
                            else
                            {
                                // The FromToInfo from the top of this pass is replaced after
                                // SetStep(1). The features read here are appended after those of
                                // the first pass, so RDS holds both reads in that order.
                                DI.SetStep(i);
                                CRSs = new FromToInfo(DI, true);
                                FromCRS_S2 = CRSs.CRSsrc.ToString();
                                ToCRS_S2 = CRSs.CRStgt.ToString();
                                foreach (XElement fi in DI.InputFeatures())
                                {
                                    RDS.Add(new RD(fi));
                                }
                            }
                        }
                        break;
                    }
                // Any other step count, including zero, leaves RDS empty and every CRS string
                // null.
                default:
                    break;
            }
        }
    }

    public class RD
    {
        public readonly Point point;
        public readonly String trxID;
        /// <summary>
        /// Unlike the other members, remark has a public setter, so callers can change it after
        /// construction. It stays null when the feature set's remark is null or empty.
        /// </summary>
        public String remark { get; set;}
        public RD(XElement rdFeatureSet)
        {
            FeatureSet fs = new FeatureSet(rdFeatureSet.Element("featureset"));
            trxID = rdFeatureSet.Element("featureID").Value;

            point = fs.DefinedPoint();
            if (!String.IsNullOrEmpty(fs.Remark)) { remark = fs.Remark; }
        }
    }
}
