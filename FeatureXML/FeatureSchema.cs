using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace FeatureXML
{
    /// <summary>
    /// This class holds the XmlSchema inferred from an xml feature.
    /// </summary>
    public class FeatureSchema
    {
        /// <summary>
        /// Readonly schema.
        /// </summary>
        public readonly XmlSchemaSet skema;

        /// <summary>
        /// The constructor infers the Schema of the given xml feature.
        /// </summary>
        /// <param name="xl"></param>
        public FeatureSchema(string xl)
        {
            // Throws XmlException if xl is not well-formed XML.
            XmlReader reader = XmlReader.Create(new StringReader(xl));
            XmlSchemaInference infer = new XmlSchemaInference();
            // The schema is inferred from this single instance, so optional or repeated parts
            // appear only as far as this sample shows them.
            skema = infer.InferSchema(reader);
        }

        /// <summary>
        /// With the ToString op FeatureSchema class you get the schemastring from the Schema given in the constructor.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            String s = string.Empty;
            if (skema != null)
            {
                // s is overwritten on each pass, so when the set holds several schemas, for
                // example for different namespaces, only the last one is returned.
                foreach (XmlSchema schema in skema.Schemas())
                {
                    var schemastring = new StringWriter();
                    schema.Write(schemastring);
                    s = schemastring.ToString();
                }
            }
            return s;
        }
    }
}
