using System;
using System.Xml.Linq;

namespace IHydro.LayOut
{
    /// <summary>
    /// Design of the menu, read from the brand's &lt;MenuOptions type="Page|Vertical|Horizontal"/&gt;.
    /// </summary>
    public class MenuDesign
    {
        public enum MenuDesignType { Page, Vertical, Horizontal }

        public MenuDesign(XElement MenuDesignInXml)
        {
            // The parse ignores case. A missing type attribute or an unknown name throws, so the
            // element must carry one.
            MenuType = (MenuDesignType)Enum.Parse(typeof(MenuDesignType), (string)MenuDesignInXml.Attribute("type"), true);
        }

        public MenuDesignType MenuType { get; }
    }
}
