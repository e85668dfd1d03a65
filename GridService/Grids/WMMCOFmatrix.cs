using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GridService.Grids
{
    /// <summary>
    /// Reads the coefficients of a WMM model file (WMM*.xml): one voi per line of the WMM.COF file,
    /// &lt;voi&gt;&lt;index/&gt;&lt;n/&gt;&lt;m/&gt;&lt;g/&gt;&lt;h/&gt;&lt;gdot/&gt;&lt;hdot/&gt;&lt;/voi&gt;.
    /// </summary>
    public class WMMCOFmatrix
    {
        public WMMCOFmatrix() { }

        /// <summary>
        /// Returns g, h, gdot and hdot, each 91 long (n up to 12), at index n(n+1)/2+m (index 0 unused).
        /// </summary>
        public List<double> GetData(string WMMFilePath)
        {
            NumberFormatInfo provider = new CultureInfo("en-US", false).NumberFormat;
            XElement vois = XDocument.Load(WMMFilePath).Element("matrix").Element("vois");
            const int nMax = 12; // the WMM is of degree and order 12; absent lines stay 0
            // 13 × 14 / 2 = 91 slots per block. The g, h, gdot and hdot blocks start at 0, 91, 182
            // and 273, for 364 values in all.
            int nterms = (nMax + 1) * (nMax + 2) / 2;
            double[] coefficients = new double[4 * nterms];
            foreach (XElement voi in vois.Elements("voi"))
            {
                int n = Convert.ToInt32(voi.Element("n").Value);
                int m = Convert.ToInt32(voi.Element("m").Value);
                // n 12, m 12 gives 90, the last slot; a larger n or m spills into the next block
                // or past the array. The index element is not read, and a repeated (n, m) keeps
                // the last line.
                int index = n * (n + 1) / 2 + m;
                coefficients[index] = Convert.ToDouble(voi.Element("g").Value, provider);
                coefficients[index + nterms] = Convert.ToDouble(voi.Element("h").Value, provider);
                coefficients[index + 2 * nterms] = Convert.ToDouble(voi.Element("gdot").Value, provider);
                coefficients[index + 3 * nterms] = Convert.ToDouble(voi.Element("hdot").Value, provider);
            }
            return coefficients.ToList();
        }
    }
}
