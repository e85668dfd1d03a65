using System;
using System.Windows;
using PCXLibrary;
using PCXModules.ModuleView;
using GeneralControls.ConfigurationControl;
using PCXDataLayer;
using GeneralControls;

namespace PCTrans.Base
{
    // class in pktrans to define what module is selected, which user is logged on, which screen is displayed
    public class AppInView : System.EventArgs
    {
        private module _moduleApp;
        private Type _activeType;
        private BaseScreen _appBase;

        public module ActiveModule
        {
            get { return _moduleApp; }
            set 
            {
                _moduleApp = value; 
            }
        }

        /// <summary>
        /// These read through the module without a null check, so they throw until ActiveModule is
        /// set.
        /// </summary>
        public string ModuleName { get { return ActiveModule.Name; } }
        public int ModuleId { get { return ActiveModule.Id; } }
        public int ModuleDocumentPage { get { return ActiveModule.DocPageNr; } }
        public string ModuleAcronym { get { return _moduleApp.Acronym(0); } }

        public BaseScreen AppBase                                       // control in mainWindow.xaml; shows the main body with functionality
        {
            get { return _appBase; }
            set
            {
                // Captures the runtime type of the assigned screen so ActiveType() can report it;
                // a null value throws here and leaves the previous screen in place.
                _activeType = value.GetType();
                _appBase = value;
            }
        }

        public Type ActiveType()
        {
            return _activeType;
        }
    }
}
