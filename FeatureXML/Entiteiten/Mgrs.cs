/*
 * Parses a grid reference node into a code string, an integer precision and an optional four-slot
 * array of zone parameters, ignoring children it does not know.
 */
using System;
using System.Xml.Linq;

namespace FeatureXML.Entiteiten {
    public class Mgrs {

        public readonly string codeString;
        public readonly int precision;
        public readonly int[] zp;

        public Mgrs(XElement mgrsNode) {
            // These sentinels mark missing parts: an empty code, precision -1 and a null zp mean
            // the node had no CODE, PRECISION or ZONEPARAMS child.
            codeString = string.Empty;
            precision = -1;
            zp = null;
            foreach (XElement el in mgrsNode.Elements()) {
                string conditie = el.Name.ToString().ToUpper();
                switch (conditie) {
                    case "CODE":
                        codeString = el.Value;
                        break;
                    case "PRECISION":
                        // Parsed with Convert.ToInt32, so a non-integer value such as 10.5 throws.
                        precision = Convert.ToInt32(el.Value);
                        break;
                    case "ZONEPARAMS":
                        // Slots are filled by name: 0 from ZONE, 1 from CM, 2 from HEM and 3 from
                        // ZP4. Any of these that is absent stays 0.
                        zp = new int[4];
                        foreach (XElement el1 in el.Elements()) {
                            conditie = el1.Name.ToString().ToUpper();
                            switch (conditie) {
                                case "ZONE":
                                    zp[0] = Convert.ToInt32(el1.Value);
                                    break;
                                case "CM":
                                    zp[1] = Convert.ToInt32(el1.Value);
                                    break;
                                case "HEM":
                                    zp[2] = Convert.ToInt32(el1.Value);
                                    break;
                                case "ZP4":
                                    zp[3] = Convert.ToInt32(el1.Value);
                                    break;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

        }

    }

}
