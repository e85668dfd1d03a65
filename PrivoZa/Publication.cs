/*
 * Turns one GML feature member into a publication record. The constructor walks the member's child
 * elements and keeps the text of known ones in read-only fields. It also converts the geographic
 * extent into a datum identifier and a flat list of polygon coordinates. A second constructor
 * builds a record holding only a name, used to carry an error message. ProductMetaInfo and
 * ProductSpatial expose the collected values afterwards.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.ComponentModel.Design.Serialization;
using System.Globalization;


namespace PrivoZa
{
    public class Publication
    {
         public readonly string HydroId;
         public readonly string PCTransDatumID;
         public readonly string TimeStamp;
         public readonly string Number;
         public readonly string Name;
         public readonly string Type;
         public readonly string Edition;
         public readonly string Version;
         /// <summary>
         /// Flat coordinate list with x at each even index and its y at the following odd index; it
         /// stays null unless an extent was parsed.
         /// </summary>
         private List<double> _polygon;

         public Publication(XElement Error)
        {
             // Only Name is set; every other field and the polygon stay null.
             this.Name = Error.Value;
        }

        public Publication(XElement FeatureMember, XNamespace gmlns)
        {
            XElement geoElement = null;
            foreach (XElement theFMTag in FeatureMember.Elements())
            {
                // Matching by local name ignores the element's namespace; a repeated element
                // overwrites the earlier value and unknown elements are skipped.
                switch (theFMTag.Name.LocalName)
                {
                    case "Name":
                        this.Name = theFMTag.Value;
                        break;
                    case "Timestamp":
                        this.TimeStamp = theFMTag.Value;
                        break;
                    case "Number":
                        this.Number = theFMTag.Value;
                        break;
                    case "Type":
                        this.Type = theFMTag.Value;
                        break;
                    case "Edition":
                        this.Edition = theFMTag.Value;
                        break;
                    case "Version":
                        this.Version = theFMTag.Value;
                        break;
                    case "ID":
                        this.HydroId = theFMTag.Value;
                        break;
                    case "FMGeoExtent":
                        geoElement=theFMTag;
                        break;
                    default:
                        break;
                }
            }

            if (geoElement != null)
            {
                string theSrsName = geoElement.Attribute("srsName").Value;
                string[] datum = theSrsName.Split(new char[] { ':' });
                // An srsName with fewer than four colon-separated parts leaves PCTransDatumID
                // null. For "nlho:a:b:c" the split gives four parts and the result is "a;b;c;";
                // any other first part keeps the whole srsName.
                if (datum.Count() > 3)
                {
                    if (datum[0].CompareTo("nlho")==0)
                    {
                        this.PCTransDatumID = datum[1]+";"+datum[2]+";"+datum[3]+";";
                    }
                    else{
                        this.PCTransDatumID = theSrsName;
                    }
                }
                // The extent's first child node is taken as the polygon, and the posList of its
                // exterior ring supplies the coordinates.
                XElement PolygonWithoutWrapper = (XElement)geoElement.FirstNode;
                this.TranslateGeometry(PolygonWithoutWrapper.Element(gmlns+"exterior").Element(gmlns+"LinearRing").Element(gmlns+"posList"));
            }
        }
        
        private void TranslateGeometry(XElement polygonPosList)
        {
            this._polygon = new List<double>();
            
            // A null separator splits on any whitespace, and empty entries from repeated spaces or
            // line breaks are dropped, so "1.5  2\n3 4" yields four tokens that become x=1.5, y=2
            // and x=3, y=4.
            string[] newpoints = polygonPosList.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            for (int index = 0; index < newpoints.Count(); index += 2)
             {
                 // Invariant culture makes '.' the decimal separator whatever the machine's
                 // locale.
                 double x = Convert.ToDouble(newpoints[index],CultureInfo.InvariantCulture);
                 double y = Convert.ToDouble(newpoints[index + 1],CultureInfo.InvariantCulture);
                 this._polygon.Add(x);
                 this._polygon.Add(y);
             }
        }

        public List<double> ProductSpatial
        {
            get { return this._polygon; }
            set { this._polygon = value; }
        }
        public String ProductMetaInfo()
        {
            // Null fields concatenate as empty text, so an error record shows only its Name line
            // filled.
            return
                "Publication: " + this.HydroId + Environment.NewLine+
                "Datum: " + this.PCTransDatumID + Environment.NewLine +
                "Timestamp: " + this.TimeStamp + Environment.NewLine +
                "Number: " + this.Number + Environment.NewLine +
                "Name: " + this.Name + Environment.NewLine +
                "Edition: " + this.Edition + Environment.NewLine +
                "Version: " + this.Version + Environment.NewLine;
        }
    }
}
