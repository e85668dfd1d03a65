using System.Collections.Generic;

namespace IHydro.Models
{
    /// <summary>
    /// One menu option. Its Id is its path from the home option ("Home/Main/Sub", or a folder path in a directory menu).
    /// </summary>
    public class Option
    {
        /// <summary>
        /// Id is object, but MenuOptions.Find casts it to string, so only string ids can be found.
        /// </summary>
        public Option(object id, string name, string description, bool enabled)
        {
            Id = id;
            Name = name;
            Description = description;
            Enabled = enabled;
        }

        public object Id { get; }
        public string Name { get; }
        public string Description { get; }
        public bool Enabled { get; }
        /// <summary>
        /// Null or empty means a leaf; HorizontalMenu only makes an option with children the main
        /// selection.
        /// </summary>
        public List<Option> Options { get; set; }
        public bool SettingsPage { get; set; }
        public string Action { get; set; }
    }
}
