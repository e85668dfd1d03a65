/*
 * Shows the main controls in layout, followed by an optional image, and the help controls in
 * stkpnlHelp. The Add methods and SetPlaatje only store; RenderPanel rebuilds both containers from
 * the stored lists. CleanPlaatje drops the image and re-renders.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PCXModules.ModuleView
{
    /// <summary>
    /// This basepanel will show all added panels on the screen along with a helppanel on the right side.
    /// </summary>
    public partial class BasePanel2 : UserControl
    {
        private List<UserControl> pnlElements;
        private List<UserControl> pnlHelpElements;
        private Image _plaatje;

        public BasePanel2(UserControl element)
        {
            InitializeComponent();

            pnlElements = new List<UserControl>();
            pnlHelpElements = new List<UserControl>();
            if (element != null)
            {
                pnlElements.Add(element);
            }
        }
        public void AddPanelElement(UserControl element)
        {
            pnlElements.Add(element);
        }
        public void AddHelpElement(UserControl element)
        {
            pnlHelpElements.Add(element);
        }
        /// <summary>
        /// Only stores the image; it appears after the next RenderPanel.
        /// </summary>
        public void SetPlaatje(Image toView)
        {
            _plaatje = toView;
        }
        public void CleanPlaatje()
        {
            _plaatje = null;
            RenderPanel();
        }
        public void RenderPanel()
        {
            layout.Children.Clear();
            foreach (UserControl element in pnlElements)
            {
                layout.Children.Add(element);
            }
            // The image is always placed after all main controls.
            if (_plaatje != null)
                layout.Children.Add(_plaatje);

            // Help controls are rebuilt separately and keep their own order in the side panel.
            stkpnlHelp.Children.Clear();
            foreach (UserControl element in pnlHelpElements)
            {
                stkpnlHelp.Children.Add(element);
            }
        }
    }
}
