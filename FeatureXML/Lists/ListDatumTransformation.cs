/*
 * Collects point features with their dates for a single-step datum transformation, along with the
 * step's CRS names and its ellipsoid axis and flattening.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using FeatureXML.Entiteiten;

namespace FeatureXML.Lists
{
    public class ListDatumTransformation
    {
        public List<DT> DTS;
        public readonly string FromCRS;
        public readonly string ToCRS;
        public readonly double axis;
        public readonly double flat;

        public ListDatumTransformation(DataInfo DI)
        {
            DTS = new List<DT>();

            var stepnodes = DI.StepNodes.Count;
            // Other step counts leave DTS empty, the CRS names null and axis and flat at zero.
            if (stepnodes == 1)
            {
                //DTfeatures vinden
                var ell = new FromToInfo(DI, true);
                FromCRS = ell.CRSsrc.ToString();
                ToCRS = ell.CRStgt.ToString();
                axis = ell.axis;
                flat = ell.flat;

                foreach (var item in DI.InputFeatures())
                {
                    DTS.Add(new DT(item));
                }
            }
        }
    }

    public class DT
    {
        public readonly Point point;
        public readonly DateTime Date;
        public readonly string trxID;
        public readonly string remark;

        /// <summary>
        /// Each DT keeps the ID, the point and the date from the feature set; remark stays null
        /// when it is empty.
        /// </summary>
        public DT(XElement dtFeatureSet)
        {
            var FSet = new FeatureSet(dtFeatureSet.Element("featureset"));
            trxID = dtFeatureSet.Element("featureID").Value;
            point = FSet.DefinedPoint();
            Date = FSet.DefinedDate();
            if (!string.IsNullOrEmpty(FSet.Remark))
                remark = FSet.Remark;
        }
    }
}
