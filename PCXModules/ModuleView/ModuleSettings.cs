/*
 * Stores projection parameters, and the constructor sets every one of them to NaN. Each of the
 * three setters takes a three-element array and writes it into its own subset of the properties,
 * so any property that setter does not name keeps its previous value. An array of any other length
 * is ignored and nothing changes.
 */
using System;
using PCXLibrary;

namespace PCXModules.ModuleView
{
    public class McSfParameters
    {
        public double CMLambda { get; set; }
        public double ScaleFactor { get; set; }
        public double FalseEasting { get; set; }

        public double Phi_Origin { get; set; }
        public double Lam_Origin { get; set; }

        public McSfParameters()
        {
            setToDefault();
        }

        public void setMcSfParameters(double[] parameters)
        {
            if (parameters.Length == 3)
            {
                CMLambda = parameters[0];
                ScaleFactor = parameters[1];
                FalseEasting = parameters[2];
            }
        }

        public void setMcSfParametersStereo(double[] parameters)
        {
            if (parameters.Length == 3)
            {
                Phi_Origin = parameters[0];
                Lam_Origin = parameters[1];
                ScaleFactor = parameters[2];
            }
        }

        /// <summary>
        /// Element order: [0] Phi_Origin, [1] Lam_Origin, [2] CMLambda; ScaleFactor and
        /// FalseEasting are left untouched.
        /// </summary>
        public void setMcSfParametersLambert(double[] parameters)
        {
            if (parameters.Length == 3)
            {
                Phi_Origin = parameters[0];
                Lam_Origin = parameters[1];
                CMLambda = parameters[2];
            }
        }

        private void setToDefault()
        {
            CMLambda = Double.NaN;
            ScaleFactor = Double.NaN;
            FalseEasting = Double.NaN;

            Phi_Origin = Double.NaN;
            Lam_Origin = Double.NaN;
            }
    }
}
