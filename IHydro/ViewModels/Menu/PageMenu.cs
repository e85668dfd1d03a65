using System;
using IHydro.LayOut;
using IHydro.Models;
using IHydro.ViewModels.Menu;
using IHydro.InterfaceClasses;
using System.Collections.Generic;
using IHydro.MVVMBaseClasses;

namespace IHydro.ViewModels.Menu
{
     /*
     * Hydrogen's PageMenu is the old CircularMenu and the old Sub-menu now unified into one ViewModel.
     * 
     * The act of clicking on a menu option either:
     * 1) displays the next menu in its designated direction
     * 2) displays a help or content window or
     * 3) executes a script
     */
    public class PageMenu : ObservableObject, IHydroMenus
    {
        // Property Members
        private MenuDesign _menuDesign;
        private MenuOptions _menuOptions;

        // Model
        private Option _selectedMainOption;
        private List<Option> _mainOptionList;

        public event EventHandler<Option> SelectedOptionChanged;  // Allow the main portion to track the display level
        public event EventHandler<Option> StartAction;            // Allow the main portion to perform a command

        #region Constructors

        /// <summary>
        /// TheMainOptions stays null until an option is first selected.
        /// </summary>
        public PageMenu(MenuOptions AllOptions, MenuDesign DesignToUse)
        {
            _menuOptions = AllOptions;
            this.MenuDesign = DesignToUse;
        }

        #endregion

        #region Properties
        public MenuDesign.MenuDesignType MenuType
        {
            get { return MenuDesign.MenuDesignType.Page; }
        }

        public MenuDesign MenuDesign
        {
            get => _menuDesign;
            set
            {
                if (_menuDesign != value)
                {
                    _menuDesign = value;
                    OnPropertyChanged(nameof(MenuDesign));
                }
            }
        }

        // The main options are available for the SelectedOption Mouse down events
        public Option SelectedMainOption
        {
            get => _selectedMainOption;
            // This change is selected after the mouse down event.
            set
            {
                // A null, disabled or already selected option is ignored, so no events are raised
                // and the option list is not replaced. Otherwise SelectedOptionChanged fires
                // first, then the property notification, then the option list changes, then
                // StartAction.
                if (value != null && value.Enabled && _selectedMainOption != value)
                {
                    _selectedMainOption = value;

                    // All menus main current selection needs to be tell, even the page menu so that the current page can track the menu selections
                    if (SelectedOptionChanged != null) { SelectedOptionChanged(this, _selectedMainOption); }

                    OnPropertyChanged(nameof(SelectedMainOption));

                    // So that the PageLevel property can then do its thing
                    TheMainOptions = _selectedMainOption.Options;
                    
                    // Perform the start action to update the display page
                    if( StartAction != null && !string.IsNullOrEmpty(_selectedMainOption.Action))
                    {
                        // StartAction is raised only for options with a non-empty Action. Options
                        // without one just change the displayed option list.
                        this.StartAction(this, _selectedMainOption);
                    }
                }
            }
        }

        public List<Option> TheMainOptions
        {
            get => _mainOptionList;
            set
            {
                // This is a reference comparison, so editing the same list in place raises no
                // notification.
                if (_mainOptionList != value)
                {
                    _mainOptionList = value;
                    OnPropertyChanged(nameof(TheMainOptions));
                }
            }
        }

        #endregion

        #region Menu Methods
        /*
        * This selects the option with the given id on the Menu and the Page.
        */
        public void SetOption(object Id)
        {
            // If the id is of the type string, then we need to check and see if it's two characters long and the menu is a directory 
            // type menu. If so then we need to add the trailing backslash
            if (Id.GetType().Equals(typeof(string)))
            {
                string s = (string)Id;
                // On a directory menu a two-character id gets a trailing backslash, so "C:" is
                // looked up as "C:\". Id must not be null, since GetType throws on null.
                if (s.Length == 2 && _menuOptions.IsDirectoryMenu)
                {
                    s += "\\";
                }
                Id = s;
            }
            // A null result from GetOption leaves the current selection unchanged.
            this.SelectedMainOption = _menuOptions.GetOption(Id);
        }
        #endregion

        #region Summary information
        /*
        * This returns the description and the id of the selected option
        */
        public string MenuName
        {
            get
            {
                if (_selectedMainOption != null) { return _selectedMainOption.Description; }
                return "";
            }
        }

        public object MenuID
        {
            get
            {
                if(_selectedMainOption != null) { return _selectedMainOption.Id; }
                // An empty string, not null, is returned when nothing is selected.
                return "";
            }
        }
        #endregion
    }
}
