/*
 * Builds a set of up to three geometric or temporal features from a feature-set XML element and
 * lets callers pick them out by type. The constructor walks the 'feature' children in document
 * order and reads each one's featuretype to choose what to construct: a DateTime, Mgrs, Point,
 * Line, Circle, AziDis or Astronomy. It places the result in the first empty slot of Feature1,
 * Feature2 and Feature3. The Defined accessors then search those slots by exact runtime type, some
 * across all slots and some tied to one slot, so the order of features in the XML decides which
 * accessor finds which feature.
 */
using System;
using FeatureXML.Entiteiten;
using System.Linq;
using System.Xml.Linq;

namespace FeatureXML
{
    public class FeatureSet
    {
        /// <summary>
        /// Holds the geometric and specialize texts of a featuretype element, matched by
        /// upper-cased name; either stays empty when its element is missing.
        /// </summary>
        public class FeatureType
        {
            public readonly string geometric;
            public readonly string specialize;

            public FeatureType(XElement featuretypeNode)
            {
                geometric = string.Empty;
                specialize = string.Empty;
                foreach (var element in featuretypeNode.Elements())
                {
                    switch (element.Name.ToString().ToUpper())
                    {
                        case "GEOMETRIC":
                            geometric = element.Value;
                            break;
                        case "SPECIALIZE":
                            specialize = element.Value;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Typed as object because a slot can hold a boxed DateTime or any of the entity classes.
        /// Slots fill in order, so Feature2 is only set when Feature1 already is.
        /// </summary>
        public readonly object Feature1;
        public readonly object Feature2;
        public readonly object Feature3;
        /// <summary>
        /// Takes the remark of the last feature that has one; each later remark overwrites the
        /// earlier one.
        /// </summary>
        public readonly string Remark;

        public FeatureSet(XElement FeatureSetnode)
        {
            Feature1 = null;
            Feature2 = null;
            Feature3 = null;
            Remark = string.Empty;
            // Element names here are matched case-sensitively, unlike the featuretype children
            // that FeatureType parses.
            var f = from node in FeatureSetnode.Elements("feature") select node;
            foreach (var element in f)
            {
                if (element.Elements("remark").Count() > 0)
                {
                    Remark = element.Element("remark").Value;
                }
                // Each feature needs a featuretype child; without it FeatureType receives null and
                // its Elements() call throws.
                FeatureType featuretypeNode = new FeatureType(element.Element("featuretype"));
                // The geometric text is compared upper-cased, so 'point' and 'Point' both select
                // POINT. An unrecognised value constructs nothing and uses no slot.
                switch (featuretypeNode.geometric.ToUpper())
                {
                    case "DATE":
                        // Parsed with the current culture's date format, so the same text can give
                        // different dates on differently configured machines, and unparsable text
                        // throws.
                        DateTime dt = Convert.ToDateTime(element.Element("date").Value);
                        // When all three slots are full, this case and every other case still
                        // construct the value but discard it, so a fourth feature only parses and
                        // replaces Remark if it has one.
                        if (Feature1 == null)
                        {
                            Feature1 = dt;
                        }
                        else
                            if (Feature2 == null)
                            {
                                Feature2 = dt;
                            }
                            else
                                if (Feature3 == null)
                                {
                                    Feature3 = dt;
                                }
                        break;
                    case "MGRS":
                        Mgrs mgrscode = new Mgrs(element.Element("MGRScode"));
                        if (Feature1 == null)
                        {
                            Feature1 = mgrscode;
                        }
                        else
                            if (Feature2 == null)
                            {
                                Feature2 = mgrscode;
                            }
                            else
                                if (Feature3 == null)
                                {
                                    Feature3 = mgrscode;
                                }
                        break;
                    case "POINT":
                        // Point reads the pointa child, while Line, Circle and Astronomy receive
                        // the whole feature element; all four also get the specialize text.
                        Point pt = new Point(element.Element("pointa"), featuretypeNode.specialize);
                        if (Feature1 == null)
                        {
                            Feature1 = pt;
                        }
                        else
                            if (Feature2 == null)
                            {
                                Feature2 = pt;
                            }
                            else
                                if (Feature3 == null)
                                {
                                    Feature3 = pt;
                                }
                        break;
                    case "LINE":
                        Line l = new Line(element, featuretypeNode.specialize);
                        if (Feature1 == null)
                        {
                            Feature1 = l;
                        }
                        else
                            if (Feature2 == null)
                            {
                                Feature2 = l;
                            }
                            else
                                if (Feature3 == null)
                                {
                                    Feature3 = l;
                                }
                        break;
                    case "CIRCLE":
                        Circle circle = new Circle(element, featuretypeNode.specialize);
                        if (Feature1 == null)
                        {
                            Feature1 = circle;
                        }
                        else
                            if (Feature2 == null)
                            {
                                Feature2 = circle;
                            }
                            else
                                if (Feature3 == null)
                                {
                                    Feature3 = circle;
                                }
                        break;
                    case "AD":
                        AziDis azidis = new AziDis(element.Element("AzimuthDistance"));
                        if (Feature1 == null)
                        {
                            Feature1 = azidis;
                        }
                        else
                            if (Feature2 == null)
                            {
                                Feature2 = azidis;
                            }
                            else
                                if (Feature3 == null)
                                {
                                    Feature3 = azidis;
                                }
                        break;
                    case "ASTRO":
                        Astronomy astro = new Astronomy(element, featuretypeNode.specialize);
                        // Uses early breaks instead of nested else branches; the slot chosen is
                        // the same as in the other cases.
                        if (Feature1 == null)
                        {
                            Feature1 = astro;
                            break;
                        }
                        if (Feature2 == null)
                        {
                            Feature2 = astro;
                            break;
                        }
                        if (Feature3 == null)
                        {
                            Feature3 = astro;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the first DateTime in slot order, or the current local time when no slot holds a
        /// date, so a set without a date still yields a value.
        /// </summary>
        public DateTime DefinedDate()
        {
            if (Feature1 != null)
            {
                // Exact type comparison: GetType().Equals matches only the class itself, not
                // subclasses. The same holds for every accessor below.
                if (Feature1.GetType().Equals(typeof(DateTime)))
                {
                    return (DateTime)Feature1;
                }
            }
            if (Feature2 != null)
            {
                if (Feature2.GetType().Equals(typeof(DateTime)))
                {
                    return (DateTime)Feature2;
                }
            }
            if (Feature3 != null)
            {
                if (Feature3.GetType().Equals(typeof(DateTime)))
                {
                    return (DateTime)Feature3;
                }
            }
            return DateTime.Now;
        }

        /// <summary>
        /// Returns the first Mgrs in slot order, or null when there is none; unlike DefinedDate it
        /// has no fallback value.
        /// </summary>
        public Mgrs DefinedMgrsCode()
        {
            if (Feature1 != null)
            {
                if (Feature1.GetType().Equals(typeof(Mgrs)))
                {
                    return (Mgrs)Feature1;
                }
            }
            if (Feature2 != null)
            {
                if (Feature2.GetType().Equals(typeof(Mgrs)))
                {
                    return (Mgrs)Feature2;
                }
            }
            if (Feature3 != null)
            {
                if (Feature3.GetType().Equals(typeof(Mgrs)))
                {
                    return (Mgrs)Feature3;
                }
            }
            return null;
        }


        /// <summary>
        /// Like DefinedDate and DefinedMgrsCode, checks each slot for null first, so it returns
        /// null rather than throwing on an empty set.
        /// </summary>
        public Point DefinedPoint()
        {
            if (Feature1 != null)
            {
                if (Feature1.GetType().Equals(typeof(Point)))
                {
                    return Feature1 as Point;
                }
            }
            if (Feature2 != null)
            {
                if (Feature2.GetType().Equals(typeof(Point)))
                {
                    return Feature2 as Point;
                }
            }
            if (Feature3 != null)
            {
                if (Feature3.GetType().Equals(typeof(Point)))
                {
                    return Feature3 as Point;
                }
            }
            return null;
        }


        /// <summary>
        /// Calls GetType on Feature1 without a null check, so this accessor and those below that
        /// read Feature1 expect it to be set; an empty set throws NullReferenceException here.
        /// </summary>
        public Line DefinedLine()
        {
            if (Feature1.GetType().Equals(typeof(Line)))
            {
                return Feature1 as Line;
            }
            if (Feature2 != null && Feature2.GetType().Equals(typeof(Line)))
            {
                return Feature2 as Line;
            }
            if (Feature3 != null && Feature3.GetType().Equals(typeof(Line)))
            {
                return Feature3 as Line;
            }
            return null;
        }

        /// <summary>
        /// Looks only at Feature1, and returns it only when it is a Line whose pointA is set;
        /// otherwise returns null.
        /// </summary>
        public Line DefinedLineA()
        {
            if (Feature1.GetType().Equals(typeof(Line)))
            {
                Line l = Feature1 as Line;
                if (l.pointA != null)
                {
                    return l;
                }
                return null;
            }
           return null;
        }

        /// <summary>
        /// Same test as DefinedLineA but on Feature2, so with two lines each keeps its own
        /// position.
        /// </summary>
        public Line DefinedLineB()
        {
            if (Feature2 != null && Feature2.GetType().Equals(typeof(Line)))
            {
                Line l = Feature2 as Line;
                if (l.pointA != null)
                {
                    return l;
                }
                return null;
            }
            return null;
        }
       
        /// <summary>
        /// Searches in reverse slot order, Feature3 first, for a Line whose pointA is null.
        /// Example: with Feature1 a line with pointA, Feature2 a line without, and Feature3 a date,
        /// this returns Feature2.
        /// </summary>
        public Line LineDefinition()
        {
            if (Feature3 != null && Feature3.GetType().Equals(typeof(Line)))
            {
                Line l = Feature3 as Line;
                if (l.pointA == null)
                {
                    return l;
                }
            }
            if (Feature2 != null && Feature2.GetType().Equals(typeof(Line)))
            {
                Line l = Feature2 as Line;
                if (l.pointA == null)
                {
                    return l;
                }
            }
            if (Feature1.GetType().Equals(typeof(Line)))
            {
                Line l = Feature1 as Line;
                if (l.pointA == null)
                {
                    return l;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first Circle in slot order; DefinedCircleA and DefinedCircleB instead each
        /// look at a single slot.
        /// </summary>
        public Circle DefinedCircle()
        {
            if (Feature1.GetType().Equals(typeof(Circle)))
            {
                return Feature1 as Circle;
            }
            if (Feature2 != null && Feature2.GetType().Equals(typeof(Circle)))
            {
                return Feature2 as Circle;
            }
            if (Feature3 != null && Feature3.GetType().Equals(typeof(Circle)))
            {
                return Feature3 as Circle;
            }
            return null;
        }


        /// <summary>
        /// Null unless Feature1 itself is a Circle, even when a circle sits in a later slot.
        /// </summary>
        public Circle DefinedCircleA()
        {
            if (Feature1.GetType().Equals(typeof(Circle)))
            {
                return Feature1 as Circle;
            }
            return null;
        }

        public Circle DefinedCircleB()
        {
            if (Feature2 != null && Feature2.GetType().Equals(typeof(Circle)))
            {
                return Feature2 as Circle;
            }
            return null;
        }

        /// <summary>
        /// First AziDis in slot order, else null; DefinedAstronomy below follows the same pattern.
        /// </summary>
        public AziDis DefinedAziDis()
        {
            if (Feature1.GetType().Equals(typeof(AziDis)))
            {
                return Feature1 as AziDis;
            }
            if (Feature2 != null && Feature2.GetType().Equals(typeof(AziDis)))
            {
                return Feature2 as AziDis;
            }
            if (Feature3 != null && Feature3.GetType().Equals(typeof(AziDis)))
            {
                return Feature3 as AziDis;
            }
            return null;
        }

        public Astronomy DefinedAstronomy()
        {
            if (Feature1.GetType().Equals(typeof(Astronomy)))
            {
                return Feature1 as Astronomy;
            }
            if (Feature2 != null && Feature2.GetType().Equals(typeof(Astronomy)))
            {
                return Feature2 as Astronomy;
            }
            if (Feature3 != null && Feature3.GetType().Equals(typeof(Astronomy)))
            {
                return Feature3 as Astronomy;
            }
            return null;
        }
    }
}
