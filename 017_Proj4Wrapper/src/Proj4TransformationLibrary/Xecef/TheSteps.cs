using System.Collections.Generic;
using System.Xml.Linq;

namespace Proj4TransformationLibrary.Xecef
{
    public class EurefTables
    {
        public void AddEurefTable(XElement table)
        {
        }
    }

    public class EquationForms
    {
        public void AddEquationForms(XElement frame)
        {
        }
    }

    public class OutputData
    {
        public double[] C3 { get; set; }
        public double[] C4 { get; set; }
    }

    public class TheSteps
    {
        public TheSteps(EquationForms forms, EurefTables tables)
        {
        }

        public void SetEpochAndFrame(XElement src, XElement dst)
        {
        }

        public List<OutputData> DoTheSteps(double[] p, ref bool rototr)
        {
            return new List<OutputData>();
        }
    }
}
