/*
 * Keeps the breadcrumb trail for the current menu selection. SetBreadCrumPath builds a fresh
 * BreadCrumbs from the design and the option id, and each crumb is marked clickable through
 * CheckHome. A selected crumb is reported through SelectedCrumbChanged only when it is clickable.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using IHydro.Tools;

namespace IHydro.ViewModels.Menu
{
  public class BCTracker : MVVMBaseClasses.ObservableObject
  {
    private LayOut.BreadCrumbsDesign _crumbsDesign;
    public LayOut.BreadCrumbsDesign CurrentCrumbsDesign
    {
      get { return _crumbsDesign; }
      set
      {
        if (value != _crumbsDesign)
        {
          _crumbsDesign = value;
          OnPropertyChanged("CurrentCrumbsDesign");
        }
      }
    }

    private Models.BreadCrumbs _crumbsPath;
    public Models.BreadCrumbs CurrentPath
    {
      get { return _crumbsPath; }
      set
      {
        _crumbsPath = value;
        // Assigning here raises no notification; SetBreadCrumPath raises CurrentPath afterwards.
        if (_crumbsPath.TheCrumbs != null)
          foreach (Models.Crumb crumb in _crumbsPath.TheCrumbs)
          {
            crumb.Clickable = CheckHome(crumb);
          }
      }
    }

    private Models.Crumb _selectedCrumb;

    public Models.Crumb SelectedCrumb
    {
      get { return _selectedCrumb; }
      set
      {
        if (value != null && value != _selectedCrumb)
        {
          _selectedCrumb = value;
          // The property change is still raised for a crumb that is not clickable, though no event
          // fires.
          if (SelectedCrumbChanged != null && CheckHome(_selectedCrumb))
            SelectedCrumbChanged(this, SelectedCrumb);
          OnPropertyChanged("SelectedCrumb");
        }
      }
    }
    public bool OnlyHome { get; set; }
    public event EventHandler<Models.Crumb> SelectedCrumbChanged;

    public BCTracker(XElement BCDesignInXml)
    {
      CurrentCrumbsDesign = new LayOut.BreadCrumbsDesign(BCDesignInXml);
    }

    public void SetBreadCrumPath(object Id)
    {
      Models.BreadCrumbs BCTracker = new Models.BreadCrumbs(CurrentCrumbsDesign);
      BCTracker.Crumbs = (string) Id;
      CurrentPath = BCTracker;
       OnPropertyChanged("CurrentPath");
    }

    /// <summary>
    /// With OnlyHome off every crumb is clickable; with it on only tags without '/' are, e.g.
    /// "Home" yes but "Home/Sub" no. OnlyHome must be set before the path is built, since the flags
    /// are computed then.
    /// </summary>
    private bool CheckHome(Models.Crumb ToCheck)
    {
      bool result = false;
      if (!OnlyHome)
        result = true;
          else {
          if (((string)ToCheck.Tag).Count(s => s == '/') == 0)
            result = true;
          }
      return result;
    }
  }
}
