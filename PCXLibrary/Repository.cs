using System;
using System.Collections.Generic;
using System.Linq;

namespace PCXLibrary
{
    //mono-tonic, one-dimensional, list actually

    /// <summary>
    /// the supertype of all DatumRepositories
    /// could be used at 4 different levels: AllDefined, RCRRepository, OldSections and NewSpecial sections.
    /// </summary>
    /// 
    public class Repository
    {

        public class datumAllIn {

            public DatumField  _datumPresentation;
             public Datum  _datumInfo;
             public datumAllIn()
            {
            }
             public datumAllIn(DatumField df, Datum d)
             {
                _datumPresentation = new DatumField(df);
                 // The stored presentation always marks a single datum, even when the selection
                 // entry was a family.
                 _datumPresentation.IsNotDatumID = false;
                   _datumInfo = d;
                   
                    
             }

             /// <summary>
             /// Empty string when no datum is attached.
             /// </summary>
             public string FullID()
             {
                 string id = string.Empty;
                 if (_datumInfo != null)
                 {
                     id = _datumInfo.FullID();
                 }
                 return id;
             }
             public string SecFamName()
             {
                 return _datumPresentation.SecFamName;
             }
             public string DisplayName()
             {
                 return _datumPresentation.DisplayName;
             }
             public string DatumType()
             {
                 return _datumPresentation.DisplayType;
             }
        }

        public readonly string DatumOriginator;
        private List<datumAllIn>  _horizontalDatums;//by now is essential for Normal datum repository we see only the Y-axis. The X-axis,the list of all available datums is hosted outside    
        
        private void FromDatumFieldToRepository(DatumsRepository AllDatums, List<DatumField> datumSelection)
        {
            //can only be used when class-dictionaries are ready
            //This construction will be used when a site has no user-proper datum (preferred) and therefore uses datums from a datum-rack
            _horizontalDatums = new List<datumAllIn>();
      
            foreach (DatumField section in datumSelection)
            {
                if (section.IsNotDatumID)
                {
                    // A family entry expands to every datum whose name matches the family, and
                    // each is stored under this same section's presentation.
                    foreach (Datum datum in AllDatums.FindFamilyDatums(section.DatumID))
                    {
                        if (datum.DatumInfo != null)
                        {
                            _horizontalDatums.Add (new datumAllIn(section, datum));
                        }
                    }
                }
                else
                {
                  // FindDatum never returns null: an unknown id yields a Datum without our data,
                  // so the check below tests DatumInfo instead of the result.
                  Datum datum = AllDatums.FindDatum(section.DatumID);

                    if (datum.DatumInfo != null)
                    {
                        _horizontalDatums.Add(new datumAllIn(section, datum));
                    }
                }

            }
            // Items count as duplicates only when both FullID and DisplayName match. Distinct
            // keeps the first occurrence in selection order, so one datum listed under two display
            // names stays in twice.
            _horizontalDatums = _horizontalDatums.Distinct(new repositoryComparer()).ToList<datumAllIn>();
        }
       
        public Repository(DatumsRepository AllDatums)
        {
            //test construction, building a repository with all files in it
            _horizontalDatums = new List<datumAllIn>();
            // "All" makes FindFamilyDatums return every known datum, so this repository holds the
            // whole register, each entry shown under its FullID.
            foreach (Datum datum in AllDatums.FindFamilyDatums("All"))
            {
                DatumField sec = new DatumField(datum.FullID());
                datumAllIn alldata = new datumAllIn();
                alldata._datumPresentation  = sec;
                alldata._datumInfo = datum;
                _horizontalDatums.Add (alldata);
            }
            DatumOriginator = AllDatums.DatumsOriginator;
        }

    /// <summary>
    /// used by all clients
    /// </summary>
    /// <param name="AllDatum"></param>
    /// <param name="regiolist"></param>
    /// <param name="sectionlist"></param>
        public Repository(DatumsRepository AllDatum, RegioOptions regiolist, Sections sectionlist)
        {
            List<DatumField> datumSelection = new List<DatumField>();
            if (regiolist != null)
            {
                foreach (Region region in regiolist.getRegioDistrictList())
                {
                    foreach (Region.District district in region.districts)
                    {
                        datumSelection.AddRange(district.DistrictDatums);
                    }
                }

            }
            // District datums are collected first and section datums appended after them. Without
            // a section list, only the district datums are used; without both, the repository is
            // empty.
            if (sectionlist != null)
            {
                //sections add their datums here. The districts will unite the datums is no sectionlist is present
                foreach (Section section in sectionlist.GetSections())
                {
                    datumSelection.AddRange(section.SectionDatums);
                }

                FromDatumFieldToRepository(AllDatum, datumSelection);
            }
            else
            {
                FromDatumFieldToRepository(AllDatum, datumSelection);
            }
            DatumOriginator = AllDatum.DatumsOriginator;
        }


  /// <summary>
  /// used by CDA and special clients
  /// </summary>
  /// <param name="AllDatum"></param>
  /// <param name="sectionlist"></param>
        public Repository(DatumsRepository AllDatum, Sections sectionlist)
        {
            // The section list itself must not be null; only a null result from GetSections gives
            // an empty repository.
            if (sectionlist.GetSections() != null)
           {
               //it wil fail when there is no sectionlist. The districts will unite the datums is no sectionlist is present
               List<DatumField> datumSelection = new List<DatumField>();
               foreach (Section section in sectionlist.GetSections())
               {
                   datumSelection.AddRange(section.SectionDatums);
               }

               FromDatumFieldToRepository(AllDatum, datumSelection);
           }
            else
            {
                _horizontalDatums = new List<datumAllIn>();
            }
            DatumOriginator = AllDatum.DatumsOriginator;
        }

        public Repository(DatumsRepository AllDatum, Sections sectionlist, string Section)
        {
            List<DatumField> datumSelection = sectionlist.getSection(Section).SectionDatums;
            FromDatumFieldToRepository(AllDatum,datumSelection);
            DatumOriginator = AllDatum.DatumsOriginator;
        }

        public List<Datum> DatumsInRepository()
        {
            List<Datum> list = new List<Datum>();
            if (_horizontalDatums != null)
            {
                foreach (datumAllIn item in _horizontalDatums)
                {
                    list.Add(item._datumInfo);
                }
            }
            // Several presentations can share one datum, so datums are made distinct again here,
            // keeping first-appearance order.
            return list.Distinct(new DatumComparer()).ToList<Datum>();
        }
        /// <summary>
        /// The 'sellable' datums in a repository, only "active" and good dutch or french description
        /// This 'visible datums' is filled with data according to the rule in the DatumDisplay
/// </summary>
/// <returns></returns>
        public List<string> DatumDisplayNames(bool fullid = false)
        {
            List<string> names = new List<string>();
   
                foreach (datumAllIn  item in _horizontalDatums)
                {
                    // Only status ACTIVE is listed, in any letter case. Entries whose DatumInfo or
                    // Status is null cannot pass this line.
                    if (item._datumInfo.DatumInfo.Status.ToUpper().CompareTo("ACTIVE") == 0) 
                    {
                        if (fullid)
                        {
                            names.Add(item.FullID());
                        }
                        else
                        {
                            names.Add(item.DisplayName());
                        }
                    }
                }
               return names;
           
        }
        /// <summary>
        /// 
        /// in: encoded name in the xml wal
        /// out: the datum deescription from the deriving sections.xml
        /// </summary>
        public string FindDisplayName(string FullId)
        {
            string returnstring = string.Empty ;
            foreach (datumAllIn item in _horizontalDatums)
            {
                // The loop does not stop at a match, so the last active match wins; returns an
                // empty string when nothing matches.
                if (item._datumInfo.DatumInfo.Status.ToUpper().CompareTo("ACTIVE") == 0 && item.FullID().CompareTo(FullId) == 0)
                {
                    returnstring = item.DisplayName();
                }
            }
            return returnstring;
        }
        public List<string> DatumNamesGeoType()
        {
            List<string> names = new List<string>();
            

            foreach (datumAllIn item in _horizontalDatums)
            {
                // Exact, case-sensitive match on "geo".
                if ( item.DatumType().CompareTo("geo") == 0 )
                {
                    names.Add(item.DisplayName());
                }
            }
            return names;
        }

        public Datum DatumWithDisplayName(string displayName)
        {
            // Unlike FindDisplayName and getDatum, the first match wins here; null when none
            // matches.
            IEnumerable<Datum> results = _horizontalDatums.Where(node => node.DisplayName().CompareTo(displayName) == 0).Select(node => node._datumInfo);
            if (results.Count() > 0) { return results.ElementAt(0); }

            return null;
        }
      
             public Datum getDatum(string datumID)
        {
            //make the set redundant with factory.RCR
            Datum actual = null;
            foreach (datumAllIn item in this._horizontalDatums)
            {
                // The last entry with this FullID wins; null when none matches.
                if (item.FullID().CompareTo (datumID) ==0)
                {
                    actual = item._datumInfo;
                }
            }
            return actual;
        }
   
    }

    public class repositoryComparer : System.Collections.Generic.IEqualityComparer<Repository.datumAllIn>
    {        bool System.Collections.Generic.IEqualityComparer<Repository.datumAllIn>.Equals(Repository.datumAllIn objX, Repository.datumAllIn objY)
        {
            // Equality must agree with GetHashCode below; both use FullID and DisplayName only.
            return ((objX.FullID() == objY.FullID()) && (objX.DisplayName() == objY.DisplayName()));
        }
        int System.Collections.Generic.IEqualityComparer<Repository.datumAllIn>.GetHashCode(Repository.datumAllIn obj)
        {
            // Equal items give equal concatenations and so equal hashes. Pairs such as "ab"+"c"
            // and "a"+"bc" share a hash, but Equals still tells them apart.
            return (obj.FullID() + obj.DisplayName()).GetHashCode();
        }

    }
}
