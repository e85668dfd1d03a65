/*
 * Holds how a datum, or a family of datums, is offered for selection: an identifier, a flag
 * telling whether that identifier names a family rather than one datum, a display name, a display
 * type and a family name. A copy constructor clones another field with null strings replaced by
 * empty ones. The comparer treats two fields as equal when their identifiers match.
 */
using System;
using System.Collections.Generic;

namespace PCXLibrary
{
    /// <summary>
    /// the presentation of a datum (or a family of datums) as it is selected in a section or district
    /// </summary>
    public class DatumField
    {
        public readonly string DatumID;
        public bool IsNotDatumID;
        public string DisplayName { get; set; }
        public string DisplayType { get; set; }
        public string SecFamName { get; set; }

        public DatumField(DatumField section)
        {
            DatumID = section.DatumID;
            IsNotDatumID = section.IsNotDatumID;
            DisplayName = string.Empty;
            if (section.DisplayName != null)
            {
                DisplayName = section.DisplayName;
            }
            DisplayType = string.Empty;
            if (section.DisplayType != null)
            {
                DisplayType = section.DisplayType;
            }
            SecFamName = string.Empty;
            if (section.SecFamName != null)
            {
                SecFamName = section.SecFamName;
            }
        }

        /// <summary>
        /// A field built from a bare identifier shows that identifier as its name and belongs to
        /// the family "All".
        /// </summary>
        public DatumField(string datumID)
        {
            DatumID = datumID;
            IsNotDatumID = false;
            DisplayName = datumID;
            DisplayType = string.Empty;
            SecFamName = "All";
        }
    }

    public class DatumFieldComparer : IEqualityComparer<DatumField>
    {
        bool IEqualityComparer<DatumField>.Equals(DatumField objX, DatumField objY)
        {
            return objX.DatumID == objY.DatumID;
        }
        /// <summary>
        /// Hashes only DatumID, so fields that Equals treats as equal also share a hash, as
        /// Distinct needs.
        /// </summary>
        int IEqualityComparer<DatumField>.GetHashCode(DatumField obj)
        {
            return obj.DatumID.GetHashCode();
        }
    }
}
