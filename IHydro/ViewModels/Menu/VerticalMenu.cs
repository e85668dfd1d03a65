using IHydro.InterfaceClasses;
using IHydro.LayOut;
using IHydro.Models;

namespace IHydro.ViewModels.Menu
{
    /// <summary>
    /// The two-level menu of HorizontalMenu, laid out vertically by the view.
    /// </summary>
    public class VerticalMenu : HorizontalMenu, IHydroMenus
    {
        public VerticalMenu(MenuOptions AllOptions, MenuDesign DesignToUse) : base(AllOptions, DesignToUse)
        {
        }

        /// <summary>
        /// This hides the base property rather than overriding it, so a HorizontalMenu reference
        /// still reads Horizontal; listing IHydroMenus again re-maps its members for this class.
        /// </summary>
        public new MenuDesign.MenuDesignType MenuType => MenuDesign.MenuDesignType.Vertical;
    }
}
