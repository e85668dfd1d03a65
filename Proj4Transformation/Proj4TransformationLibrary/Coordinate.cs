namespace Proj4TransformationLibrary
{
    /// <summary>
    /// A point of two or three ordinates: x/easting/longitude, y/northing/latitude, z/height.
    /// </summary>
    public class Coordinate
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// Leaves all ordinates at 0. It serves as the output holder that
        /// ICoordinateTransform.Transform fills in.
        /// </summary>
        public Coordinate()
        {
        }

        public Coordinate(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
