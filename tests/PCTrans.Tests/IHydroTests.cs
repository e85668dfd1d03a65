/*
 * Drives the IHydro menu and breadcrumb view models from settings files on disk. Start copies the
 * shipped MenuOptions.xml into a fresh temp folder, writes a Brand.xml naming the menu type,
 * builds BCandSettings from both, and deletes the folder before returning. Everything the tests
 * check must therefore be read during construction. Trail renders the breadcrumb path as names
 * marked + or - by clickability, and the tests compare it after startup, option selection and
 * crumb navigation. The last two tests build HorizontalMenu and PageMenu directly and record the
 * events they raise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IHydro;
using IHydro.Models;
using IHydro.Tools;
using IHydro.ViewModels;
using IHydro.ViewModels.Menu;
using Xunit;

namespace PCTrans.Tests
{
    public class IHydroTests
    {
        // the IHydro data shipped with 007, copied next to the test assembly as a host program has it
        private static readonly string ShippedData = Path.Combine(AppContext.BaseDirectory, "App_Data", "IHydroSettings");

        private static BCandSettings Start(string menuType, string optionAtStartup)
        {
            // An N-format Guid gives each call its own folder, so tests never share these files.
            string dir = Path.Combine(Path.GetTempPath(), "ihydro_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(ShippedData, "MenuOptions.xml"), Path.Combine(dir, "MenuOptions.xml"));
            // Brand.xml holds only an empty BreadCrumbs element and the menu type attribute.
            new XElement("IHydro", new XElement("BreadCrumbs"), new XElement("MenuOptions", new XAttribute("type", menuType)))
                .Save(Path.Combine(dir, "Brand.xml"));
            // OptionAtStartup is a slash path from Home; an empty string leaves the trail at
            // "Home+".
            var settings = new Settings(new Dictionary<string, string> { { "OptionAtStartup", optionAtStartup } });
            var bc = new BCandSettings(new BrandMenuSettings(settings, dir));
            // The folder is deleted before return, so BCandSettings must not read it again after
            // construction.
            Directory.Delete(dir, true);
            return bc;
        }

        /// <summary>
        /// For example "Home+ Settings- General-": each crumb name with + when clickable and - when
        /// not.
        /// </summary>
        private static string Trail(BCandSettings bc) =>
            string.Join(" ", bc.CurrentBreadCrumbsVwM.CurrentPath.TheCrumbs.Select(c => c.Name + (c.Clickable ? "+" : "-")));

        [Fact]
        public void TheSettingsStartsFromTheCallersConfigFolderAndShippedData()
        {
            // The test object is passed as the caller. RunningFolder is expected to be the base
            // directory without its trailing separator.
            var settings = new TheSettings(this);

            Assert.Equal(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar), settings.RunningFolder);
            Assert.Equal(ShippedData, settings.BMSContainer.MenuDataPath);
            var menu = Assert.IsType<HorizontalMenu>(settings.BC_Menu_Settings.CurrentMenuVwM);
            Assert.Equal(new[] { "Transformations", "Settings" }, menu.TheMainOptions.Select(o => o.Name));
            Assert.Equal("Home+", Trail(settings.BC_Menu_Settings));
        }

        [Theory]
        [InlineData("Page", typeof(PageMenu), "Home+ Transformations+ Datum+")]
        [InlineData("Vertical", typeof(VerticalMenu), "Home+ Transformations- Datum-")]
        [InlineData("Horizontal", typeof(HorizontalMenu), "Home+ Transformations- Datum-")]
        public void StartupOptionGivesMenuTrailAndWaitingAction(string type, Type menu, string trail)
        {
            // The same startup path makes every crumb clickable only for Page. In each case the
            // action DatumTransformation is left waiting in StartUpActionToLaunch.
            var bc = Start(type, "Home/Transformations/Datum");

            Assert.IsType(menu, bc.CurrentMenuVwM);
            Assert.Equal(type, bc.CurrentMenuVwM.MenuType.ToString());
            Assert.Equal(trail, Trail(bc));
            Assert.Equal("DatumTransformation", bc.StartUpActionToLaunch);
            Assert.Equal("Datum transformation", bc.CurrentMenuVwM.MenuName);
        }

        [Fact]
        public void SelectingAnOptionOpensItsPageAndCrumbGoesBack()
        {
            var bc = Start("Horizontal", "");
            Assert.Equal("Home+", Trail(bc));
            var pages = new List<string>();
            // Records the ControlName of every page the settings object asks to open.
            bc.PageApp += (s, p) => pages.Add(p.ControlName);

            // A settings option raises exactly one PageApp, sets SettingsPressent and extends the
            // trail with non-clickable crumbs.
            bc.CurrentMenuVwM.SetOption("Home/Settings/General");
            Assert.Equal(new[] { "GeneralSettings" }, pages);
            Assert.True(bc.SettingsPressent);
            Assert.Equal("Home+ Settings- General-", Trail(bc));

            // Choosing the first crumb clears SettingsPressent, cuts the trail back to "Home+" and
            // empties MenuID.
            bc.CurrentBreadCrumbsVwM.SelectedCrumb = bc.CurrentBreadCrumbsVwM.CurrentPath.TheCrumbs.First();
            Assert.False(bc.SettingsPressent);
            Assert.Equal("Home+", Trail(bc));
            Assert.Equal("", bc.CurrentMenuVwM.MenuID);
        }

        [Fact]
        public void HorizontalMenuShowsSubOptionsOfMainAndSkipsDisabled()
        {
            var options = new MenuOptions("MenuOptions.xml", ShippedData);
            var menu = new HorizontalMenu(options, null);
            var changed = new List<object>();
            var started = new List<string>();
            menu.SelectedOptionChanged += (s, o) => changed.Add(o?.Id);
            menu.StartAction += (s, o) => started.Add(o.Action);

            // Setting the main option fills TheSubOptions from the shipped file, here Datum and
            // UTM.
            menu.SelectedMainOption = menu.TheMainOptions[0];
            Assert.Equal(new[] { "Datum", "UTM" }, menu.TheSubOptions.Select(o => o.Name));

            menu.SelectedSubOption = menu.TheSubOptions[1];
            Assert.Equal(new object[] { "Home/Transformations/UTM" }, changed);
            Assert.Equal(new[] { "UTMProjection" }, started);
            Assert.Equal("Home/Transformations/UTM", menu.MenuID);

            // An option that is not among the sub-options raises neither event, so each list keeps
            // its single entry.
            menu.SelectedSubOption = new Option("Home/Transformations/X", "X", "X", false);
            Assert.Single(changed);
            Assert.Single(started);
        }

        [Fact]
        public void PageMenuOfADirectoryDrillsIntoFolders()
        {
            string root = Path.Combine(Path.GetTempPath(), "ihydro_dir_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "charts", "north"));
            Directory.CreateDirectory(Path.Combine(root, "tides"));
            var menu = new PageMenu(new MenuOptions(root), null);
            var changed = new List<object>();
            menu.SelectedOptionChanged += (s, o) => changed.Add(o.Id);

            // SetOption on the root lists its subfolders as main options. OrderBy is used because
            // the listing order is not fixed.
            menu.SetOption(root);
            Assert.Equal(new[] { "charts", "tides" }, menu.TheMainOptions.Select(o => o.Name).OrderBy(n => n));

            // Picking a folder replaces the main options with its subfolders. It raises
            // SelectedOptionChanged with that folder's full path, after the root's own event.
            menu.SelectedMainOption = menu.TheMainOptions.Single(o => o.Name == "charts");
            Assert.Equal(new[] { "north" }, menu.TheMainOptions.Select(o => o.Name));
            Assert.Equal(new object[] { root, Path.Combine(root, "charts") }, changed);
            Directory.Delete(root, true);
        }
    }
}
