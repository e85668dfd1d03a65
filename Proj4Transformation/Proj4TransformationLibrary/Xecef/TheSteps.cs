using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Proj4TransformationLibrary.Xecef
{
    /// <summary>
    /// The result of one step: C3 the position X, Y, Z (m), C4 the velocity VX, VY, VZ (m/yr).
    /// The closing entry of a run without a frame change holds position and velocity together in C4.
    /// </summary>
    public class OutputData
    {
        public string Step { get; set; }
        public IEnumerable<double> C3 { get; set; }
        public double[] C4 { get; set; }
    }

    /// <summary>
    /// ITRF/ETRF frame and epoch transformation of a position with its velocity:
    /// source frame to ITRF2014 at the source epoch, along the velocity to the target epoch,
    /// ITRF2014 to the target frame. Each frame change applies a 14-parameter table (EUREF TN-1):
    /// X' = X + T(t) + D(t) X + R(t) X, V' = V + dT + dD X + dR X, P(t) = P(t0) + dP (t - t0).
    /// </summary>
    public class TheSteps
    {
        private const string Pivot = "ITRF2014";
        /// <summary>
        /// 1 mas = pi / 648,000,000 rad, which is about 4.848e-9 rad.
        /// </summary>
        private const double MasToRad = Math.PI / (180.0 * 3600.0 * 1000.0);
        private readonly EquationForms _forms;
        private readonly EurefTables _tables;
        private string _srcFrame;
        private string _dstFrame;
        private double _srcEpoch;
        private double _dstEpoch;

        public TheSteps(EquationForms forms, EurefTables tables)
        {
            _forms = forms;
            _tables = tables;
        }

        /// <summary>
        /// Reads &lt;CRSecef&gt;&lt;frame&gt;..&lt;/frame&gt;&lt;epoch&gt;..&lt;/epoch&gt;&lt;/CRSecef&gt; of source and target.
        /// </summary>
        public void SetEpochAndFrame(XElement src, XElement dst)
        {
            _srcFrame = EurefTables.Text(src, "frame").ToUpperInvariant();
            _dstFrame = EurefTables.Text(dst, "frame").ToUpperInvariant();
            _srcEpoch = Epoch(src);
            _dstEpoch = Epoch(dst);
        }

        private static double Epoch(XElement e)
        {
            // Unlike table numbers, an epoch may use a comma. A missing or bad epoch becomes NaN
            // and ends the run as "unknown frame or epoch".
            string s = EurefTables.Text(e, "epoch").Replace(',', '.');
            double v;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : double.NaN;
        }

        /// <param name="p">X, Y, Z (m) and VX, VY, VZ (m/yr); missing velocities count as 0</param>
        /// <param name="rototr">set true when a frame change (rotation and translation) was applied</param>
        public List<OutputData> DoTheSteps(double[] p, ref bool rototr)
        {
            List<OutputData> outputs = new List<OutputData>();
            double[] x = new double[3];
            double[] v = new double[3];
            for (int i = 0; i < 3; i++)
            {
                // With fewer than three values the missing coordinates are NaN. Missing velocities
                // are 0, so the epoch step then leaves the position unchanged.
                x[i] = p.Length > i ? p[i] : double.NaN;
                v[i] = p.Length > i + 3 ? p[i + 3] : 0.0;
            }
            outputs.Add(Output("input " + _srcFrame, x, v));

            List<Tuple<EurefTable, bool>> toPivot = FindPath(_srcFrame, Pivot);
            List<Tuple<EurefTable, bool>> fromPivot = FindPath(Pivot, _dstFrame);
            if (!_forms.Frames.ContainsKey(_srcFrame) || !_forms.Frames.ContainsKey(_dstFrame) || toPivot == null || fromPivot == null
                || double.IsNaN(_srcEpoch) || double.IsNaN(_dstEpoch))
            {
                double[] nan = { double.NaN, double.NaN, double.NaN };
                outputs.Add(Output("unknown frame or epoch", nan, nan));
                // On failure the last entry holds NaN in both C3 and C4, and rototr is true.
                rototr = true;
                return outputs;
            }

            // When the frames are equal, no table is applied and only the epoch shift runs.
            if (_srcFrame != _dstFrame)
            {
                foreach (Tuple<EurefTable, bool> step in toPivot)
                {
                    // Source-side tables are evaluated at the source epoch and target-side tables
                    // at the target epoch, because the epoch shift between them happens in
                    // ITRF2014.
                    Apply(step.Item1, step.Item2, _srcEpoch, x, v);
                    outputs.Add(Output(StepName(step), x, v));
                }
            }
            if (_srcEpoch != _dstEpoch)
            {
                for (int i = 0; i < 3; i++)
                {
                    // This is a linear shift along the velocity. For example, 0.02 m/yr from
                    // 2010.0 to 2020.0 moves the coordinate by 0.2 m.
                    x[i] += v[i] * (_dstEpoch - _srcEpoch);
                }
                outputs.Add(Output("epoch " + _dstEpoch.ToString(CultureInfo.InvariantCulture), x, v));
            }
            if (_srcFrame != _dstFrame)
            {
                foreach (Tuple<EurefTable, bool> step in fromPivot)
                {
                    Apply(step.Item1, step.Item2, _dstEpoch, x, v);
                    outputs.Add(Output(StepName(step), x, v));
                }
                rototr = true;
            }
            else
            {
                // A same-frame run ends with C4 holding X, Y, Z, VX, VY, VZ together.
                outputs.Add(new OutputData { Step = "result", C3 = (double[])x.Clone(), C4 = x.Concat(v).ToArray() });
                rototr = false;
            }
            return outputs;
        }

        private static string StepName(Tuple<EurefTable, bool> step)
        {
            // An inverse step is named in its travel direction, To -> From.
            return step.Item2 ? step.Item1.From + " -> " + step.Item1.To : step.Item1.To + " -> " + step.Item1.From;
        }

        private static OutputData Output(string step, double[] x, double[] v)
        {
            // The arrays are cloned because Apply and the epoch step update x and v in place
            // afterwards.
            return new OutputData { Step = step, C3 = (double[])x.Clone(), C4 = (double[])v.Clone() };
        }

        /// <summary>
        /// Shortest chain of tables (forward or inverse) from one frame to another.
        /// </summary>
        private List<Tuple<EurefTable, bool>> FindPath(string from, string to)
        {
            Dictionary<string, List<Tuple<EurefTable, bool>>> reached = new Dictionary<string, List<Tuple<EurefTable, bool>>>();
            reached[from] = new List<Tuple<EurefTable, bool>>();
            Queue<string> queue = new Queue<string>();
            queue.Enqueue(from);
            while (queue.Count > 0)
            {
                string frame = queue.Dequeue();
                // Breadth-first search returns a chain with the fewest tables. When from equals
                // to, the result is an empty list.
                if (frame == to)
                {
                    return reached[frame];
                }
                foreach (EurefTable t in _tables.Tables)
                {
                    string next = null;
                    bool forward = false;
                    // Table names are upper-cased here, so from and to must already be upper-case
                    // to match.
                    if (t.From.ToUpperInvariant() == frame)
                    {
                        next = t.To.ToUpperInvariant();
                        forward = true;
                    }
                    else if (t.To.ToUpperInvariant() == frame)
                    {
                        next = t.From.ToUpperInvariant();
                    }
                    // reached doubles as the visited set. Among equally short chains, the table
                    // that comes first in list order wins.
                    if (next != null && !reached.ContainsKey(next))
                    {
                        // Each path is a copy of its parent's path plus this table, so sibling
                        // paths never share a list.
                        reached[next] = new List<Tuple<EurefTable, bool>>(reached[frame]) { Tuple.Create(t, forward) };
                        queue.Enqueue(next);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// X' = X + T + D X + R X at epoch t; the inverse step uses the negated parameters.
        /// </summary>
        private static void Apply(EurefTable t, bool forward, double epoch, double[] x, double[] v)
        {
            // Negating every parameter inverts the transformation only to first order in these
            // small quantities.
            double sign = forward ? 1.0 : -1.0;
            double dt = epoch - t.Epoch;
            double[] P = new double[7];
            double[] R = new double[7];
            for (int i = 0; i < 7; i++)
            {
                // Unit conversion: mm to m (1e-3), ppb to a factor (1e-9), mas to rad. For
                // example, T1 = 2.0 mm with a rate of 0.1 mm/yr at dt = 10 yr gives P[0] = 3.0e-3
                // m.
                double unit = i < 3 ? 1e-3 : (i == 3 ? 1e-9 : MasToRad);
                P[i] = sign * (t.Values[i] + t.Rates[i] * dt) * unit;
                R[i] = sign * t.Rates[i] * unit;
            }
            double[] xn = new double[3];
            double[] vn = new double[3];
            // Each row reads the old x, and results go to xn, so no row sees a coordinate already
            // updated by another row.
            xn[0] = x[0] + P[0] + P[3] * x[0] - P[6] * x[1] + P[5] * x[2];
            xn[1] = x[1] + P[1] + P[6] * x[0] + P[3] * x[1] - P[4] * x[2];
            xn[2] = x[2] + P[2] - P[5] * x[0] + P[4] * x[1] + P[3] * x[2];
            // The velocity terms use the position before this step, because x is overwritten only
            // after both blocks.
            vn[0] = v[0] + R[0] + R[3] * x[0] - R[6] * x[1] + R[5] * x[2];
            vn[1] = v[1] + R[1] + R[6] * x[0] + R[3] * x[1] - R[4] * x[2];
            vn[2] = v[2] + R[2] - R[5] * x[0] + R[4] * x[1] + R[3] * x[2];
            Array.Copy(xn, x, 3);
            Array.Copy(vn, v, 3);
        }
    }
}
