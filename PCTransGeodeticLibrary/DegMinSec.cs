using System;
using System.Globalization;
using System.Linq;

namespace PCTransGeodeticLibrary
{
    /// <summary>
    /// Helper class for the parsing of values in degrees,minutes,seconds and formatting of values to degrees,minutes,seconds.
    /// <remarks>
    ///  Release history:<br />
    ///     1.0.0     initial release
    /// </remarks>
    /// </summary>
    public class DegMinSec
    {
        /// <summary>
        /// Available languages
        /// </summary>
        public enum hemLanguage { NaE, dutch, international }; 
        /// <summary>
        /// Language in use
        /// </summary>
        private hemLanguage _langInUse;
        /// <summary>
        /// Number of available decimals
        /// </summary>
        public int NrOfDecimals { get; set; }
        /// <summary>
        /// Available seperator symbol for the decimals
        /// </summary>
        public string DecimalSeparator { get; set; }

        /// <summary>
        /// Default constructor -> no hemisphere language
        /// </summary>
        public DegMinSec()
        {
            _langInUse = hemLanguage.NaE;
        }

        /// <summary>
        /// Constructor with language setting.
        /// </summary>
        /// <param name="lang">language</param>
        public DegMinSec(hemLanguage lang)
        {
            _langInUse = lang;
        }
        /// <summary>
        /// NumberFormatInfo definition
        /// </summary>
        private NumberFormatInfo nimf = new NumberFormatInfo();

        #region Parsing Functions

        /// <summary>
        /// Converts (degrees) to double.  Null values return NaN
        /// </summary>
        /// <param name="degrees">degrees string</param>
        /// <param name="hemisphere">hemisphere string</param>
        /// <returns>value in double</returns>
        public double DegToDouble(string degrees, string hemisphere)
        {
            double parsed = double.NaN;
            if (!string.IsNullOrEmpty(degrees))
            {
                nimf.NumberDecimalSeparator = (degrees.Contains(".")) ? "." : ",";
                parsed = (double)System.Convert.ToDecimal(degrees, nimf);
                if (!string.IsNullOrEmpty(hemisphere))
                {
                    if (hemisphere.Trim().ToUpper().IndexOfAny(new char[] { 'S', 'Z','W' }) == 0)
                    {
                        parsed *= -1.0;
                    }
                }
            }
            return parsed;
        }

        /// <summary>
        /// Converts (degrees,minutes) to double.  Null values return NaN
        /// </summary>
        /// <param name="degrees">degrees string</param>
        /// <param name="minutes">minutes string</param>
        /// <param name="hemisphere">hemisphere string</param>
        /// <returns>value in double</returns>
        public double DegMinToDouble(string degrees, string minutes, string hemisphere)
        {
            double parsed = double.NaN;
            if (!string.IsNullOrEmpty(degrees))
            {
                decimal degrm = 0;
                decimal minut = 0;
                nimf.NumberDecimalSeparator = (degrees.Contains(".")) ? "." : ",";
                degrm = System.Convert.ToDecimal(degrees, nimf);
                if (!string.IsNullOrEmpty(minutes))
                {
                    nimf.NumberDecimalSeparator = (minutes.Contains(".")) ? "." : ",";
                    minut = System.Convert.ToDecimal(minutes, nimf);
                    parsed = (double)(degrm < 0 ? degrm - minut/60 : degrm + minut/60);
                    if (!string.IsNullOrEmpty(hemisphere))
                    {
                        if (hemisphere.Trim().ToUpper().IndexOfAny(new char[] { 'S', 'Z','W' }) == 0)
                        {
                            parsed *= -1.0;
                        }
                    }
                }
            }
            return parsed;
        }
        
        /// <summary>
        /// Converts (degrees,minutes,seconds) to double.  Null values return NaN
        /// </summary>
        /// <remarks>
        /// When minutes are missing the value is not possible to determine.  
        /// Therefore is the result returned NaN (Not A Number is not a number)
        /// </remarks>
        /// <param name="degrees">degrees string</param>
        /// <param name="minutes">minutes string</param>
        /// <param name="seconds">seconds string</param>
        /// <param name="hemisphere">hemisphere string</param>
        /// <returns>value in double</returns>
        public double DegMinSecToDouble(string degrees, string minutes, string seconds, string hemisphere)
        {
            double parsed = double.NaN;
            if (!string.IsNullOrEmpty(degrees))
            {
                decimal degrm = 0;
                decimal minut = 0;
                decimal second = 0;
                nimf.NumberDecimalSeparator = (degrees.Contains(".")) ? "." : ",";
                degrm = System.Convert.ToDecimal(degrees, nimf);
                if (!string.IsNullOrEmpty(minutes))
                {
                    nimf.NumberDecimalSeparator = (minutes.Contains(".")) ? "." : ",";
                    minut = System.Convert.ToDecimal(minutes, nimf);
                    if (!string.IsNullOrEmpty(seconds))
                    {
                        nimf.NumberDecimalSeparator = (seconds.Contains(".")) ? "." : ",";
                        second = System.Convert.ToDecimal(seconds, nimf);
                    }
                    parsed = (double)(degrm < 0 ? degrm - minut/60 - second/3600 : degrm + minut/60 + second/3600);
                    if (!string.IsNullOrEmpty(hemisphere))
                    {
                        if (hemisphere.Trim().ToUpper().IndexOfAny(new char[] { 'S', 'Z','W' }) == 0)
                        {
                            parsed *= -1.0;
                        }
                    }
                }
            }
            return parsed;
        }

        #endregion 
        #region Format Functions

        /// <summary>
        /// Converts value (in double) to string containing degrees, minutes, seconds and the hemisphere.
        /// </summary>
        /// <param name="GeoValue">value in double</param>
        /// <param name="Latitude">hemisphere: true is latitude, false is longitude</param>
        /// <param name="degrees">degrees string</param>
        /// <param name="minutes">minutes string</param>
        /// <param name="seconds">seconds string</param>
        /// <param name="hemisphere">hemisphere string</param>
        public void DegMinSecStrings(double GeoValue, bool Latitude, ref string degrees, ref string minutes, ref string seconds, ref string hemisphere)
        {
            degrees = string.Empty;
            minutes = string.Empty;
            seconds = string.Empty;
            hemisphere = string.Empty;
            if (!double.IsNaN(GeoValue))
            {
                nimf.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                nimf.NumberDecimalDigits = 10; // Max aantal decimalen
                if (!string.IsNullOrEmpty(DecimalSeparator))
                {
                    nimf.NumberDecimalSeparator = DecimalSeparator;
                }
                if (NrOfDecimals > 0 && NrOfDecimals <16)
                {
                    nimf.NumberDecimalDigits = NrOfDecimals;
                }
                if (_langInUse != hemLanguage.NaE)
                {
                    hemisphere = DoHem(GeoValue <0,Latitude);
                }
                double tmp = Math.Abs(GeoValue);
                int deg =  (int)Math.Floor(tmp);  
                double  min = Math.Abs(Math.Floor((tmp - deg)* 60));
                double sec = Math.Abs((((tmp - deg) * 60) - min) * 60);
                
                if (sec > Tolerance(nimf.NumberDecimalDigits))
                {
                    sec = 0.0;
                    min ++;
                }
                if (min - Tolerance(nimf.NumberDecimalDigits) >= 0.0)
                {
                    min = 0.0;
                    deg++;
                }
                int minint = (int)min;
                degrees = String.Format("{0}",deg);
                minutes = String.Format("{0}", minint);
                seconds = String.Format(sec.ToString("F", nimf));
            }
        }

        /// <summary>
        /// Converts value (in double) to string containing degrees, minutes and the hemisphere.
        /// </summary>
        /// <param name="GeoValue">value in double</param>
        /// <param name="Latitude">hemisphere: true is latitude, false is longitude</param>
        /// <param name="degrees">degrees string</param>
        /// <param name="minutes">minutes string</param>
        /// <param name="hemisphere">hemisphere string</param>
        public void DegMinStrings(double GeoValue, bool Latitude, out string degrees, out string minutes, out string hemisphere)
        {
            degrees = string.Empty;
            minutes = string.Empty;
            hemisphere = string.Empty;
            if (!double.IsNaN(GeoValue))
            {
                nimf.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                nimf.NumberDecimalDigits = 10; // Max aantal decimalen
                if (!string.IsNullOrEmpty(DecimalSeparator))
                {
                    nimf.NumberDecimalSeparator = DecimalSeparator;
                }
                if (NrOfDecimals > 0 && NrOfDecimals < 16)
                {
                    nimf.NumberDecimalDigits = NrOfDecimals;
                }
                if (_langInUse != hemLanguage.NaE)
                {
                    hemisphere = DoHem(GeoValue < 0, Latitude);
                }
                double tmp = Math.Abs(GeoValue);
                int deg = (int)Math.Floor(tmp);
                double min = Math.Abs(((tmp - deg) * 60));
                if (min - Tolerance(nimf.NumberDecimalDigits) >= 0.0)
                {
                    min = 0.0;
                    deg++;
                }
                degrees = String.Format("{0}", deg);
                minutes = String.Format(min.ToString("F", nimf));
            }
        }

        /// <summary>
        /// Converts value (in double) to string containing degrees and the hemisphere.
        /// </summary>
        /// <param name="GeoValue">value in double</param>
        /// <param name="Latitude">hemisphere: true is latitude, false is longitude</param>
        /// <param name="degrees">degrees string</param>
        /// <param name="hemisphere">hemisphere string</param>
        public void DegStrings(double GeoValue, bool Latitude, ref string degrees, ref string hemisphere)
        {
            degrees = string.Empty;
            hemisphere = string.Empty;
            if (!double.IsNaN(GeoValue))
            {
                nimf.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                nimf.NumberDecimalDigits = 10; // Max aantal decimalen
                if (!string.IsNullOrEmpty(DecimalSeparator))
                {
                    nimf.NumberDecimalSeparator = DecimalSeparator;
                }
                if (NrOfDecimals > 0 && NrOfDecimals < 16)
                {
                    nimf.NumberDecimalDigits = NrOfDecimals;
                }
                if (_langInUse != hemLanguage.NaE)
                {
                    hemisphere = DoHem(GeoValue < 0, Latitude);
                }
                double tmp = Math.Abs(GeoValue);
                degrees = String.Format(tmp.ToString("F", nimf));
            }
        }
        /// <summary>
        /// To prevent rounding 59.99999999999999999 to 60.000 and other stupid stuff
        /// </summary>
        private double Tolerance(int numberofdigits)
        {
            double tolerance = 59;
            if (numberofdigits > 0)
            {
                double addme = 9;
                for (int i = 1; i < numberofdigits; i++)
                {
                    addme = addme * 10 + 9;
                }
                tolerance = tolerance + Math.Pow(10, (-numberofdigits)) * addme;
            }
            return tolerance;
        }
        /// <summary>
        /// string containing the name of the hemisphere
        /// </summary>
        /// <param name="negative">true: result must be on the negative side of the equator, false is oposite</param>
        /// <param name="lat">latitude (true) or longitude (false)</param>
        /// <returns>string containing name of the hemisphere</returns>
        private string DoHem(bool negative, bool lat)
        {
            string hemi = string.Empty;
            switch (_langInUse)
            {
                case hemLanguage.dutch:
                    if (lat & negative)
                    {
                        hemi = "Z";
                    }
                    if (lat && !negative)
                    {
                        hemi = "N";
                    }
                    if (!lat && !negative)
                    {
                        hemi = "O";
                    }
                    if (!lat & negative)
                    {
                        hemi = "W";
                    }
                    break;
                case hemLanguage.international:
                    if (lat & negative)
                    {
                        hemi = "S";
                    }
                    if (lat && !negative)
                    {
                        hemi = "N";
                    }
                    if (!lat && !negative)
                    {
                        hemi = "E";
                    }
                    if (!lat & negative)
                    {
                        hemi = "W";
                    }
                    break;
                default:
                    break;
            }
            return hemi;
        }
        #endregion
    }
}
