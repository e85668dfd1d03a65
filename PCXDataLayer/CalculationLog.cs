using System;

namespace PCXDataLayer
{
    /// <summary>
    /// A CalculationLog is used when the presentation layer asks for the performance
    /// of a calculation.
    /// When the calculation is ready it will show a log with the important steps during
    /// the calculation
    /// </summary>
    public class CalculationLog : EventArgs
    {
        /// <summary>
        /// From the DataLayer there a Xml String with relevant information about the
        /// dataflow during the calculation
        /// </summary>
        public readonly String CalculationResult;

        /// <summary>
        /// The called Data Layer function may handle many datasets. The Nr of Items
        /// contains the total number of these items
        /// </summary>
        public readonly int NrItems;

        /// <summary>
        /// Constructor where the parameters are set
        /// </summary>
        /// <param name="XmlStruc">This parameter contains the XML string</param>
        /// <param name="Nr">This is the number of calculated items. The default value is one</param>
        public CalculationLog(String XmlStruc, int Nr = 1)
        {
            // The string is stored as given without any check, so a null or empty value reaches
            // the handlers unchanged, and because the field is readonly it cannot be replaced
            // later.
            this.CalculationResult = XmlStruc;
            // Nr is not validated, so a zero or negative count is kept exactly as passed.
            this.NrItems = Nr;
        }
    }
}
