using System.Xml.Linq;

namespace IHydro.Tools
{
    /// <summary>
    /// The named part (view) of a brand XML; View is null when the brand has no such part.
    /// </summary>
    public class RetrieveView
    {
        public RetrieveView(XElement Source, string ViewName)
        {
            // Only a direct child with this exact element name matches; a null Source throws.
            View = Source.Element(ViewName);
        }

        public XElement View { get; }
    }
}
