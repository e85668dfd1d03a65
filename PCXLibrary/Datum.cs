using System;
using System.Xml.Linq;

namespace PCXLibrary
{
    public class Datum
    {
        public string DatumOriginator {get;set;}
        /// <summary>
        /// all the meta info of datum, not relevant for Proj4
        /// </summary>
        public DatumMeta DatumInfo { get; set; }
        /// <summary>
        /// definition of the ellipsoid
        /// </summary>
        public Ellipsoide Ellipsoid { get; set; }
        /// <summary>
        /// the PSET parameter set with the 7 coordinate transformation parameters
        /// </summary>
        public ParameterSet Parameters { get; set; }
        /// <summary>
        /// needed to create an object of the datum class
        /// </summary>
        public Datum() { }

        /// <summary>
        /// combines normally name and realization for the human interface
        /// </summary>
      
      
      
      

        public string fullID
        {
            // Always recomputed from FullID(); values assigned to the setter are discarded.
            get
            {
                return FullID();
            }
            set
            {
            }
        }
        
        
      
      
      
      
      
      
      
        public string FullID()
        {
            string result = string.Empty;
            // Empty unless both DatumInfo and Parameters are set, e.g. Acronym "A", ID "B", Region
            // "C" gives "A;B;C".
            if (DatumInfo != null && Parameters != null) {
                result = string.Format("{0};{1};{2}", Parameters.Acronym, DatumInfo.ID,DatumInfo.Region);
            }
            return result;
        }
      
        /// <summary>
        /// The output as Proj4 XML
        /// </summary>
      
        public XElement Proj4Xml()
        {
      
      
      
            string proj4DatumCode = FullID();
      
            // The originator is added as a leading field, e.g. "O;A;B;C".
            if (!string.IsNullOrEmpty  (DatumOriginator)) {
                proj4DatumCode = string.Format("{0};{1}", DatumOriginator, FullID());
            }
      
            // Ellipsoid and Parameters must be non-null here, or this throws.
            return new XElement("datum",
          
                 new XElement("name", proj4DatumCode),
                 new XElement(new XElement(Ellipsoid.Proj4Xml())),
                 new XElement(new XElement(Parameters.Proj4Xml())));
        
        }


        public DateTime PSDate()
        {
            // Parsed with the current culture; throws if Parameters is null or Date is not a
            // readable date.
            return DateTime.Parse(this.Parameters.Date);
        }
    }

    /// <summary>
    /// to find which are in - so missing from. Used when initiating new Repositories.
    /// </summary>

    public class DatumComparer : System.Collections.Generic.IEqualityComparer<Datum>
    {
        bool System.Collections.Generic.IEqualityComparer<Datum>.Equals(Datum objX, Datum objY)
        {
            // Datums missing DatumInfo or Parameters all have an empty FullID, so they all compare
            // equal.
            return objX.FullID() == objY.FullID();
        }
        int System.Collections.Generic.IEqualityComparer<Datum>.GetHashCode(Datum obj)
        {
            return obj.FullID().GetHashCode();
        }
    }


}
