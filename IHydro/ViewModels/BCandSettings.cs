/*
 * Ties the breadcrumb bar to the active menu view model. The constructor builds the BCTracker from
 * the brand's "BreadCrumbs" view first and the menu second, because choosing the menu type sets
 * the tracker's OnlyHome flag and restoring the saved option already updates the crumbs.
 * Afterwards a menu selection sets the crumb path and the settings flag, and a clicked crumb is
 * passed back to the menu's SetOption. A menu's start action is forwarded as a Pagina through
 * PageApp, or kept in StartUpActionToLaunch while nobody listens yet.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using IHydro.InterfaceClasses;
using IHydro.LayOut;
using IHydro.Models;
using IHydro.MVVMBaseClasses;
using IHydro.Tools;
using IHydro.ViewModels.Menu;

namespace IHydro.ViewModels
{
  public class BCandSettings : ObservableObject, IHydroControls
  {
    public event EventHandler<Pagina> PageApp;

    public BCandSettings(BrandMenuSettings BCMInformation)
    {
      RetrieveView breadDesign = new RetrieveView(BCMInformation.Brand, "BreadCrumbs");

      CurrentBreadCrumbsVwM = new BCTracker(breadDesign.View);

      CreateMenuDesignAndVwM(BCMInformation);
    }
    public string Name{ get { return "Setting"; } }
        #region Settings Button
    ICommand _btnSettingCommand;
    public ICommand BtnSettingCommand
    {
      get
                {
                    // The command is created on first access and reused afterwards.
                    return this._btnSettingCommand ?? (this._btnSettingCommand = new CommandHandler(() => SettingsClicked(), true));
                }
            }
    public void SettingsClicked()
    {
    }
    #endregion

    #region SettingPage
    private bool _settingsPagePressent;
    public bool SettingsPressent
    {
      get { return _settingsPagePressent; }
      set
              {
                  if (_settingsPagePressent == value) return;
                  _settingsPagePressent = value;
                  OnPropertyChanged("SettingsPressent");
              }
    }

    #endregion

    #region Bread Crumbs
    private BCTracker _currentBreadCrumbVwM;
    public BCTracker CurrentBreadCrumbsVwM
    {
      get { return _currentBreadCrumbVwM; }
      set
              {
                  if (_currentBreadCrumbVwM == value) return;
                  _currentBreadCrumbVwM = value;
                  // Each newly assigned tracker gets the crumb handler attached here, which is how
                  // crumb clicks reach the menu.
                  _currentBreadCrumbVwM.SelectedCrumbChanged += BreadCrumbVwM_SelectedCrumbChanged;
                  OnPropertyChanged("CurrentBreadCrumbsVwM");
              }
    }

    private void BreadCrumbVwM_SelectedCrumbChanged(object sender, Crumb e)
    {
      if (e != null)
        CurrentMenuVwM.SetOption(e.Tag);
    }
    #endregion

    #region Menu
    private IHydroMenus _currentMenuVwM;
    private MenuDesign _currentMenuDesign;
    private MenuOptions _currentOptions;
        public MenuDesign CurrentMenuDesign
    {
      get { return _currentMenuDesign; }
      set
              {
                  if (_currentMenuDesign == value) return;
                  _currentMenuDesign = value;
                  OnPropertyChanged("CurrentMenuDesign");
              }
    }

    public MenuOptions CurrentOptions
    {
      get { return _currentOptions; }
      set
              {
                  _currentOptions = value;
                  OnPropertyChanged("CurrentOptions");
              }
    }
    public IHydroMenus CurrentMenuVwM
        {
            get { return _currentMenuVwM; }
            set
                    {
                        if (_currentMenuVwM == value) return;
                        _currentMenuVwM = value;
                        // Both handlers are attached whenever a different menu is assigned;
                        // CreateMenuDesignAndVwM assigns the menu before calling SetOption, so the
                        // restored selection already reaches the breadcrumbs.
                        _currentMenuVwM.SelectedOptionChanged += MenuVwM_SelectedOptionChanged;
                        _currentMenuVwM.StartAction += _currentMenuVwM_StartAction;
                        OnPropertyChanged("CurrentMenuVwM");
                    }
        }

    private void CreateMenuDesignAndVwM(BrandMenuSettings BMS)
    {
      string savedOption = BMS.AppSettings.GetSetting("OptionAtStartup");
      // A saved value containing ":\", as in a drive-rooted path, selects the one-argument
      // MenuOptions constructor; any other value leaves the options to come from the container's
      // MenuOptions and MenuDataPath.
      if (savedOption.Contains(":\\"))
        CurrentOptions = new MenuOptions(savedOption);
      else
        CurrentOptions = new MenuOptions(BMS.MenuOptions, BMS.MenuDataPath);
      RetrieveView menuDesign = new RetrieveView(BMS.Brand, "MenuOptions");
      CurrentMenuDesign = new MenuDesign(menuDesign.View);

      // Page menus keep the whole crumb trail clickable (OnlyHome false); vertical and horizontal
      // menus set OnlyHome, so only crumbs whose tag has no '/' stay clickable.
      if (CurrentMenuDesign.MenuType == MenuDesign.MenuDesignType.Page)
      {
        CurrentMenuVwM = new PageMenu(CurrentOptions, CurrentMenuDesign);
        CurrentBreadCrumbsVwM.OnlyHome = false;
      }
      else if (CurrentMenuDesign.MenuType == MenuDesign.MenuDesignType.Vertical)
      {
        CurrentMenuVwM = new VerticalMenu(CurrentOptions, CurrentMenuDesign);
        CurrentBreadCrumbsVwM.OnlyHome = true;
      }
          else if (CurrentMenuDesign.MenuType == MenuDesign.MenuDesignType.Horizontal)
      {
        CurrentMenuVwM = new HorizontalMenu(CurrentOptions, CurrentMenuDesign);
        CurrentBreadCrumbsVwM.OnlyHome = true;
      }
      // The same saved value is then passed to the new menu to restore its selection.
      CurrentMenuVwM.SetOption(savedOption);
    }
    private string _startUpActionWaitToBeLaunched;
    public string StartUpActionToLaunch => _startUpActionWaitToBeLaunched;
    private void MenuVwM_SelectedOptionChanged(object sender, Option e)
    {
      if (e != null)
      {
        SettingsPressent = e.SettingsPage;

        CurrentBreadCrumbsVwM.SetBreadCrumPath(e.Id);
      }
      else
      {
        SettingsPressent = false;

        // With no option selected the trail falls back to the options' home entry.
        CurrentBreadCrumbsVwM.SetBreadCrumPath(CurrentOptions.Home);
      }
    }

    private void _currentMenuVwM_StartAction(object sender, Option e)
    {
      // An action raised before any PageApp subscriber exists is remembered instead of dropped;
      // options without an action are ignored either way.
      if (e.Action != null && PageApp != null)
      {
        Pagina pagino = new Pagina() {ControlName = e.Action};
        PageApp(this, pagino);
      }
      else if (e.Action != null && PageApp == null)
        _startUpActionWaitToBeLaunched = e.Action;
    }
    #endregion
  }
}
