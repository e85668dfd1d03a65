/*
 * Holds an ellipsoid's semi-major axis, flattening and name, with NaN marking an axis or
 * flattening that has not been set.
 */
using PCXModules.ModuleData;

namespace PCXModules.ModuleView
{
    public class AxisAndFlattening
    {
        public double Axis { get; set; }
        public double Flattening { get; set; }

        public string Ellips { get; set; }

        public AxisAndFlattening()
        {
            Axis = double.NaN;
            Flattening = double.NaN;
            Ellips = string.Empty;
        }

        /// <summary>
        /// True once Axis holds a number; the setter ignores any value written to it.
        /// </summary>
        public bool AxisIsOK
        {
            get { if (double.IsNaN(this.Axis)){ return false;  }else{ return true;  } }
            set { }
        }

        public bool FlatIsOK
        {
            get { if (double.IsNaN(this.Flattening)) { return false; } else { return true; } }
            set { }
        }
    }
}
