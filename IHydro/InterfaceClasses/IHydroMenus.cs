using System;
using IHydro.LayOut;
using IHydro.Models;

namespace IHydro.InterfaceClasses
{
    /// <summary>
    /// A menu view model (page, vertical or horizontal) as BCandSettings drives it.
    /// </summary>
    public interface IHydroMenus
    {
        /// <summary>
        /// Both events carry the Option concerned as their argument.
        /// </summary>
        event EventHandler<Option> SelectedOptionChanged;
        event EventHandler<Option> StartAction;

        MenuDesign.MenuDesignType MenuType { get; }
        MenuDesign MenuDesign { get; set; }
        string MenuName { get; }
        object MenuID { get; }

        void SetOption(object Id);
    }
}
