/*
 * Holds the gnomonic parameters exchanged with the projection panel; IsValid accepts them only
 * when origin latitude and longitude, scale and both false offsets are all non-NaN.
 */
namespace PCXUserControls
{
    public class GnomonicDO
    {
        public GeoCoordinate Origin { get; set; }
        public double Scale { get; set; }
        public double FalseEasting { get; set; }
        public double FalseNorthing { get; set; }

        public string Proj4ProjectionID { get; set; }
        public bool IsValid()
        {
            bool result = false;
            if (!double.IsNaN(Origin.GeoLat) && !double.IsNaN(Origin.GeoLon)
                && !double.IsNaN(Scale) && !double.IsNaN(FalseEasting)
                && !double.IsNaN(FalseNorthing))
            {
                result = true;
            }
            return result;
        }
    }
}
