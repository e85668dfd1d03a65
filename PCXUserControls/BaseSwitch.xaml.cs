/*
 * A two-position switch with a caption and an image on each side; a mouse press toggles the
 * highlighted side and raises SwitchSwitched. The private flag _SwitchIsLeft starts true and is
 * the only record of the position. The click handler redraws from the old flag value before
 * flipping it. The captions live directly in the two labels' Content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for BaseSwitch.xaml
    /// </summary>
    public partial class BaseSwitch : UserControl
    {
        public event EventHandler SwitchSwitched;

        #region Constructor

        public BaseSwitch()
        {
            InitializeComponent();
        } 

        #endregion

        #region Properties
        /// <summary>
        /// True means the left side is selected; it is changed only in Switch_MouseDown.
        /// </summary>
        private bool _SwitchIsLeft=true;

        public string LeftText
        {
            get
            {
                // Yields null when the label holds content that is not a string.
                return lblLeft.Content as string;
            }
            set
            {
                this.lblLeft.Content = value;
            }
        }
        public string RightText
        {
            get 
            {
                return lblRight.Content as string;
            }
            set 
            { 
                this.lblRight.Content = value;
            }
        }

        /// <summary>
        /// Returns _SwitchIsLeft; the position changes only through Switch_MouseDown.
        /// </summary>
        public bool IsSwitchLeft
        { 
            get
            {
                return this._SwitchIsLeft;
            }
            set
            {
            }
        }
        #endregion
        #region Functions
        private void Switch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Must precede the flip: switchTheswitch draws the side opposite the current flag, so
            // when the flag says left it shows right. After the flip, IsSwitchLeft matches the
            // display by the time the event fires.
            switchTheswitch();
            _SwitchIsLeft = !_SwitchIsLeft;
            if (this.SwitchSwitched != null)
            {
                // Passes on the original sender and mouse arguments, not this control.
                this.SwitchSwitched(sender,e);
            }
        }
        /// <summary>
        /// Shows the image and bold caption of the side opposite _SwitchIsLeft, and hides and
        /// un-bolds the other side.
        /// </summary>
        private void switchTheswitch()
        {
           
            if (_SwitchIsLeft)
            {
                this.imgLeft.Visibility = Visibility.Hidden;
                this.lblLeft.FontWeight = System.Windows.FontWeights.Normal;
                this.imgRight.Visibility = Visibility.Visible;
                this.lblRight.FontWeight = System.Windows.FontWeights.Bold;
            }
            else
            {
                this.imgLeft.Visibility = Visibility.Visible;
                this.lblLeft.FontWeight = System.Windows.FontWeights.Bold;
                this.imgRight.Visibility = Visibility.Hidden;
                this.lblRight.FontWeight = System.Windows.FontWeights.Normal;
            } 
        } 
        #endregion
    }
}
