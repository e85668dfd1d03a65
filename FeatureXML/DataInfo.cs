using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FeatureXML
{
    // <summary>
    // Deze klasse is een wrapper voor XElement die de PCXFeatures bevat FromNode
    //  de eerste step hierin is de featureGeom = input feature
    //                             geom = input with feature CRS
    //                             proj = Projection naar doel CRS
    //                             type = Geometrie vereist vanwege proj
    // </summary>
    public class DataInfo
    {
        /// <summary>
        /// <feature>...</feature>
        /// </summary> 
        public XElement FromNode { get; set; }
        /// <summary>
        /// <feature>...</feature>
        /// </summary>
        public XElement ToNode { get; set; }
        // <summary>
        // De input bevat ten minste 1 <PCXFeature>...</PCXFeature>
        // </summary>
        public XElement InputNode { get; set; }
        // <summary>
        // Enkele functies vereisen meer stappen
        public List<XElement> StepNodes { get; set; }


        public DataInfo()
        {
        }

        /// <summary>
        /// Maak een kopie die naar dezelfde nodes verwijst.
        /// </summary>
        /// <returns></returns>
        public DataInfo Copy()
        {
            // This is a shallow copy that shares the same XElements and the same StepNodes list.
            // Edits inside a node show in both copies, but SetStep on the copy reassigns only the
            // copy's properties.
            DataInfo Di = new DataInfo() { FromNode = FromNode, ToNode = ToNode, InputNode = InputNode, StepNodes = StepNodes };
            return Di;
        }

        public IEnumerable<XElement> InputFeatures()
        {
            if (this.InputNode != null && this.InputNode.HasElements)
            {
                // If PCXFeatures is absent this throws NullReferenceException. The query is
                // deferred, so it sees the tree as it is at enumeration time.
                var f = from node in this.InputNode.Element("PCXFeatures").Elements("PCXModule").Elements("PCXFeature") select node;
                return f;
            }
            else
            {
                // Returns an empty sequence when there is no input node or it has no child
                // elements.
                return new List<XElement>();
            }
        }

        /* PolygonFeatures is van hetzelfde type als InputFeatures */
        public IEnumerable<XElement> InputPolygonFeatures()
        {
            if (this.InputNode != null && this.InputNode.HasElements)
            {
                // This yields the PCXModule elements themselves, not their PCXFeature children.
                var f = from node in this.InputNode.Element("PCXFeatures").Elements("PCXModule") select node;
                return f;
            }
            else
            {
                return new List<XElement>();
            }

        }

        /// <summary>
        /// functie dienend om elementen van de lijst stepnodes te kunnen verwerken in een functieaanroep 
        /// </summary>
        public DataInfo DoStep(int elementnr)
        {
            // With StepNodes null or the index out of range, the result has all nodes null.
            // StepNodes is never copied into the result.
            DataInfo Di = new DataInfo();
            if (StepNodes != null)
               {
                if ((elementnr >= 0) && (elementnr < StepNodes.Count))
                {
                    foreach (var node in (StepNodes).ElementAt(elementnr).Elements())
                    {
                        // From, To and Input match in any case. A later duplicate overwrites an
                        // earlier one and other children are ignored.
                        switch (node.Name.ToString().ToUpper())
                        {
                            case "FROM": Di.FromNode = node; break;
                            case "TO": Di.ToNode = node; break;
                            case "INPUT": Di.InputNode = node; break;
                        }
                    }
                }
            }
            return Di;
        }

        /// <summary>
        /// functie dienend om de nodes van een element van de lijst stepnodes in deze instantie te zetten
        /// </summary>
        public void SetStep(int elementnr)
        {
            // Only nodes present in the step are replaced. Absent ones keep their current values,
            // and an out-of-range index changes nothing.
            if (StepNodes != null)
            {
                if ((elementnr >= 0) && (elementnr < StepNodes.Count))
                {
                    foreach (var node in (StepNodes).ElementAt(elementnr).Elements())
                    {
                        switch (node.Name.ToString().ToUpper())
                        {
                            case "FROM": FromNode = node; break;
                            case "TO": ToNode = node; break;
                            case "INPUT":  InputNode = node; break;
                        }
                    }

                }
            }
        }
    }
}
