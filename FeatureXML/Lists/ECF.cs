/*
 * Loads the features of a transformation job into ECF entries, each holding a feature ID and its
 * defined point. It also records the source and target CRS text for up to three steps of the
 * DataInfo. In a single-step job that step is read with FromToECFinfo. In a multi-step job step 1
 * uses FromToECFinfo, while step 0 and the later steps use FromToInfo. Features are read only
 * once, before any step is selected.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListECF
    {
        public List<ECF> TLS;
        public readonly String FromCRS_S1;
        public readonly String ToCRS_S1;
        public readonly String FromCRS_S2;
        public readonly String ToCRS_S2;
        public readonly String FromCRS_S3;
        public readonly String ToCRS_S3;
        public ListECF(DataInfo DI)
        {
            TLS = new List<ECF>();
            int steps = DI.StepNodes.Count;
            if (steps == 1)
            {
                foreach (XElement fi in DI.InputFeatures())
                { TLS.Add(new ECF(fi)); }
                // Selects step 0 before building the CRS info; the input features above were read
                // before this call.
                DI.SetStep(0);
                FromToECFinfo CRSs = new FromToECFinfo(DI, true);
                FromCRS_S1 = CRSs.FEsrc.ToString();
                ToCRS_S1 = CRSs.FEtgt.ToString();
            }
            else
            {

                // With zero steps this loop does not run, so TLS stays empty and every CRS string
                // stays null. With more than three steps, each later step overwrites the S3 pair
                // and the last step's pair is kept.
                for (int i = 0; i < steps; i++)
                {
                    if (i == 0)
                    {
                        foreach (XElement fi in DI.InputFeatures())
                        { TLS.Add(new ECF(fi)); }

                    }
                    DI.SetStep(i);
                    if (i == 0)
                    {
                        FromToInfo CRSs = new FromToInfo(DI, true);
                        FromCRS_S1 = CRSs.CRSsrc.ToString();
                        ToCRS_S1 = CRSs.CRStgt.ToString();
                    }
                    else if (i == 1)
                    {
                        FromToECFinfo CRSs = new FromToECFinfo(DI, true);
                        FromCRS_S2 = CRSs.FEsrc.ToString();
                        ToCRS_S2 = CRSs.FEtgt.ToString();
                    }
                    else
                    {
                        FromToInfo CRSs = new FromToInfo(DI, true);
                        FromCRS_S3 = CRSs.CRSsrc.ToString();
                        ToCRS_S3 = CRSs.CRStgt.ToString();
                    }
                }
            }
            

        }
    }
    public class ECF
    {
        public readonly Point point;
        public readonly String trxID;
        public ECF(XElement cpFeatureSet)
        {
            // Requires featureset and featureID children; a missing one makes .Value throw
            // NullReferenceException.
            FeatureSet fs = new FeatureSet(cpFeatureSet.Element("featureset"));
            trxID = cpFeatureSet.Element("featureID").Value;

            point = fs.DefinedPoint();
        }
    }
}
