/*
 * Carries the descriptive data of a datum that the Proj4 output does not use: status, region,
 * description, identifier, name and display name.
 */
using System;
namespace PCXLibrary
{
    /// <summary>
    /// all the non-Proj4 info
    /// </summary>
    /// 
    public class DatumMeta
    {
        private string _name;
        public string Status {get;set;}
        public string Region { get; set; }
        public string Description { get; set; }
        public string ID { get; set; }
        private string _displayname;
        public DatumMeta()
        {
                          
        }
        /// <summary>
        /// read the name of the datum
        /// if not, use description
        /// </summary>
        public string Name
        {
            // Setting Name also fills DisplayName when DisplayName is still null or empty. So the
            // name serves as display text unless one was set first, and assigning DisplayName
            // afterwards overrides it.
            set
            {
               
                _name = value;
                
                
                    if (String.IsNullOrEmpty(this.DisplayName))
                    {
                        this._displayname = this._name;
                    }
            }
            get { return _name; }
        }

        public string DisplayName
        {
            set
            {
                _displayname = value;
            }
            get
            {
                return _displayname;
            }
        }
   
}
}
