/*
 * Wraps a raw RD array of at least four values, taking index 3 as status and starting both heights
 * as NaN. PointInArray rebuilds the six-value RD layout from it.
 */
namespace FeatureXML.Entiteiten {
    public class RDnap {
        public readonly double[] point;
        public double NAPHeight { get; set; }
        public double MSLHeight { get; set; }
        public double status { get; set; }

        public RDnap(double[] rawrdpoint) {
            this.point = rawrdpoint;
            NAPHeight = double.NaN;
            MSLHeight = double.NaN;
            status = rawrdpoint[3];
        }
        public double[] PointInArray() {
            double[] tmp = { this.point[0], this.point[1], this.point[2], NAPHeight, MSLHeight, status };
            return tmp;
        }
    }

}
