/*
 * Builds a tree of Option objects, either from an XML options file or from the folders under a
 * directory, and finds options in it by id. Ids are strings: names joined by "/" for the file
 * menu, full folder paths for the directory menu. GetOption searches the tree depth-first from the
 * home option and returns null when no id matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IHydro.Models
{
    /// <summary>
    /// The option tree of a menu: read from an options file, or the folders below a directory (directory menu).
    /// Options file: &lt;MenuOptions&gt;&lt;option name="Home" description=".." [enabled="false"] [action=".."] [settings="true"]&gt;
    /// nested options ..&lt;/option&gt;&lt;/MenuOptions&gt;; an option's Id is its parent's Id + "/" + its name.
    /// </summary>
    public class MenuOptions
    {
        private readonly Option _home;

        public MenuOptions(string DirectoryPath)
        {
            IsDirectoryMenu = true;
            _home = FolderOption(DirectoryPath);
        }

        public MenuOptions(string OptionsFile, string MenuDataPath)
        {
            // Only the first option element under the root becomes home; any further top-level
            // options are not read.
            XElement first = XElement.Load(Path.Combine(MenuDataPath, OptionsFile)).Element("option");
            _home = XmlOption(first, null);
        }

        public bool IsDirectoryMenu { get; }

        public Option GetHomeOption => _home;

        public object Home => _home.Id;

        public Option GetOption(object Id)
        {
            // Ids are compared as strings, so the object passed must be a string.
            return Find(_home, (string)Id);
        }

        private static Option Find(Option option, string id)
        {
            // Pre-order: a parent is returned before any descendant with the same id.
            if ((string)option.Id == id)
                return option;
            // Treats a null Options list as having no children.
            foreach (Option sub in option.Options ?? new List<Option>())
            {
                Option found = Find(sub, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static Option XmlOption(XElement el, string parentId)
        {
            string name = (string)el.Attribute("name");
            // Option "Sub" under "Home/Main" gets the id "Home/Main/Sub"; the description falls
            // back to the name and enabled to true.
            Option option = new Option(parentId == null ? name : parentId + "/" + name, name,
                                       (string)el.Attribute("description") ?? name,
                                       (bool?)el.Attribute("enabled") ?? true);
            option.Action = (string)el.Attribute("action");
            option.SettingsPage = (bool?)el.Attribute("settings") ?? false;
            // Children are built recursively in document order, each taking this option's id as
            // its parent id.
            option.Options = el.Elements("option").Select(o => XmlOption(o, (string)option.Id)).ToList();
            return option;
        }

        private static Option FolderOption(string folder)
        {
            // Trailing separators are trimmed so "C:\Data\" gives "Data"; a drive root such as
            // "C:\" gives an empty name, and the full path is shown instead.
            string name = Path.GetFileName(folder.TrimEnd('\\', '/'));
            Option option = new Option(folder, name == "" ? folder : name, folder, true);
            try
            {
                // Recurses into all subfolders while the menu is built; a folder that cannot be
                // listed gets no children instead of stopping the whole menu.
                option.Options = Directory.GetDirectories(folder).Select(FolderOption).ToList();
            }
            catch (UnauthorizedAccessException)
            {
                option.Options = new List<Option>();
            }
            return option;
        }
    }
}
