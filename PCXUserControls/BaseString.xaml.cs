/*
 * A labelled text box that passes the box's text changes on as its own TextChanged event, with
 * this control as the sender. The border brush the box has after the XAML loads is kept in
 * StandardBorder. SetString uses it to restore the border after flagging an empty value in red,
 * and LabelClickable uses it to reset the label. Other methods set casing, size, read-only state
 * and a style from the control's resources. A mouse press on the label raises LabelClicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for BaseString.xaml
    /// </summary>
    public partial class StringBase : UserControl
    {
        public event EventHandler LabelClicked;
        public event EventHandler TextChanged;

        #region Constructor

        public StringBase()
        {
            InitializeComponent();
            // Taken right after InitializeComponent, so it holds the XAML brush before any method
            // replaces it.
            StandardBorder = this.txtbx_String.BorderBrush;
            txtbx_String.CharacterCasing = CharacterCasing.Normal;
            lblStringBase.Cursor = System.Windows.Input.Cursors.Arrow;

            txtbx_String.TextChanged += new TextChangedEventHandler(Txtbx_String_TextChanged);

        }

        private void Txtbx_String_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.TextChanged != null)
            {
                this.TextChanged(this, e);
            }
        }
        #endregion
        #region Properties
        
        private Brush StandardBorder;

        #endregion

        #region
        /// <summary>
        /// CharacterCasing converts only characters the user types; text set through Text keeps its
        /// case.
        /// </summary>
        public void UpOrLowerCase(bool Up)
        {
            if(Up)
            {
                txtbx_String.CharacterCasing = CharacterCasing.Upper;
            }
            else
            {
                txtbx_String.CharacterCasing = CharacterCasing.Lower;
            }
        }
        public void ResetCase()
        {
            txtbx_String.CharacterCasing = CharacterCasing.Normal;
        }
        /// <summary>
        /// A height above 26 makes the box a wrapping multi-line field and hides the label border.
        /// A height of 26 or less keeps one line and also clears the text. For example,
        /// setSize(100, 200, 60) wraps, while setSize(100, 200, 26) empties the box.
        /// </summary>
        public void setSize(int labelWidth, int TextWidth, int height)
        {
            this.lblStringBase.Width = labelWidth;
            this.txtbx_String.Width = TextWidth;
            if(height > 26)
            {
                this.txtbx_String.Height = height;
                this.txtbx_String.TextWrapping = TextWrapping.Wrap;
                this.lblStringBase.BorderBrush = Brushes.Transparent; 
            }
            else
            {
                this.txtbx_String.Text = string.Empty;
                this.txtbx_String.Height = height;
                this.txtbx_String.TextWrapping = TextWrapping.NoWrap;
            }
        }
        public void Activate(bool active)
        {
            if (active)
            {
                // Both styles are looked up by key in this control's own resource dictionary.
                this.txtbx_String.Style= (Style)this.Resources["TxtBoxActiveStyle"];
            }
            else
            {
                this.txtbx_String.Style= (Style)this.Resources["TxtBoxNotActiveStyle"];
            }
        }
        public void txtFieldReadOnly(bool ReadOnly)
        {
            this.txtbx_String.IsReadOnly = ReadOnly;
        }
        public void SetLabel(string itemText)
        {
            this.lblStringBase.Content = itemText;
        }
        /// <summary>
        /// Cursor and border go back to the plain state first, so calling with false undoes an
        /// earlier true.
        /// </summary>
        public void LabelClickable(bool ClickOn)
        {
            lblStringBase.Cursor = System.Windows.Input.Cursors.Arrow;
            lblStringBase.BorderBrush = StandardBorder;

            if (ClickOn)
            {
                lblStringBase.Cursor = System.Windows.Input.Cursors.Hand;
                lblStringBase.BorderBrush = Brushes.Blue;
            }
        }
        public string GetString()
        {
            return this.txtbx_String.Text;
        }
        /// <summary>
        /// With UseBorder, a null or empty text gets a red border and any other text restores
        /// StandardBorder. Without it the border is left unchanged, so an earlier red mark stays.
        /// </summary>
        public void SetString(string text, bool UseBorder = false)
        {
            if(UseBorder)
            {
                if (string.IsNullOrEmpty(text))
                {
                    this.txtbx_String.BorderBrush = Brushes.Red;
                }                
                else
                {
                    this.txtbx_String.BorderBrush = StandardBorder;
                }
            }            
            this.txtbx_String.Text = text;
        }
        #endregion

        /// <summary>
        /// Raises LabelClicked whatever LabelClickable was set to, since that method only changes
        /// the cursor and border.
        /// </summary>
        private void lblStringBase_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.LabelClicked!=null)
            {
                LabelClicked(this, e);
            }
        }
    }
}
