/*
 * Two-level horizontal menu view model. Main options are the home option's children. Choosing a
 * main option that has children fills TheSubOptions, and choosing an enabled sub option raises
 * SelectedOptionChanged and then StartAction. SetOption turns a slash-separated id into those two
 * selections, setting the main option before the sub option so the sub list matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using IHydro.InterfaceClasses;
using IHydro.LayOut;
using IHydro.Models;
using IHydro.MVVMBaseClasses;

namespace IHydro.ViewModels.Menu
{
  public class HorizontalMenu : ObservableObject, IHydroMenus
  {
    #region variables
    private MenuDesign _menuDesign;
    private MenuOptions _menuOptions;
    private Option _selectedMainOption;
    private Option _selectedSubOption;

    private List<Option> _mainOptionList;
    private List<Option> _subOptionList;
    #endregion

    #region properties
    public MenuDesign.MenuDesignType MenuType => MenuDesign.MenuDesignType.Horizontal;

    public MenuDesign MenuDesign
    {
      get { return _menuDesign; }
      set
      {
        if (value != _menuDesign)
        {
          _menuDesign = value;
          OnPropertyChanged("MenuDesign");
        }
      }
    }

    public Option SelectedMainOption
    {
      get { return _selectedMainOption; }
      set
      {
        // Only an enabled main option with children is taken; an enabled one without children
        // leaves the current selection as it is, while null or a disabled option clears it. The
        // property change is raised in every case.
        if (value != null && value != _selectedMainOption && value.Enabled)
        {
          if (value.Options != null && value.Options.Count > 0)
          {
            _selectedMainOption = value;
            SelectedSubOption = null; // Na het vullen van list naar begin.
            TheSubOptions = _menuOptions.GetOption(_selectedMainOption.Id)?.Options;
          }
        }
        else if (value != _selectedMainOption)
          _selectedMainOption = null;

        OnPropertyChanged("SelectedMainOption");
      }
    }

    public Option SelectedSubOption
    {
      get { return _selectedSubOption; }
      set
      {
        // Null, disabled or the already selected option go to the else branch and clear the
        // selection.
        if (value != null && value != _selectedSubOption && value.Enabled)
        {
          _selectedSubOption = value;
          if (null != SelectedOptionChanged)
          {
            if (_selectedSubOption == null)
              _selectedSubOption = _menuOptions.GetHomeOption;
            SelectedOptionChanged(this, _selectedSubOption);
          }
          OnPropertyChanged("SelectedSubOption");
          if (null != StartAction)
            StartAction(this, _selectedSubOption);
        }
        else
        {
          _selectedSubOption = null;
          // The null notification is sent only when no main option is selected either, so
          // BCandSettings resets the crumbs to home only then and not on a sub-list reset.
          if (_selectedMainOption == null)
            SelectedOptionChanged?.Invoke(this, _selectedSubOption);
        }
      }
    }

        private void SetSubOption(object Id, bool reset)
        {
            if (reset)
            {
                SelectedSubOption = null;
                TheSubOptions = null;
                if (Id != null)
                {
                    TheSubOptions = _menuOptions.GetOption(Id).Options;
                }
            }
            else
            {
                SelectedSubOption = _menuOptions.GetOption(Id);
            }
        }
    #endregion

    #region List Control
    public List<Option> TheMainOptions
    {
      get { return _mainOptionList; }
      set
      {
        _mainOptionList = value;
        OnPropertyChanged("TheMainOptions");
      }
    }

    public List<Option> TheSubOptions
    {
      get { return _subOptionList; }
      set
      {
        _subOptionList = value;
                OnPropertyChanged("TheSubOptions");
      }
    }
    #endregion

    public event EventHandler<Option> SelectedOptionChanged;
        public event EventHandler<Option> StartAction;

    public HorizontalMenu(MenuOptions AllOptions, MenuDesign DesignToUse)
    {
      _menuOptions = AllOptions;
      MenuDesign = DesignToUse;
      // The main list is the home option's own child list.
      TheMainOptions = _menuOptions.GetHomeOption.Options;
    }

    private void CreateHorizontalMenuOptionTree(MenuOptions OptionTree)
    {
      _mainOptionList = new List<Option>();
      foreach (Option mainOption in OptionTree.GetHomeOption.Options)
      {
        Option mainOptionCopy = new Option("", mainOption.Name, mainOption.Description, mainOption.Enabled);
        mainOptionCopy.Options = mainOption.Options;
        _mainOptionList.Add(mainOptionCopy);
      }
    }

    public void SetOption(object Id)
    {
      string pad = (string)Id;
      // The slash count decides the depth. For "A" there are 0 slashes and everything is cleared.
      // For "A/B" there is 1, newId stays "A/B" and becomes the main option. For "A/B/C" there are
      // 2 and lastSlash is 3, so the main option is "A/B" and the sub option is "A/B/C".
      int crumbs = pad.Count(p => p.Equals('/'));
      int lastSlash = pad.LastIndexOf("/");
      string newId = crumbs == 1
                             ? pad
                                   : lastSlash > 0
                                   ? pad.Substring(0, lastSlash) : pad;
      switch (crumbs)
      {
        // Clearing the main option first means the following null sub assignment raises
        // SelectedOptionChanged with null.
        case 0:
          SelectedMainOption = null;
          SelectedSubOption = null;
          TheSubOptions = null;
          break;
        case 1:
          SelectedMainOption = _menuOptions.GetOption(newId);
          SelectedSubOption = null;
          TheSubOptions = null;
          break;
        default:
          SelectedMainOption = _menuOptions.GetOption(newId);
          SelectedSubOption = _menuOptions.GetOption(pad);
          break;
      }
    }

    /// <summary>
    /// Both return an empty string while no sub option is selected.
    /// </summary>
    public string MenuName => _selectedSubOption == null ? "" : _selectedSubOption.Description;

    public object MenuID => _selectedSubOption == null ? "" : _selectedSubOption.Id;
  }
}
