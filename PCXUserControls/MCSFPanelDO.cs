namespace PCXUserControls
{
    /// <summary>
    /// Class containing the values for the MCSFPanel.
    /// </summary>
    public class MCSFPanelDO
    {
        /// <summary>
        /// Scale factor.
        /// </summary>
        /// <value>Scale factor.</value>
        public double Sf { get; set; }
        /// <summary>
        /// Meridian convergence in decimal degrees.
        /// </summary>
        /// <value>Meridian convergence in decimal degrees.</value>
        public double Mc { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MCSFPanelDO"/> class.
        /// </summary>
        public MCSFPanelDO()
        {
        }
    }
}
