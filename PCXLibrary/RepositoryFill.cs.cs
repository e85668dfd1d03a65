using System;
using System.Xml.Linq;
using PCXLibrary;
using System.Collections.Generic;
using System.Globalization;
using System.Collections;
using System.Linq;
using GeneralUserControls;

namespace PCXLibrary
{
    #region Datum

    /// <summary>
    /// A register of the files with definitions of datums and proj4 parameterts
    /// 
    /// </summary>

    public class DatumsRepository
    {

        public readonly string DatumsOriginator;
        
        List<Datum> _allDatums = new List<Datum>();

        // a notice raised while constructing waits for the first subscriber
        GeneralUserControls.NotificationCentre.Notification _pendingNotice;

        public DatumsRepository(XElement repositoryData, string DatumMap)
        {
            try
            {
                // If parsing throws, _allDatums keeps its empty initial list and DatumsOriginator
                // stays null, because it is assigned only after parsing succeeds.
                _allDatums = xmlToRepository(repositoryData);
                DatumsOriginator = DatumMap;

            }
            catch (Exception ex)
            {
                GeneralUserControls.NotificationCentre.Notification notify = new GeneralUserControls.NotificationCentre.Notification("Datum Collector", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
                notify.Message = ex.Message; ;
                notify.Expand = true;
                // No handler can be attached inside the constructor, so the error is held until
                // the first subscriber arrives.
                _pendingNotice = notify;

            }
        }

        List<Datum> xmlToRepository(XElement _Xrepository)
        {
            List<Datum> alldefinedDatums = new List<Datum>();
            // A null or empty element gives an empty register; only direct "datum" children are
            // read.
            if (_Xrepository != null && !_Xrepository.IsEmpty)
            {
                foreach (XElement element in _Xrepository.Elements("datum")) //een XML file kan meerdere datum UEI structuren hebben.
                {
                    alldefinedDatums.Add(fromXmlToDatum(element));
                }
            }
            return alldefinedDatums;
        }

        Datum fromXmlToDatum(XElement datum) //als er geen of onvoldoende elementen zijn -->> error. maar dit gebeurt nooit, ze zijn per def CORRECT
        {
            Datum datumDefinition = new Datum();
            datumDefinition.DatumInfo = new DatumMeta();
            datumDefinition.DatumInfo.Name = datum.Element("name").Value;    //ok
            // ID and Name both come from the name element, so a family lookup by name matches the
            // datum's own name.
            datumDefinition.DatumInfo.ID = datum.Element("name").Value;    //ok
            datumDefinition.DatumInfo.Description = datum.Element("realization").Element("description").Value; //ok
            datumDefinition.Ellipsoid = new Ellipsoide();

            // A fixed "." separator lets "6378137.0" parse the same under any machine culture.
            NumberFormatInfo providerD = new NumberFormatInfo();
            providerD.NumberDecimalSeparator = ".";



            // The ellipsoide element must exist; an empty one leaves the ellipsoid at its
            // defaults.
            if (!datum.Element("ellipsoide").IsEmpty)
            {
                string circum = datum.Element("ellipsoide").Element("axis_a").Value;
                datumDefinition.Ellipsoid.Axis = Convert.ToDouble(circum, providerD);

                string flat = datum.Element("ellipsoide").Element("flattening").Value;
                datumDefinition.Ellipsoid.Flattening = Convert.ToDouble(flat, providerD);

                string name = datum.Element("ellipsoide").Element("acronym").Value;
                datumDefinition.Ellipsoid.Name = name;

            };
            datumDefinition.Parameters = new ParameterSet();
            XElement realisation = datum.Element("realization");
            if (!realisation.IsEmpty)
            {

                datumDefinition.Parameters.Acronym = realisation.Element("acronym").Value;
                datumDefinition.Parameters.Date = realisation.Element("date").Value;
                datumDefinition.Parameters.Description = realisation.Element("description").Value;
                datumDefinition.Parameters.Source = realisation.Element("source").Value;
                //the two following tags are in special cases:
                datumDefinition.DatumInfo.Region = realisation.Element("region").Value;
                // Region and Status are set only when realization has content; otherwise they keep
                // their defaults.
                datumDefinition.DatumInfo.Status = realisation.Element("status").Value;
            }
            XElement parameters = realisation.Element("parameters");

            if (!parameters.IsEmpty)
            {
                datumDefinition.Parameters.ScaleFactor = Convert.ToDouble(parameters.Element("ScaleFactor").Value, providerD);
                datumDefinition.Parameters.Dx = Convert.ToDouble(parameters.Element("DX").Value, providerD);
                datumDefinition.Parameters.Dy = Convert.ToDouble(parameters.Element("DY").Value, providerD);
                datumDefinition.Parameters.Dz = Convert.ToDouble(parameters.Element("DZ").Value, providerD);
                datumDefinition.Parameters.Rx = Convert.ToDouble(parameters.Element("RX").Value, providerD);
                datumDefinition.Parameters.Ry = Convert.ToDouble(parameters.Element("RY").Value, providerD);
                datumDefinition.Parameters.Rz = Convert.ToDouble(parameters.Element("RZ").Value, providerD);
                // onderstaande is een kleine correctie terwijl ze per toeval toch van erover is.
                if (parameters.Elements().Count() > 7 && !parameters.Element("SDX").IsEmpty)
                {
                    datumDefinition.Parameters.Sdx = Convert.ToDouble(parameters.Element("SDX").Value, providerD);
                    datumDefinition.Parameters.Sdy = Convert.ToDouble(parameters.Element("SDY").Value, providerD);
                    datumDefinition.Parameters.Sdz = Convert.ToDouble(parameters.Element("SDZ").Value, providerD);
                }
            }


            return datumDefinition;
        }

        //Overview function for fast access
        /// <summary>
        /// find
        /// </summary>
        /// <param name="datumId"></param>
        /// <returns>empty datum when datumid is not in register</returns>

        public Datum FindDatum(string datumId)
        {
            // Never returns null; the last datum with a matching FullID wins.
            Datum sds = new Datum();
            foreach (Datum item in _allDatums)
            {
                if (item.FullID().CompareTo(datumId) == 0)
                {
                    sds = item;
                }
            }

            return sds;
        }



        public List<Datum> FindFamilyDatums(string familyName)
        {  
        string FamilyName =string.Empty;
        // "WGS" and "ETRS" are shorthands for WGS84 and ETRS89; any other family is compared
        // upper-cased, so matching ignores case.
        switch (familyName.ToUpper())
        {
            case "WGS":
            FamilyName  = "WGS84";
            break;
            case "ETRS" :
            FamilyName = "ETRS89";
            break;
            default :
            FamilyName = familyName.ToUpper();
            break;
        }

            IEnumerable<Datum> FamilyIterable = null;
            // "ALL" in any case returns every datum, so a datum actually named All cannot be
            // picked out as a family.
            if (FamilyName.CompareTo("ALL") == 0)
            {
                FamilyIterable = from node in _allDatums.Cast<Datum>() select node;
            }
            else
            {
                FamilyIterable = _allDatums.Cast<Datum>().Where(node => node.DatumInfo.Name.ToUpper().CompareTo(FamilyName) == 0);
            }
            return FamilyIterable.ToList<Datum>();
        }


        EventHandler<GeneralUserControls.NotificationCentre.Notification> _notifying;

        public event EventHandler<GeneralUserControls.NotificationCentre.Notification> Notifying
        {
            // The pending notice goes once, only to the first non-null handler added, and is then
            // cleared; later subscribers never see it.
            add
            {
                _notifying += value;
                if (_pendingNotice != null && value != null)
                {
                    value(this, _pendingNotice);
                    _pendingNotice = null;
                }
            }
            remove { _notifying -= value; }
        }
    }

    #endregion
}
