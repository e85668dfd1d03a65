using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Proj4TransformationLibrary.Xecef
{
    /// <summary>
    /// One 14-parameter transformation from one frame to another (EUREF TN-1 form):
    /// T in mm, D in ppb, R in mas at the reference epoch, and their yearly rates.
    /// </summary>
    public class EurefTable
    {
        public string From { get; set; }
        public string To { get; set; }
        public double Epoch { get; set; }
        /// <summary>T1, T2, T3, D, R1, R2, R3</summary>
        public double[] Values { get; set; }
        /// <summary>dT1, dT2, dT3, dD, dR1, dR2, dR3 per year</summary>
        public double[] Rates { get; set; }
    }

    /// <summary>
    /// The ITRF/ETRF transformation tables.
    /// </summary>
    public class EurefTables
    {
        private static readonly string[] Names = { "T1", "T2", "T3", "D", "R1", "R2", "R3" };
        private readonly List<EurefTable> _tables = new List<EurefTable>();

        public List<EurefTable> Tables { get { return _tables; } }

        /// <summary>
        /// Adds a &lt;table&gt; with from, to, epoch, T1..R3 and dT1..dR3.
        /// </summary>
        public void AddEurefTable(XElement table)
        {
            EurefTable t = new EurefTable();
            t.From = Text(table, "from");
            t.To = Text(table, "to");
            t.Epoch = Number(table, "epoch");
            t.Values = new double[7];
            t.Rates = new double[7];
            // The order of Names fixes the array layout that Apply indexes: 0-2 translations, 3
            // scale, 4-6 rotations.
            for (int i = 0; i < Names.Length; i++)
            {
                t.Values[i] = Number(table, Names[i]);
                t.Rates[i] = Number(table, "d" + Names[i]);
            }
            // A table missing either frame name is dropped, so FindPath never matches a table on
            // an empty From or To.
            if (t.From.Length > 0 && t.To.Length > 0)
            {
                _tables.Add(t);
            }
        }

        internal static string Text(XElement e, string name)
        {
            XElement c = e.Element(name);
            // An absent element yields an empty string rather than null, and callers test that by
            // Length.
            return c == null ? "" : c.Value.Trim();
        }

        internal static double Number(XElement e, string name)
        {
            double v;
            // A missing or unparsable element reads as 0.0, so a table without rate elements keeps
            // its parameters constant over time. The invariant culture requires a point as the
            // decimal mark.
            return double.TryParse(Text(e, name), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
        }
    }

    /// <summary>
    /// The frames known to the transformation and the reference system and equation form of each.
    /// </summary>
    public class EquationForms
    {
        private readonly Dictionary<string, string> _frames = new Dictionary<string, string>();

        public IDictionary<string, string> Frames { get { return _frames; } }

        /// <summary>
        /// Adds a &lt;frame&gt; with name, system and equation.
        /// </summary>
        public void AddEquationForms(XElement frame)
        {
            string name = EurefTables.Text(frame, "name");
            if (name.Length > 0)
            {
                // Keys are upper-cased to match the upper-cased frame names that TheSteps looks
                // up. A repeated name overwrites the earlier entry.
                _frames[name.ToUpperInvariant()] = EurefTables.Text(frame, "equation");
            }
        }
    }
}
