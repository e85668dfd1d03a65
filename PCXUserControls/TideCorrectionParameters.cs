/*
 * Holds the three correction heights exchanged with TideCorrectionPanel; each starts as NaN until
 * it is set.
 */
namespace PCXUserControls
{
    public class TideCorrectionParameters
    {
        public double LAT18G { get; set; }
        public double LAT18E { get; set; }
        public double LAT18S { get; set; }

        public TideCorrectionParameters()
        {
            LAT18G = double.NaN;
            LAT18E = double.NaN;
            LAT18S = double.NaN;
        }
    }
}
