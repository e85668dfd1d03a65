/*
 * Draws a horizontal divider on the cnvsDevider canvas, either as one full-width line or as two
 * lines with a text label between them. Each setsize call clears and rebuilds the canvas, using
 * CreateLine for lines placed at half the box height.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

#endregion

namespace PCXUserControls
{
    /// <summary>
    ///     Interaction logic for BaseDivider.xaml
    /// </summary>
    public partial class BaseDivider : UserControl
    {
        #region Constructors

        public BaseDivider()
        {
            InitializeComponent();
        }

        #endregion

        #region Public methods

        public void setsize( double width, double boxheight, double textSize = 0, string text = null )
        {
            // Without text, any textSize that is not NaN, including the default 0, overrides the
            // thickness of 2 set by CreateLine.
            if (string.IsNullOrEmpty( text ))
            {
                Line linea = CreateLine( 0, width, boxheight );
                if (!double.IsNaN( textSize ))
                    linea.StrokeThickness = textSize;

                cnvsDevider.Children.Clear();
                cnvsDevider.Height = boxheight;
                cnvsDevider.Children.Add( linea );
            }
            else
            {
                // If any of the three sizes is zero or negative, the canvas is left as it was.
                if (textSize > 0 && boxheight > 0 && width > 0)
                {
                    // Each character is estimated at 0.6 × textSize wide. For example, width 200,
                    // textSize 10 and text "abc" give textSizeInPixels 18 and lineSize 91, so the
                    // lines span 0–91 and 109–200 and the label starts at x 97.
                    double marginText       = textSize * 0.6 * 1.0;
                    double textSizeInPixels = text.Length * ( textSize * 0.6 );
                    double lineSize         = ( width - textSizeInPixels ) / 2;

                    Line linea1 = CreateLine( 0,              lineSize, boxheight );
                    Line linea2 = CreateLine( width - lineSize, width, boxheight );
                    var lblText = new TextBlock();
                    lblText.FontSize = textSize;
                    lblText.VerticalAlignment = VerticalAlignment.Bottom;
                    lblText.Text              = text;

                    Canvas.SetLeft( lblText, lineSize + marginText );
                    // This bottom offset centres the text vertically; boxheight 30 and textSize 10
                    // give 10.
                    var valuetop = ( boxheight - textSize ) / 2;
                    Canvas.SetBottom( lblText, valuetop );

                    cnvsDevider.Children.Clear();
                    cnvsDevider.Height = boxheight;
                    cnvsDevider.Children.Add( linea1 );
                    cnvsDevider.Children.Add( lblText );
                    cnvsDevider.Children.Add( linea2 );
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Len is the end X coordinate, not a length; the line has a fixed opaque color and a
        /// thickness of 2.
        /// </summary>
        private Line CreateLine( double X1, double Len, double Height )
        {
            var LinNum = new Line();
            var SB     = new SolidColorBrush();
            SB.Color = Color.FromArgb( 255, 225, 235, 244 );

            LinNum.Stroke          = SB;
            LinNum.StrokeThickness = 2;
            LinNum.X1              = X1;
            LinNum.Y1              = Height / 2;
            LinNum.X2              = Len;
            LinNum.Y2              = Height / 2;
            return LinNum;
        }

        #endregion
    }
}
