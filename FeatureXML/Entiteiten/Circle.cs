/*
 * Builds a circle from the node's lowercase pointa and radius children, passing specialize on to
 * the centre Point.
 */
using System.Xml.Linq;

namespace FeatureXML.Entiteiten
{
    public class Circle
    {
        public readonly Point CircleCentre;
        public readonly Radius CircleRadius;

        public Circle(XElement circleNode, string specialize)
        {
            CircleCentre = null;
            CircleRadius = null;

            CircleCentre = new Point(circleNode.Element("pointa"), specialize);
            CircleRadius = new Radius(circleNode.Element("radius"));
        }
    }
}
