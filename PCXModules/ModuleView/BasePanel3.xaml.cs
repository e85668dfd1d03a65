/*
 * Keeps an ordered list of controls and redraws layout from it on each RenderPanel.
 * AddPanelElement only stores, so a render must follow. ReplacePanel swaps one position and
 * re-renders straight away with null file URIs. Any MenuPanel in the list receives the file URIs
 * before it is added.
 */
using PCXUserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// This basepanel will switch to show specified panel on the screen.
    /// </summary>
    public partial class BasePanel3 : UserControl
    {
        private List<UserControl> pnlElements;

        public BasePanel3(UserControl element)
        {
            InitializeComponent();

            pnlElements = new List<UserControl>();
            if (element != null)
            {
                pnlElements.Add(element);
            }
        }
        public void AddPanelElement(UserControl element)
        {
            pnlElements.Add(element);
        }
        /// <summary>
        /// Example: with two panels, index 0 replaces the first. An out-of-range index changes
        /// nothing but still triggers a render with null URIs.
        /// </summary>
        public void ReplacePanel(int indexToReplace, UserControl NewElement)
        {
            List<UserControl> NextelementCollection = new List<UserControl>();
            for (int i = 0; i < pnlElements.Count(); i++)
            {
                if (i == indexToReplace)
                    NextelementCollection.Add(NewElement);
                else
                    NextelementCollection.Add(pnlElements.ElementAt(i));
            }
            this.pnlElements.Clear();
            this.pnlElements = NextelementCollection;
            RenderPanel(null, null);
        }

        public void RenderPanel(Uri FileNameIn, Uri FileNameOut)
        {
            // Removing the old children first means each stored control is added once per render.
            layout.Children.Clear();
            foreach (UserControl element in pnlElements)
            {
                if (element.GetType() == typeof(MenuPanel))
                {
                    (element as MenuPanel).ResetFileInputSelection(FileNameIn, FileNameOut);
                }
                layout.Children.Add(element);
            }
        }
    }
}
