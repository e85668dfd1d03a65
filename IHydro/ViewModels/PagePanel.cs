/*
 * Holds the page currently shown in the page area, with its name and id. Only CurrentPage raises a
 * change notification, and assigning a different page clears PageName.
 */
using System;
using System.Windows.Controls;
using IHydro.InterfaceClasses;
using IHydro.MVVMBaseClasses;
using IHydro.Tools;

namespace IHydro.ViewModels
{
    public class PagePanel : ObservableObject, IHydroControls

    {
        private UserControl _currentPage;

        public string Name
        {
            get { return "Pages"; }
        }

        private string _pageName;
        private object _id;

        public string PageName
        {
            get { return _pageName; }
            set
            {
                if (_pageName != value)
                {
                    _pageName = value;
                }
            }
        }

        public object PageId
        {
            get { return _id; }
            
            set
            {
                // The id is an object, so this comparison is reference equality; two separately
                // boxed equal values count as different.
                if (_id != value)
                {
                    _id = value;
                }
            }
        }


        public UserControl CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (value != _currentPage)
                {
                    // The name is cleared before the new page is stored, so a caller setting
                    // PageName must do so after assigning the page.
                    PageName = String.Empty;
                    _currentPage = value;
                    OnPropertyChanged("CurrentPage");
                }
            }
        }
    }
}
