namespace PCTransGeodeticLibrary.PLC
{
    /// <summary>
    /// Defined point.
    /// </summary>
    public class point
    {
        /// <summary>Gets or sets the X_Long value of the point</summary>
        public double X { get; set; }
        /// <summary>Gets or sets the Y_Lat value of the point</summary>
        public double Y { get; set; }
        /// <summary>Gets or sets the Z_Height value of the point</summary>
        public double Z { get; set; }

        /// <summary>
        /// Make a new point
        /// </summary>
        public point()
        {
        }
    }
}
