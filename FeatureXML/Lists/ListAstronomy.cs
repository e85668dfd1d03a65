/*
 * Gathers the input point features of a single-step job for astronomy work, together with the
 * step's source and target CRS names and its ellipsoid axis and flattening.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using FeatureXML.Entiteiten;

namespace FeatureXML.Lists
{
    public class ListAstronomy
    {
        public readonly string FromCRS;
        public readonly string ToCRS;
        public readonly double axis;
        public readonly double flat;

        public List<AY> ays;

        public ListAstronomy(DataInfo DI, bool ToAstro)
        {
            ays = new List<AY>();

            var stepnodes = DI.StepNodes.Count;
            // With any step count other than one, ays stays empty, the CRS names stay null and
            // axis and flat stay 0.
            if (stepnodes == 1)
            {
                //AYfeatures vinden
                var ell = new FromToInfo(DI, true);
                FromCRS = ell.CRSsrc.ToString();
                ToCRS = ell.CRStgt.ToString();
                axis = ell.axis;
                flat = ell.flat;

                foreach (var item in DI.InputFeatures())
                {
                    ays.Add(new AY(item, ToAstro));
                }
            }
        }
    }

    public class AY
    {
        public readonly Astronomy astronomy;
        public readonly string trxID;
        public readonly Point GeoPoint;

        /// <summary>
        /// Keeps the feature's ID and the point defined by its feature set.
        /// </summary>
        public AY(XElement ayFeatureSet, bool ToAstro)
        {
            var FSet = new FeatureSet(ayFeatureSet.Element("featureset"));
            trxID = ayFeatureSet.Element("featureID").Value;
            GeoPoint = FSet.DefinedPoint();
            astronomy = null;
        }
    }
}
