using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace PCXUserControls
{
    /// <summary>
    /// Class containing a Geographic point coordinate in Lat/Lon
    /// plus an optional height and a datum
    /// </summary>
    public class GeoCoordinate
    {
        public GeoCoordinate() { }
        //A Geographic coordinate in lat/lon
        //with hight and datum
        //The Id is not used in the maths, it is used as an identification from another source
        // geo coordinates to be placed at the Relief system
        private double _lat_ = double.NaN;
        /// <summary>
        /// Unset lat, lon and height stay NaN, telling them apart from a real 0.
        /// </summary>
        private double _lon_ = double.NaN;
        private double _hght = double.NaN;
        private int _num = 0;
        private string _dtm = string.Empty;

        public double GeoLat
        {
            get { return _lat_; }
            set { _lat_ = value; }
        }
        public double GeoLon
        {
            get { return _lon_; }
            set { _lon_ = value; }
        }
        public double GeoHeight
        {
            get { return _hght; }
            set { _hght = value; }
        }
        public string GeoDatum
        {
            get { return _dtm; }
            set { _dtm = value; }
        }
        public int IDnr
        {
            get { return _num; }
            set { _num = value; }
        }
        public GeoCoordinate CopyCoord()
        {
            // All fields are value types or immutable strings, so editing the copy never alters
            // this instance.
            GeoCoordinate temp = new GeoCoordinate()
            {
                GeoLat = this.GeoLat,
                GeoLon = this.GeoLon,
                GeoHeight = this.GeoHeight,
                GeoDatum = this.GeoDatum,
                IDnr = this.IDnr
            };
            return temp;
        }
        public string CBToString
        {
            get
            {
                // Invariant culture keeps the decimal point a '.', so a ',' culture cannot blur
                // the ", " separators, e.g. "52.1, 4.35, NaN". Datum and IDnr are not included.
                CultureInfo ci = CultureInfo.InvariantCulture;
                return GeoLat.ToString(ci) + ", " + GeoLon.ToString(ci) + ", " + GeoHeight.ToString(ci);
            }
        }
    }
}
