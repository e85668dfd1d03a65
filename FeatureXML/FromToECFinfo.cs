/*
 * Pulls the projection element and its CRSecef child from the source DataInfo node and, when a
 * target node exists, from the target node too.
 */
using System.Xml.Linq;

namespace FeatureXML
{
    /// <summary>
    /// Source and target CRS with their CRSecef nodes
    /// </summary>
    public class FromToECFinfo
    {
        public readonly XElement CRSsrc;
        public readonly XElement CRStgt;
        public readonly XElement FEsrc;
        public readonly XElement FEtgt;

        public FromToECFinfo(DataInfo DI, bool FromNode = true)
        {
            // DI.FromNode must hold PCXFeature/feature/projection; a missing step makes Element
            // return null and the next call throw.
            XElement ProjC1 = DI.FromNode.Element("PCXFeature").Element("feature").Element("projection");
            CRSsrc = ProjC1;
            FEsrc = CRSsrc.Element("CRSecef");
            // Without a ToNode, CRStgt and FEtgt stay null.
            if (DI.ToNode != null)
            {
                ProjC1 = DI.ToNode.Element("PCXFeature").Element("feature").Element("projection");
                CRStgt = ProjC1;
                FEtgt = CRStgt.Element("CRSecef");
            }
            XElement prj = FromNode ? DI.FromNode : DI.ToNode;
            if (prj == null)
            {
                prj = DI.FromNode;
            }
            XElement e  = prj.Element("PCXFeature").Element("feature").Element("projection").Element("CRSecef");
        }
    }
}
