using System;

namespace PCXUserControls
{
    /// <summary>
    /// Holds one set of magnetic field results for MagneticVariationPanel. Declination and
    /// inclination are angles, and their rates are in minutes per year. Total, Horizontal, X, Y and
    /// Z share the nT labels in the panel.
    /// </summary>
    public class MagneticVariationValues
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MagneticVariationValues"/> class.
        /// </summary>
        public MagneticVariationValues()
        {
            // Every field starts as NaN, meaning "no value". The panel checks for NaN and skips
            // direction labels for it. Fields left unset therefore show no East/West, North/South
            // or Up/Down wording instead of reading as zero.
            Declination = Double.NaN;
            DeclinationRate = Double.NaN;
            Inclination = Double.NaN;
            InclinationRate = Double.NaN;
            Total = Double.NaN;
            TotalRate = Double.NaN;
            Horizontal = Double.NaN;
            HorizontalRate = Double.NaN;
            X = Double.NaN;
            XRate = Double.NaN;
            Y = Double.NaN;
            YRate = Double.NaN;
            Z = Double.NaN;
            ZRate = Double.NaN;
        }

        /// <summary>
        /// Gets or sets the declination.
        /// </summary>
        /// <value>The declination.</value>
        public double Declination { get; set; }
        /// <summary>
        /// Gets or sets the declination rate.
        /// </summary>
        /// <value>The declination rate.</value>
        public double DeclinationRate { get; set; }
        /// <summary>
        /// Gets or sets the inclination.
        /// </summary>
        /// <value>The inclination.</value>
        public double Inclination { get; set; }
        /// <summary>
        /// Gets or sets the inclination rate.
        /// </summary>
        /// <value>The inclination rate.</value>
        public double InclinationRate { get; set; }
        /// <summary>
        /// Gets or sets the total.
        /// </summary>
        /// <value>The total.</value>
        public double Total { get; set; }
        /// <summary>
        /// Gets or sets the total rate.
        /// </summary>
        /// <value>The total rate.</value>
        public double TotalRate { get; set; }
        /// <summary>
        /// Gets or sets the horizontal.
        /// </summary>
        /// <value>The horizontal.</value>
        public double Horizontal { get; set; }
        /// <summary>
        /// Gets or sets the horizontal rate.
        /// </summary>
        /// <value>The horizontal rate.</value>
        public double HorizontalRate { get; set; }
        /// <summary>
        /// Gets or sets the X.
        /// </summary>
        /// <value>The X.</value>
        public double X { get; set; }
        /// <summary>
        /// Gets or sets the X rate.
        /// </summary>
        /// <value>The X rate.</value>
        public double XRate { get; set; }
        /// <summary>
        /// Gets or sets the Y.
        /// </summary>
        /// <value>The Y.</value>
        public double Y { get; set; }
        /// <summary>
        /// Gets or sets the Y rate.
        /// </summary>
        /// <value>The Y rate.</value>
        public double YRate { get; set; }
        /// <summary>
        /// Gets or sets the Z.
        /// </summary>
        /// <value>The Z.</value>
        public double Z { get; set; }
        /// <summary>
        /// Gets or sets the Z rate.
        /// </summary>
        /// <value>The Z rate.</value>
        public double ZRate { get; set; }
    }
}
