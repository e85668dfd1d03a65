/*
 * Keeps the dated datums of one named section, sorted by full ID in descending order, and answers
 * which of them apply on a given date. SelectCDForDate walks adjacent pairs of that sorted list,
 * treating each entry as the upper datum and the one after it as the lower. testdate turns each
 * pair into a validity window built from their dates. The two conv overloads map a Datum to a flat
 * datumInformation record and back, and the originator is taken from the first sorted datum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PCXLibrary
{
    /// <summary>
    /// a Datum repository class with dedicated methods to treat the dbase of sections.xml
    /// </summary>

    public class RepositorySpecial
    {
        string _specialName;
        
        List<Datum> _datumsInSection;

       public readonly string DatumOriginator;

       public RepositorySpecial(List<Datum> Repo, String reponame)
        {
            this._specialName = reponame ; 
            // Only datums with a non-empty parameter date are kept. The sort uses the string order
            // of the full ID ("acronym;ID;region"), so the order follows the acronyms rather than
            // the dates.
            IEnumerable<Datum> cdInSection = Repo.Where(node => node.Parameters.Date.Length > 0);
            _datumsInSection = cdInSection.OrderByDescending(o => o.fullID).ToList ();
            if (_datumsInSection.Count > 0)
            {
                DatumOriginator = _datumsInSection.ElementAt(0).DatumOriginator;
            }
        }

       public string reposName()
       {
           return _specialName;
       }
    
        public List<trsDatumInfo> SelectCDForDate(DateTime DateToCheckOn)
        {
            List<trsDatumInfo> resultList = new List<trsDatumInfo>();

            // With three sorted datums A, B and C, the pairs tested are (A,B), (B,C) and (C,null).
            // The last entry has no lower neighbour and is tested as the oldest.
            for (int i = 1; i <= _datumsInSection.Count; i++)
            {
                Datum datumUP = _datumsInSection[i - 1];
                Datum datumLO = i < _datumsInSection.Count ? _datumsInSection[i] : null;
    
                trsDatumInfo output = testdate(DateToCheckOn, datumUP, datumLO);

                if (output != null)
                {
                    resultList.Add(output);
                }
            }
            return resultList;
		}

        private trsDatumInfo testdate(DateTime SelectedDate, Datum datumUP, Datum datumLO)
        {
           
            trsDatumInfo fuller = null;
            
            // The oldest entry is valid from its own date onward with no end. Its date is
            // converted to universal time, while SelectedDate is compared exactly as passed.
            if (datumLO == null) //;de oudste  
            {
                if (datumUP.Parameters.Date.Length > 0)
                {
                    DateTime startdate = Convert.ToDateTime(datumUP.Parameters.Date).ToUniversalTime();
                    if (SelectedDate >= startdate)
                    {
                        fuller = new trsDatumInfo();
                        fuller.startDatum = conv (datumUP,startdate);
                    }
                }
            }
            else if (datumUP.Parameters.Date.Length == 0)//;geen datum -->Dit is het huidige systeem met de laatste coordinatenstelsel in het datum-veld !!!!!
            {
                if (datumLO.Parameters.Date.Length > 0)
                {
                    //;is lager cd jonger
                    DateTime startdate = Convert.ToDateTime(datumLO.Parameters.Date).ToUniversalTime();
                    if (SelectedDate >= startdate)
                    {
                        fuller = new trsDatumInfo();
                        fuller.startDatum = conv(datumLO,startdate);                
                    }
                }
            }
            else if (datumLO.Parameters.Date.Length > 0)//;geen conventionele orde: upperlayer is older than the datum itself
            {
                DateTime startdateLO = Convert.ToDateTime(datumLO.Parameters.Date).ToUniversalTime();
                DateTime startdateUP = Convert.ToDateTime(datumUP.Parameters.Date).ToUniversalTime();
                bool specialcase = false;
                // When both dates are equal, the upper bound is pushed one year later and both
                // ends are inclusive. For example, two datums dated 2010-01-01 match from
                // 2010-01-01 to 2011-01-01, and endDatum carries the shifted date.
                if (startdateLO == startdateUP)
                {
                    startdateUP = startdateUP.AddYears(1);
                    specialcase = true;
                }
                   
                if (specialcase)
                {
                    if (SelectedDate >= startdateLO && SelectedDate <= startdateUP)
                        { 
                    fuller = new trsDatumInfo();
                    fuller.startDatum = conv(datumLO,startdateLO);
                    fuller.endDatum   = conv(datumUP,startdateUP);
                   }
                }
                else
                {
                    // In the normal case the lower datum's date opens a half-open window that ends
                    // at the upper datum's date. Lower 2005 and upper 2010 match dates from 2005
                    // up to, but not including, 2010, and an upper date earlier than the lower
                    // gives no match.
                    if (SelectedDate >= startdateLO && SelectedDate < startdateUP)
                    {
                        fuller = new trsDatumInfo();
                        fuller.startDatum = conv(datumLO, startdateLO);
                        fuller.endDatum = conv(datumUP, startdateUP);

                    }
                }
            }
            return fuller;
        }

       /// <summary>
       /// Copies the full ID, ID, region, ellipsoid values and parameters into a flat record
       /// stamped with the given start date. The parameter date, description and meta name are not
       /// copied.
       /// </summary>
       public datumInformation conv(Datum todo,DateTime startdate)
       {
          datumInformation info = new datumInformation()
            {
                startdate = startdate,
                FullID = todo.FullID(),
                ID = todo.DatumInfo.ID,
                Region = todo.DatumInfo.Region,
                EllipsAxis = todo.Ellipsoid.Axis,
                EllipsFlat = todo.Ellipsoid.Flattening,
                EllipsName = todo.Ellipsoid.Name,
		
	            ParAcronym = todo.Parameters.Acronym,
	            ParDX = todo.Parameters.Dx,
	            ParDY = todo.Parameters.Dy,
	            ParDZ = todo.Parameters.Dz,
	            ParRX = todo.Parameters.Rx,
	            ParRY = todo.Parameters.Ry,
	            ParRZ = todo.Parameters.Rz,
	            ParSX = todo.Parameters.Sdx,
	            ParSY = todo.Parameters.Sdy,
	            ParSZ = todo.Parameters.Sdz,
	            ParSF = todo.Parameters.ScaleFactor,
	            ParSource = todo.Parameters.Source

            };
           return info;
       }

       /// <summary>
       /// Rebuilds a Datum from the record, but the parameter date becomes only the start year as
       /// text: 2010-06-15 becomes "2010". Name, Status, Description and the originator stay unset.
       /// </summary>
       public Datum conv(datumInformation dd)
       { 
           Datum datum = new Datum();
           datum.DatumInfo = new DatumMeta();
           datum.Parameters = new ParameterSet();
           datum.Ellipsoid = new Ellipsoide();
           
           datum.DatumInfo.ID= dd.ID ;
           datum.Parameters.Date = dd.startdate.Year.ToString ();
           datum.DatumInfo.Region = dd.Region ;
           datum.Ellipsoid.Axis = dd.EllipsAxis;
           datum.Ellipsoid.Flattening  =dd.EllipsFlat;
           datum.Ellipsoid.Name = dd.EllipsName;
		
	       datum.Parameters.Acronym = dd.ParAcronym ;
	       datum.Parameters.Dx  =  dd.ParDX;
	       datum.Parameters.Dy = dd.ParDY;
	       datum.Parameters.Dz  = dd.ParDZ;
	       datum.Parameters.Rx = dd.ParRX;
	       datum.Parameters.Ry = dd.ParRY;
	       datum.Parameters.Rz = dd.ParRZ;
	       datum.Parameters.Sdx= dd.ParSX;
	       datum.Parameters.Sdy= dd.ParSY;
	       datum.Parameters.Sdz= dd.ParSZ;
	       datum.Parameters.ScaleFactor= dd.ParSF;
	       datum.Parameters.Source = dd.ParSource;

           return datum;
       }
    }
}
