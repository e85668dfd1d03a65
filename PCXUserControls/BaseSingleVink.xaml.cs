/*
 * Pairs a check box and a label inside the spVinkBase panel, both built in code. The check box's
 * Checked and Unchecked events are passed on through one CheckBoxChanged event. The check box
 * comes first by default, and SetLabelForCheckBox puts the label first instead. Setting labeltext
 * also resizes the label from the length of its text.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for BaseSingleVink.xaml
    /// </summary>
    public partial class BaseSingleVink : UserControl
    {
        /// <summary>
        /// Raised on both checking and unchecking; the sender passed on is the inner check box, not
        /// this control.
        /// </summary>
        public event EventHandler CheckBoxChanged;

        #region Fields

        CheckBox chkbxVink;
        Label lblVink;

        #endregion
        #region Constructor

        public BaseSingleVink()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because setFields adds children to spVinkBase,
            // which the XAML creates.
            InitializeFields();
        }
        private void InitializeFields()
        {
            chkbxVink = new CheckBox();
            chkbxVink.Margin = new Thickness(5,6,3,0);
            chkbxVink.Checked += new RoutedEventHandler(chkbxVink_Changed);
            chkbxVink.Unchecked += new RoutedEventHandler(chkbxVink_Changed);

            lblVink = new Label();
            lblVink.Width = 140;

            setFields(true);
        }

        private void chkbxVink_Changed(object sender, RoutedEventArgs e)
        {
            if (CheckBoxChanged != null)
            {
                CheckBoxChanged(sender, e);
            }
        }
        /// <summary>
        /// Clearing first keeps the panel at exactly two children however often this runs; true
        /// puts the check box left of the label, false the reverse.
        /// </summary>
        private void setFields(bool vinkForLabel)
        {
            if (vinkForLabel)
            {
                spVinkBase.Children.Clear();
                spVinkBase.Children.Add(chkbxVink);
                spVinkBase.Children.Add(lblVink);
            }
            else
            {
                spVinkBase.Children.Clear();
                spVinkBase.Children.Add(lblVink);
                spVinkBase.Children.Add(chkbxVink);               
            }
        }

        #endregion        

        #region Properties
        /// <summary>
        /// The cast needs IsChecked to be true or false; a null (indeterminate) state cannot be
        /// unboxed to bool.
        /// </summary>
        public bool VinkStatus { get { return (bool)chkbxVink.IsChecked; } set { chkbxVink.IsChecked = value; } }
        /// <summary>
        /// Read only after setting: the getter calls ToString on Content, which starts unset.
        /// </summary>
        public string labeltext { get { return lblVink.Content.ToString(); } set { lblVink.Content = value;
            double h= lblVink.Height;
            // Width is (length + 2) × 0.6 × Height, e.g. Height 20 and text "Abc" give 5 × 12 =
            // 60; while Height is unset it is NaN, so the width is NaN and the label sizes to its
            // content.
            double w = (lblVink.Content.ToString().Length + 2)*(h * 0.6);
            lblVink.Width = w;
        } }
        #endregion
        #region Functions

        public void SetLabelForCheckBox()
        {
            setFields(false);
        }
        #endregion
    }
}
