using System;
using System.Collections.Generic;
using System.Linq;

namespace PCTransInfrastructure
{
    #region module-beschrijvingbestanden module >> Ned, Eng, Fra, Deu
    public class ModulAtVx
    {
        public moduleAtVxCat Cat { get; set; }                  // functie categorie
        public string Name { get; set; }                        // naam
        public int Id { get; set; }                             // id
        public bool Active { get; set; }                        // actief; zo niet, dan niet in menu
        public int VisIndex { get; set; }                       // voor volgorde
        public Dictionary<int, string> Acronyms { get; set; }   // abbreviations for header in list of docked windows
        public int DocPageNr { get; set; }                        // page number in bookmark pdf file

        /// <summary>
        /// Looks up idnr, or this module's own Id when idnr is 0 (Id 7 gives key 7). Returns an
        /// empty string when no key matches. Acronyms must be set first.
        /// </summary>
        public string Acronym( int idnr = 0)
        {
            string _acro = string.Empty;
            int _id = (idnr == 0) ? Id : idnr;
            var _v = Acronyms.Where(c => c.Key == _id);
            // Dictionary keys are unique, so at most one entry matches.
            if (_v.Count() > 0) _acro = _v.ElementAt(0).Value;
            return _acro;
        }
    }
    #endregion
    #region module catalogus
    public class moduleAtVxCat
    {
        public string name { get; set; }
        public int Id { get; set; }
    }
    #endregion
}
