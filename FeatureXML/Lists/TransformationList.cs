/*
 * Loads point features into TL entries, each holding a feature ID and its defined point. It also
 * keeps the CRS source and target XML text for a one- or two-step DataInfo. In a two-step job both
 * passes add features: the first reads before any SetStep call, the second after DI.SetStep(1).
 * The S3 fields are declared but no branch here assigns them, so they stay null.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListTL
    {
        public List<TL> TLS;
        public readonly String FromCRS_S1;
        public readonly String ToCRS_S1;
        public readonly String FromCRS_S2;
        public readonly String ToCRS_S2;
        public readonly String FromCRS_S3;
        public readonly String ToCRS_S3;
        public ListTL(DataInfo DI)
        {
            TLS = new List<TL>();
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
                            TLS.Add(new TL(fi));
                        }

                        break;
                    }
                case 2:
                    {
                        // steps is always 2 inside this case, so the loop runs exactly two passes.
                        for (int i = 0; i < steps; i++)
                        {
                            FromToInfo CRSs = new FromToInfo(DI, true);
                            if (i == 0)
                            {
                                FromCRS_S1 = CRSs.CRSsrc.ToString();
                                ToCRS_S1 = CRSs.CRStgt.ToString();
                                foreach (XElement fi in DI.InputFeatures())
                                {
                                    TLS.Add(new TL(fi));
                                }
                            }
                            else
                            {
                                // The FromToInfo built at the top of this pass is replaced after
                                // SetStep(1). Features read after the switch are appended after
                                // the first pass's, so TLS holds both reads in that order.
                                DI.SetStep(i);
                                CRSs = new FromToInfo(DI, true);
                                FromCRS_S2 = CRSs.CRSsrc.ToString();
                                ToCRS_S2 = CRSs.CRStgt.ToString();
                                foreach (XElement fi in DI.InputFeatures())
                                {
                                    TLS.Add(new TL(fi));
                                }
                            }
                        }
                        break;
                    }
                // Any other step count, including zero, leaves TLS empty and every CRS string
                // null.
                default:
                    break;
            }
        }
    }

    public class TL
    {
        public readonly Point point;
        public readonly String trxID;
        public TL(XElement cpFeatureSet)
        {
            FeatureSet fs = new FeatureSet(cpFeatureSet.Element("featureset"));
            trxID = cpFeatureSet.Element("featureID").Value;

            point = fs.DefinedPoint();
        }
    }
}
