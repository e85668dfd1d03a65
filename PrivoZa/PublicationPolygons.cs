/*
 * Parses a GML document and returns one Publication per top-level FeatureMember element, passing
 * the document's gml namespace to each so the geometry paths resolve.
 */
using System;
using System.Collections.Generic;

using System.Xml.Linq;
using System.ComponentModel.Design.Serialization;



namespace PrivoZa
{
    public class PublicationPolygons
    {
        private Publication ErrorPub;

        public List<Publication> ThePolygons(string NlHoProductsInGML)
        {
            List<Publication> allPoly = new List<Publication>();
            try
            {
                XElement root = XElement.Parse(NlHoProductsInGML);
                XNamespace gmlns = root.GetNamespaceOfPrefix("gml");

                foreach (XElement ele in root.Elements("FeatureMember"))
                {
                    allPoly.Add(new Publication(ele, gmlns));
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the loop. Publications already added are kept, and a final
                // entry is appended whose Name is "<error>" plus the message plus "</error>", so
                // the list is returned instead of an exception.
                var Error = new XElement("Name", "<error>" + ex.Message + "</error>");
                this.ErrorPub = new Publication(Error);//for debug feedback simulate a publication with the error
                allPoly.Add(ErrorPub);
            }
               
            return allPoly;
        }

    }
}
