using System;
using System.Collections.Generic;

namespace GeneralUserControls
{
    /// <summary>
    /// A category of the module menu with its modules
    /// </summary>
    public class MainOption
    {
        /// <summary>
        /// Starts with an empty module list, so SubOptions is not null until it is reassigned.
        /// </summary>
        public MainOption(string descriptor)
        {
            this.OptionDescriptor = descriptor;
            this.SubOptions = new List<SubOption>();
        }

        public string OptionDescriptor { get; private set; }
        public List<SubOption> SubOptions { get; set; }
    }

    /// <summary>
    /// A module in the module menu
    /// </summary>
    public class SubOption
    {
        /// <summary>
        /// The menu code shown here does not read Enabled.
        /// </summary>
        public SubOption(string description, int id, bool enabled)
        {
            this.SODescription = description;
            this.SOId = id;
            this.Enabled = enabled;
        }

        public string SODescription { get; private set; }
        public int SOId { get; private set; }
        public bool Enabled { get; private set; }
    }

    /// <summary>
    /// The module chosen in the module menu
    /// </summary>
    public class selectedOption : EventArgs
    {
        /// <summary>
        /// Filled from SubOption.SOId when a module is chosen in the menu.
        /// </summary>
        public selectedOption(int optionID)
        {
            this.OptionID = optionID;
        }

        public int OptionID { get; private set; }
    }
}
