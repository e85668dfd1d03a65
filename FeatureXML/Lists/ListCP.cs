/*
 * Collects point features as CP entries and records the source and target CRS names for one or two
 * transformation steps. With two steps the features are read first, and the second step's CRS pair
 * is read after DI is set to step 1. Any other step count leaves CPS empty and all CRS fields
 * null.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using FeatureXML.Entiteiten;

namespace FeatureXML.Lists
{
    public class ListCP
    {
        public List<CP> CPS;
        public readonly string FromCRS_S1;
        public readonly string ToCRS_S1;
        public readonly string FromCRS_S2;
        public readonly string ToCRS_S2;

        public ListCP(DataInfo DI)
        {
            CPS = new List<CP>();

            var stepnodes = DI.StepNodes.Count;
            switch (stepnodes)
            {
                case 2:
                    //CPfeatures vinden
                    for (var cnt = 0; cnt < 2; cnt++)
                    {
                        // On the first pass this reads the step DI is currently on, which supplies
                        // the step-1 CRS pair.
                        var dcss = new FromToInfo(DI, true);
                        if (cnt == 0)
                        {
                            FromCRS_S1 = dcss.CRSsrc.ToString();
                            ToCRS_S1 = dcss.CRStgt.ToString();
                            foreach (var item in DI.InputFeatures())
                            {
                                CPS.Add(new CP(item));
                            }
                        }
                        else
                        {
                            // The step-2 CRS pair is read only after SetStep moves DI to step 1;
                            // no features are gathered on this pass.
                            DI.SetStep(cnt);
                            dcss = new FromToInfo(DI, true);
                            FromCRS_S2 = dcss.CRSsrc.ToString();
                            ToCRS_S2 = dcss.CRStgt.ToString();
                        }
                    }
                    break;
                // With a single step, only the S1 CRS pair is filled and the S2 fields stay null.
                case 1:
                    var Info1 = new FromToInfo(DI, true);
                    FromCRS_S1 = Info1.CRSsrc.ToString();
                    ToCRS_S1 = Info1.CRStgt.ToString();

                    foreach (var item in DI.InputFeatures())
                    {
                        CPS.Add(new CP(item));
                    }

                    break;
            }
        }
    }

    public class CP
    {
        public readonly Point point;
        public readonly string trxID;
        public readonly string remark;

        /// <summary>
        /// remark stays null when the feature set's remark is null or empty.
        /// </summary>
        public CP(XElement cpFeatureSet)
        {
            var FSet = new FeatureSet(cpFeatureSet.Element("featureset"));
            point = FSet.DefinedPoint();
            trxID = cpFeatureSet.Element("featureID").Value;
            if (!string.IsNullOrEmpty(FSet.Remark))
                remark = FSet.Remark;
        }
    }
}
