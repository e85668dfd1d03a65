using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace GeneralUserControls.Branding
{
    /// <summary>
    /// A panel that opens and shuts; its header reads HeaderCol while shut and HeaderExp while open
    /// </summary>
    public class Shutter : Expander
    {
        public enum ShutterType { PanelTab };

        private string _headerCol = string.Empty;
        private string _headerExp = string.Empty;
        /// <summary>
        /// NaN is the WPF automatic height, so content keeps its own height until RowHeight is set.
        /// </summary>
        private double _rowHeight = double.NaN;

        public Shutter(ShutterType type)
        {
            this.HorizontalAlignment = HorizontalAlignment.Left;
            // The header follows the state: HeaderExp while open, HeaderCol while shut.
            this.Expanded += (s, e) => this.Header = this._headerExp;
            this.Collapsed += (s, e) => this.Header = this._headerCol;
        }

        /// <summary>
        /// width of the panel
        /// </summary>
        public string ColWidth
        {
            // Parsed with the invariant culture so "120.5" reads the same on every machine. Text
            // that is not a number throws.
            set { this.Width = Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// direction in which the panel opens: Down, Up, Left or Right
        /// </summary>
        public string ExpDir
        {
            // Parsed ignoring case, so "left" works. An unknown name throws.
            set { this.ExpandDirection = (ExpandDirection)Enum.Parse(typeof(ExpandDirection), value, true); }
        }

        public string HeaderCol
        {
            set
            {
                this._headerCol = value;
                if (!this.IsExpanded) this.Header = value;
            }
        }

        public string HeaderExp
        {
            set
            {
                this._headerExp = value;
                if (this.IsExpanded) this.Header = value;
            }
        }

        /// <summary>
        /// height of the content when the panel is open
        /// </summary>
        public string RowHeight
        {
            set
            {
                this._rowHeight = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // Content present now gets the height here. Content set later gets it in
                // OnContentChanged.
                if (this.Content is FrameworkElement) (this.Content as FrameworkElement).Height = this._rowHeight;
            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // Every new content element takes the stored height, replacing its own.
            if (newContent is FrameworkElement) (newContent as FrameworkElement).Height = this._rowHeight;
        }
    }
}
