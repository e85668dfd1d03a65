
/*
 * Three data holders for projection parameters: Lambert, Mercator and stereographic. Each has an
 * IsValid check that passes when none of the values it tests is NaN. The checks read GeoLat and
 * GeoLon through the coordinate properties, so those must be assigned before IsValid runs.
 * Proj4ProjectionID is tested by none of them.
 */
namespace PCXUserControls
{
    #region Lambert

    public class LambertDO
    {
        #region  Properties

        public GeoCoordinate Origin { get; set; }       // refOrig
        public GeoCoordinate CePaMe { get; set; }       // CePaMe
        public double Scale { get; set; }                   // MapScale
        public double FalseEasting { get; set; }        // GridOrig
        public double FalseNorthing { get; set; }       // GridOrig
        public string Proj4ProjectionID { get; set; }

        /// <summary>
        /// True when none of the seven values is NaN; zero and infinities pass.
        /// </summary>
        public bool IsValid()
        {
            bool valid = false;
            if (!double.IsNaN(Origin.GeoLat) && !double.IsNaN(Origin.GeoLon) &&
                !double.IsNaN(CePaMe.GeoLat) && !double.IsNaN(CePaMe.GeoLon) &&
                !double.IsNaN(Scale) &&
                !double.IsNaN(FalseEasting) && !double.IsNaN(FalseNorthing))
            {
                valid = true;
            }
            return valid;
        }

        # endregion
    }

    #endregion

    #region Mercator
    public class MercatorDO
    {
        #region Properties
        public GeoCoordinate Origin { get; set; }       // refOrig
        public GeoCoordinate ScaPar { get; set; }       // refLat and refLong
        public double Scale { get; set; }
        public string Proj4ProjectionID { get; set; }
        /// <summary>
        /// True when none of the four values is NaN; ScaPar contributes only its latitude, and its
        /// longitude is not tested.
        /// </summary>
        public bool IsValid()
        {
            bool valid = false;
            if (!double.IsNaN(Origin.GeoLat) && !double.IsNaN(Origin.GeoLon) &&
                !double.IsNaN(ScaPar.GeoLat) &&
                !double.IsNaN(Scale))
            {
                valid = true;
            }
            return valid;
        }
        # endregion

    }
    #endregion

    #region Stereographic
    public class StereographicDO
    {
        #region
        public GeoCoordinate Origin { get; set; }       // refOrig
        public double Scale { get; set; }                   // MapScale
        public double ScaleFactor { get; set; }           // scale factor
        public double FalseEasting { get; set; }        // GridOrig
        public double FalseNorthing { get; set; }       // GridOrig
        public string Proj4ProjectionID { get; set; }
        /// <summary>
        /// True when none of the six values is NaN, including both the map scale and the scale
        /// factor.
        /// </summary>
        public bool IsValid()
        {
            bool valid = false;
            if (!double.IsNaN(Origin.GeoLat) && !double.IsNaN(Origin.GeoLon) &&
                !double.IsNaN(Scale) &&
                !double.IsNaN(ScaleFactor) &&
                !double.IsNaN(FalseEasting) && !double.IsNaN(FalseNorthing))
            {
   
                valid = true;
            }
            return valid;
        }
        # endregion
    }

    #endregion
}
