// Example: how a host program starts the IHydro view models and selects a menu option.
// Build it into a net48 (WPF) host program that references IHydro.csproj; the exe needs App_Data\IHydroSettings\
// (Brand.xml, MenuOptions.xml: IHydro ships samples and copies them to the output) or app setting "IHydroData" naming
// that folder, and may set "OptionAtStartup" (an option id like Home/Transformations/Datum) in its App.config.
using System;
using System.Linq;
using IHydro;
using IHydro.ViewModels;

namespace IHydroExample
{
    public class Program
    {
        public static void Main()
        {
            // the calling program hands itself over: its exe config and folder are used
            TheSettings hydro = new TheSettings(new Program());
            BCandSettings menuAndCrumbs = hydro.BC_Menu_Settings;

            // the host shows the page that belongs to the chosen option
            menuAndCrumbs.PageApp += (sender, page) => Console.WriteLine("open page: " + page.ControlName);

            // the branding bar (WPF brushes: runs on Windows)
            Brand brand = new Brand(hydro.BMSContainer.Brand, hydro.BMSContainer.MenuDataPath);
            Console.WriteLine(brand.CurrentBranding.AppName + " " + brand.CurrentBranding.Version);

            // select an option, as a click in the menu would
            menuAndCrumbs.CurrentMenuVwM.SetOption("Home/Transformations/Datum");
            Console.WriteLine("menu: " + menuAndCrumbs.CurrentMenuVwM.MenuName);
            // The crumbs are read after SetOption, so they show the path of the option just
            // selected.
            Console.WriteLine("crumbs: " + string.Join(" > ",
                menuAndCrumbs.CurrentBreadCrumbsVwM.CurrentPath.TheCrumbs.Select(c => c.Name)));

            // click the first crumb: back home
            menuAndCrumbs.CurrentBreadCrumbsVwM.SelectedCrumb = menuAndCrumbs.CurrentBreadCrumbsVwM.CurrentPath.TheCrumbs.First();
            // Setting SelectedCrumb is the click on it, and CurrentOptions is read after it.
            Console.WriteLine("back at: " + menuAndCrumbs.CurrentOptions.Home);
        }
    }
}
