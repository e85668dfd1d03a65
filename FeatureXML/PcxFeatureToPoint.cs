/*
 * Wraps one PCXFeature element and reads its ID, point values and remark for output. The
 * constructor keeps every featureset child. Each accessor then builds a FeatureSet per child, and
 * the last child that defines a point supplies the values, so values that are not found stay NaN.
 * Nothing is cached, so each call reads the XML again.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using FeatureXML.Entiteiten;
using PCTransGeodeticLibrary;

namespace FeatureXML
{
    public class PcxFeatureToPoint
    {
        private List<XElement> _FeatureSets;
        private string _FeatureID;
        private string _remark;

        public PcxFeatureToPoint(XElement PcxFeature)
        {
            _FeatureSets = new List<XElement>();

            // An element with no children gets the ID "NaF" and no feature sets, so every accessor
            // returns its NaN or null default.
            if (PcxFeature.HasElements)
            {
                _FeatureID = PcxFeature.Element("featureID").Value;

                foreach (var feature in PcxFeature.Elements("featureset"))
                {
                    _FeatureSets.Add(feature);
                }
            }
            else
            {
                _FeatureID = "NaF";
            }
        }

        public string FeatureID()
        {
            return (_FeatureID);
        }

        /// <summary>
        /// Returns latitude, longitude and height: PY comes first and PX second.
        /// </summary>
        public double[] LatLon()
        {
            var retval = new double[3]{double.NaN, double.NaN, double.NaN};

            foreach (var featureSet in _FeatureSets)
            {
                var fset = new FeatureSet(featureSet);
                var point = fset.DefinedPoint();
                if (point != null)
                {
                    retval[0] = point.PY;
                    retval[1] = point.PX;
                    retval[2] = point.PZ;
                }
            }
                
            return (retval);
        }

        /// <summary>
        /// Returns PX, PY and a height. For rdnap points, nap replaces the height with the NAP
        /// height and msl with the MSL height; msl is applied after nap, so it wins when both are
        /// set.
        /// </summary>
        public double[] XYZ(bool nap, bool msl, out bool NAPHOutOfGrid)
        {
            NAPHOutOfGrid = false;
            var retval = new double[3] { double.NaN, double.NaN, double.NaN };
            foreach (var featureSet in _FeatureSets)
            {
                var fset = new FeatureSet(featureSet);

                var point = fset.DefinedPoint();

                if (point != null)
                {
                    retval[0] = point.PX;
                    retval[1] = point.PY;
                    retval[2] = point.PZ;

                    if (point.type.CompareTo("rdnap") == 0)
                    {
                        if (nap)
                        {
                            // A NAP height of -999 or NaN keeps PZ as the height and sets the
                            // out-of-grid flag; a remark of "pog" sets the flag as well.
                            if ((point.Hnap == -999) || (double.IsNaN(point.Hnap)))
                            {
                                NAPHOutOfGrid = true;
                            }
                            else
                            {
                                retval[2] = point.Hnap;
                            }

                            if (fset.Remark.Equals("pog"))
                            {
                                NAPHOutOfGrid = true;
                            }
                        }

                        if (msl)
                            retval[2] = point.Hmsl;
                    }
                }
            }

            return (retval);
        }

        /// <summary>
        /// Returns position PX, PY, PZ followed by Vx, Vy, Vz, all NaN when no point is defined.
        /// </summary>
        public double[] ECEF()
        {
            var retval = new double[6] { double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN };
            foreach (var featureSet in _FeatureSets)
            {
                var fset = new FeatureSet(featureSet);

                var point = fset.DefinedPoint();

                if (point != null)
                {
                    retval[0] = point.PX;
                    retval[1] = point.PY;
                    retval[2] = point.PZ;
                    retval[3] = point.Vx;
                    retval[4] = point.Vy;
                    retval[5] = point.Vz;
                }
            }

            return (retval);
        }
        /// <summary>
        /// Returns the remark of the last feature set, or null when there are none.
        /// </summary>
        public string Remark()
        {
            foreach (var featureSet in _FeatureSets)
            {
                var fset = new FeatureSet(featureSet);
                _remark = fset.Remark;
            }

            return (_remark);
        }
    }
}
