/*
 * Collects line definitions (DGP entries with their IDs) from the input features of a single-step
 * job, plus the step's ellipsoid axis and flattening.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using FeatureXML.Entiteiten;
using PCTransGeodeticLibrary;

namespace FeatureXML.Lists
{
    public class ListDGP
    {
        public List<DGP> dgs;
        public readonly double axis;
        public readonly double flat;

        public ListDGP(DataInfo DI)
        {
            dgs = new List<DGP>();

            var stepnodes = DI.StepNodes.Count;
            // Other step counts leave dgs empty and axis and flat at zero.
            if (stepnodes == 1)
            {
                //DGPfeatures vinden

                var el = new FromToInfo(DI, true);
                axis = el.axis;
                flat = el.flat;

                foreach (var item in DI.InputFeatures())
                {
                    dgs.Add(new DGP(item));
                }
            }
        }
    }

    public class DGP
    {
        public readonly string trxID;
        public readonly Line LineDef;

        /// <summary>
        /// Keeps the feature's ID and the line defined by its feature set.
        /// </summary>
        public DGP(XElement dgFeatureSet)
        {
            var FSet = new FeatureSet(dgFeatureSet.Element("featureset"));
            trxID = dgFeatureSet.Element("featureID").Value;
            LineDef = FSet.DefinedLine();
        }
    }
}
