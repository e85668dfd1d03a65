/*
 * Loads MGRS-coded point features into MG entries and keeps each step's CRS definition as an XML
 * element rather than as text. The constructor handles one or two steps and reads features only on
 * the first pass. ChangeToUpsOrNot and ChangeToUpsOrNotM each pick one of the four stored CRS
 * elements and copy it. They then rewrite the copy's Proj4 parameters through
 * ProjectionParamsForCRS from zone values and return the copy's XML text.
 */
using System;
using System.Collections.Generic;

using FeatureXML.Entiteiten;
using System.Xml.Linq;

namespace FeatureXML.Lists
{
    public class ListMG
    {
        public List<MG> MGS;
        public readonly XElement FromCRS_S1;
        public readonly XElement ToCRS_S1;
        public readonly XElement FromCRS_S2;
        public readonly XElement ToCRS_S2;
        public readonly String ellipsname;
        public ListMG(DataInfo DI)
        {
            MGS = new List<MG>();
            int steps = DI.StepNodes.Count;
            switch (steps)
            {
                case 1:
                    {
                        FromToInfo CRSs = new FromToInfo(DI, true);
                        // The ellipsoid name comes from the same FromToInfo that supplies the
                        // step's CRS elements.
                        ellipsname = CRSs.ellipsnameformgrs;
                        FromCRS_S1 = CRSs.CRSsrc;
                        ToCRS_S1 = CRSs.CRStgt;
                        foreach (XElement fi in DI.InputFeatures())
                        {
                            MGS.Add(new MG(fi));
                        }

                        break;
                    }
                case 2:
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            FromToInfo CRSs = new FromToInfo(DI, true);
                            // ellipsname is read from the object built at the top of each pass,
                            // before SetStep. On the second pass it is therefore taken before the
                            // switch to step 1.
                            ellipsname = CRSs.ellipsnameformgrs;
                            if (i == 0)
                            {
                                FromCRS_S1 = CRSs.CRSsrc;
                                ToCRS_S1 = CRSs.CRStgt;
                                foreach (XElement fi in DI.InputFeatures())
                                {
                                    MGS.Add(new MG(fi));
                                }
                            }
                            else
                            {
                                DI.SetStep(i);
                                CRSs = new FromToInfo(DI, true);
                                FromCRS_S2 = CRSs.CRSsrc;
                                ToCRS_S2 = CRSs.CRStgt;
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// CRS selects the stored element: 1 is source step 1, 2 is target step 1, 3 is source step
        /// 2 and 4 is target step 2. The XElement copy constructor makes a deep copy, so the edits
        /// below never reach the stored fields.
        /// </summary>
        public String ChangeToUpsOrNot(int[] zoneparams, int CRS)
        {
            XElement SendBackCRS = null;
            // If the selected field is null, as for 3 or 4 in a one-step job, the copy throws
            // ArgumentNullException. A CRS outside 1–4 leaves SendBackCRS null, and the element
            // access in ProjectionParamsForCRS then throws NullReferenceException.
            switch (CRS)
            {
                case 1:
                    {
                        SendBackCRS = new XElement(FromCRS_S1);
                        break;
                    }
                case 2:
                    {
                        SendBackCRS = new XElement(ToCRS_S1);
                        break;
                    }
                case 3:
                    {
                        SendBackCRS = new XElement(FromCRS_S2);
                        break;
                    }
                case 4:
                    {
                        SendBackCRS = new XElement(ToCRS_S2);
                        break;
                    }
            }
            ProjectionParamsForCRS(zoneparams, SendBackCRS);
            return SendBackCRS.ToString();
        }
        public String ChangeToUpsOrNotM(double[] MGRSdata, int CRS)
        {
            XElement SendBackCRS = null;
            switch (CRS)
            {
                case 1:
                    {
                        SendBackCRS = new XElement(FromCRS_S1);
                        break;
                    }
                case 2:
                    {
                        SendBackCRS = new XElement(ToCRS_S1);
                        break;
                    }
                case 3:
                    {
                        SendBackCRS = new XElement(FromCRS_S2);
                        break;
                    }
                case 4:
                    {
                        SendBackCRS = new XElement(ToCRS_S2);
                        break;
                    }
            }
            // Maps the MGRS data into the zone-parameter layout used by ChangeToUpsOrNot. Index 3
            // is MGRSdata[0] truncated; index 2 is 10 when MGRSdata[5] is negative and -1
            // otherwise; index 1 is MGRSdata[4]. MGRSdata needs at least six entries. For example,
            // {0, _, _, _, 31, -20} gives [1] = 31, [2] = 10 and [3] = 0, so lon_0 becomes "31"
            // and y_0 "10000000.0".
            int[] zoneparams = new int[MGRSdata.Length];
            zoneparams[3] = (int)MGRSdata[0];

            if (MGRSdata[5] < 0)
            { zoneparams[2] = 10; }
            else { zoneparams[2] = -1; }

            zoneparams[1] = (int)MGRSdata[4];

            ProjectionParamsForCRS(zoneparams, SendBackCRS);
            return SendBackCRS.ToString();
        }
        /// <summary>
        /// zoneparams[2] == 10 sets the south flag, and a nonzero zoneparams[3] selects the
        /// stereographic branch. The element must already hold a Proj4type child and a Proj4params
        /// child with the named parameter children, or the assignments throw
        /// NullReferenceException.
        /// </summary>
        private void ProjectionParamsForCRS(int[] zoneparams, XElement CRSToChange) {
            Boolean south = zoneparams[2] == 10 ? true : false;

            if (zoneparams[3] != 0)
            {
                Double left = 90.0;
                Double right = 0.0;
                XElement Params = CRSToChange.Element("Proj4params");
                Params.Element("x_0").Value = "2000000.0";
                Params.Element("y_0").Value = "2000000.0";
                Params.Element("k").Value = "0.994"; 
                if (south)
                {
                    left = left * -1;
                    Params.Element("y_0").Value = "2000000.0"; 
                }
                // lat_ts is inserted as a new first child rather than replacing an existing one.
                // With south set, lat_ts and lat_0 become "-90" and lon_0 "0"; otherwise both are
                // "90".
                Params.AddFirst(new XElement("lat_ts", left.ToString()));
                Params.Element("lat_0").Value = left.ToString();
                Params.Element("lon_0").Value = right.ToString();
                    
                // Switches the projection type to "stere" and returns, so the lon_0 and y_0
                // rewrite below is skipped.
                CRSToChange.Element("Proj4type").Value = "stere";
                return;
            }

            // Otherwise lon_0 receives zoneparams[1] exactly as given, so 31 becomes "31". y_0 is
            // "10000000.0" when south is set and "0.0" otherwise.
            CRSToChange.Element("Proj4params").Element("lon_0").Value = zoneparams[1].ToString();
            CRSToChange.Element("Proj4params").Element("y_0").Value = south ? "10000000.0" : "0.0";
        }
    }

    public class MG
    {
        public readonly Point point;
        public readonly String MGRScode;
        public readonly int Precision;
        public readonly int[] zoneparams;
        public readonly String trxID;
        public readonly String remark;
        public MG(XElement cpFeatureSet)
        {
            FeatureSet fs = new FeatureSet(cpFeatureSet.Element("featureset"));
            trxID = cpFeatureSet.Element("featureID").Value;

            point = fs.DefinedPoint();
            Mgrs mgrs = fs.DefinedMgrsCode();
            // Without an MGRS code, MGRScode and zoneparams stay null and Precision stays 0.
            // zoneparams also stays null when the code carries no zone parameters.
            if (mgrs != null)
            {
                MGRScode = mgrs.codeString;
                Precision = mgrs.precision;
                if (mgrs.zp != null)
                {
                    zoneparams = mgrs.zp;
                }
            }

            if (!String.IsNullOrEmpty(fs.Remark)) { remark = fs.Remark; }
        }

    }
}
