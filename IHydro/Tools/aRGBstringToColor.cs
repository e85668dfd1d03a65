using System.Windows.Media;

namespace IHydro.Tools
{
    /// <summary>
    /// A colour written as "#AARRGGBB" (or "#RRGGBB", or a colour name).
    /// </summary>
    public class aRGBstringToColor
    {
        public aRGBstringToColor(string aRGB)
        {
            // A string ColorConverter cannot parse throws here; there is no fallback colour.
            GetColor = (Color)ColorConverter.ConvertFromString(aRGB);
        }

        public Color GetColor { get; }
    }
}
