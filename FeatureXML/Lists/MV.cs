/*
 * Loads point features that carry a date into MV entries, together with the source and target CRS
 * text of a single-step DataInfo. Any other step count leaves MVS empty and both CRS strings null.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListMV
    {
        public List<MV> MVS;
        public readonly String FromCRS;
        public readonly String ToCRS;
        public ListMV(DataInfo DI)
        {
            MVS = new List<MV>();
            int steps = DI.StepNodes.Count;
            if (steps == 1)
            {
                FromToInfo CRSs = new FromToInfo(DI, true);
                FromCRS = CRSs.CRSsrc.ToString();
                ToCRS = CRSs.CRStgt.ToString();
                foreach (XElement fi in DI.InputFeatures())
                {
                    MVS.Add(new MV(fi));
                }
            }
        }
    }

    public class MV
    {
        public readonly Point point;
        public readonly DateTime date;
        public readonly String trxID;
        public MV(XElement rdFeatureSet)
        {
            FeatureSet fs = new FeatureSet(rdFeatureSet.Element("featureset"));
            trxID = rdFeatureSet.Element("featureID").Value;

            point = fs.DefinedPoint();
            // The date comes from the feature set's DefinedDate. DateTime cannot be null, so it is
            // never left unset.
            date = fs.DefinedDate(); 
        }
    }
}
