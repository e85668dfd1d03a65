using System.Xml.Linq;

namespace IHydro.LayOut
{
    /// <summary>
    /// Design of the bread crumbs, the brand's &lt;BreadCrumbs/&gt; element, kept for the view.
    /// </summary>
    public class BreadCrumbsDesign
    {
        public BreadCrumbsDesign(XElement BCDesignInXml)
        {
            // Keeps a reference to the element itself, so later changes to it show through.
            Design = BCDesignInXml;
        }

        public XElement Design { get; }
    }
}
