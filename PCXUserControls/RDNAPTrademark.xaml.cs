/*
 * Holds a text and a year string and shows each by copying it into the content of elements named
 * in the control's XAML whenever the property is set.
 */
namespace PCXUserControls
{
    using System.Windows.Controls;

    public partial class RDNAPTrademark : UserControl
    {
        private string _text;
        private string _year;

        public RDNAPTrademark()
        {
            this.InitializeComponent();
        }

        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;

                // The displayed content changes only through this setter, so a value set here
                // stays in sync with the element.
                this.tmText.Content = Text;
            }
        }

        public string Year
        {
            get
            {
                return this._year;
            }
            set
            {
                this._year = value;

                this.tmYear.Content = Year;
            }
        }
    }
}
