/*
 * Converts points between WGS84 or ETRS89 latitude/longitude with ellipsoidal height and RD x/y
 * with NAP height, and returns every result as a list of strings. Each public method checks its
 * text inputs with the Check helpers and parses them into a numeric point. It then hands that
 * point to HDToRD18 or RDNap18ToHD. Those two helpers build CRS definition strings through
 * TransformationParameters and chain Proj4Transformation.Transform calls with GridService lookups.
 * Nothing is kept between calls, because every method creates its own library objects. Input that
 * fails a check yields a one-item list holding an XML-like error string.
 */
using System;
using System.Collections.Generic;
using System.Linq;




namespace RDNap18Projection
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of calls in any order.
    /// </summary>
    public class RDNap18Projection : IRDNap18Projection 
    {
        #region  ---------- Public functions  -------------

        /// <summary>
        /// Items 0 to 2 of each list must be degrees, minutes and seconds. The result is the
        /// latitude and longitude strings from DegStrings followed by HDToRD18's list, or only the
        /// error item.
        /// </summary>
        public List<string> FromWGS84InDMSToRDNap18(List<string> Latitude, List<string> Longitude, string WGS84Height)
        {
            List<string> inpCoordsAndOutPutValue=new List<string>();

            // Enumerable.All returns true for an empty list. A list shorter than three items
            // therefore passes this check and throws later, at the Latitude[n] or Longitude[n]
            // indexing.
            if (CheckInputStringsAreValidNumber(Latitude) && CheckInputStringsAreValidNumber(Longitude) && CheckInputStringIsValidNumber(WGS84Height))
            {

                // The same nf later formats every number that HDToRD18 returns, and its separator
                // is copied from the height text. A height of "43,5" therefore makes x and y come
                // back with commas.
                System.Globalization.NumberFormatInfo nf = new System.Globalization.NumberFormatInfo();
                nf.NumberDecimalDigits = 4;

                PCTransGeodeticLibrary.DegMinSec deg = new PCTransGeodeticLibrary.DegMinSec();
                // Bereken omrekeningen.
                double Lat = deg.DegMinSecToDouble(Latitude[0], Latitude[1], Latitude[2], "N");
                // The hemisphere letters are fixed as "N" and "E". The input lists carry no
                // hemisphere of their own.
                double Lon = deg.DegMinSecToDouble(Longitude[0], Longitude[1], Longitude[2], "E");
                // SWITCH FROM , AND . depending on input 
                if (WGS84Height.Contains(","))
                    nf.NumberDecimalSeparator = ",";
                else
                    nf.NumberDecimalSeparator = ".";
                // The separator rule matches the one used in CheckInputStringIsValidNumber, so a
                // height that passed the check parses here: "12,5" and "12.5" both give 12.5.
                double WGSUH12 = System.Convert.ToDouble(WGS84Height, nf);


                // Only element 0 of each three-slot array is filled, by DegStrings through ref,
                // and only that element is output.
                string [] latval = { "", "", "" };
                string[] lonval = { "", "", "" };

                string latpoleval = "";
                string lonpoleval = "";

                deg.DegStrings(Lat, true, ref latval[0], ref latpoleval);
                deg.DegStrings(Lon, false, ref lonval[0], ref lonpoleval);


                inpCoordsAndOutPutValue.Add(latval[0]);
                inpCoordsAndOutPutValue.Add(lonval[0]);

                // The point order is longitude, latitude, height. HDToRD18 passes the point to the
                // transforms in that order and reads srcpoint[1] as the latitude for the
                // convergence.
                double[] WGS84 = { Lon, Lat, WGSUH12 };
                // true makes HDToRD18 use the WGS84 longlat CRS as the source.
                inpCoordsAndOutPutValue.AddRange(HDToRD18(WGS84, true, nf));
            }
            else
            {
                inpCoordsAndOutPutValue.Add("<Error><message>Error wrong input Data</message></Error>");
            }
            return inpCoordsAndOutPutValue;
        }


        /// <summary>
        /// The decimal-degree variant echoes the input as six DMS strings (latitude degrees,
        /// minutes, seconds, then the same for longitude) before HDToRD18's list.
        /// </summary>
        public List<string> FromWGS84ToRDNap18(string Latitude, string Longitude, string WGS84Height)
        {
            List<string> inpCoordsAndOutPutValue = new List<string>();

            if (CheckInputStringIsValidNumber(Latitude) && CheckInputStringIsValidNumber(Longitude) && CheckInputStringIsValidNumber(WGS84Height))
            {

                System.Globalization.NumberFormatInfo nf = new System.Globalization.NumberFormatInfo();
                nf.NumberDecimalDigits = 4;
                PCTransGeodeticLibrary.DegMinSec deg = new PCTransGeodeticLibrary.DegMinSec();

                // Bereken omrekeningen.
                double Lat = deg.DegToDouble(Latitude, "N");
                double Lon = deg.DegToDouble(Longitude, "E");

                // SWITCH FROM , AND . depending on input 
                if (WGS84Height.Contains(","))
                    nf.NumberDecimalSeparator = ",";
                else
                    nf.NumberDecimalSeparator = ".";
                double WGSUH12 = System.Convert.ToDouble(WGS84Height, nf);



                inpCoordsAndOutPutValue.AddRange(FromDecimalTostrings(Lat, Lon));
                double[] WGS84 = { Lon, Lat, WGSUH12 };
                inpCoordsAndOutPutValue.AddRange(HDToRD18(WGS84, true, nf));
            }
            else
            {
                inpCoordsAndOutPutValue.Add("<Error><message>Error wrong input Data</message></Error>");
            }
            return inpCoordsAndOutPutValue;
        }


        /// <summary>
        /// nf takes its separator from NAP18height before any check runs, so a null height throws
        /// at Contains instead of producing the error item.
        /// </summary>
        public List<string> FromRDNap18ToWGS84(string x, string y, string NAP18height)
        {
            List<string> inpCoordsAndOutPutValue = new List<string>();

            double X = double.NaN;
            double Y = double.NaN;
            double NAP = double.NaN;
            System.Globalization.NumberFormatInfo nf = new System.Globalization.NumberFormatInfo();
            // SWITCH FROM , to AND . depending on input 
            if (NAP18height.Contains(","))
                nf.NumberDecimalSeparator = ",";
            else
                nf.NumberDecimalSeparator = ".";
            nf.NumberDecimalDigits = 4;

            // The && chain short-circuits, so the checks stop at the first value that fails. Each
            // value that passes has already been cut to at most four decimals by
            // CheckRDInputStringIsValidNumber.
            if (CheckRDInputStringIsValidNumber(x, out X) && CheckRDInputStringIsValidNumber(y, out Y) && CheckRDInputStringIsValidNumber(NAP18height, out NAP))
            {
                // The empty list is replaced by the one RDNap18ToHD builds.
                inpCoordsAndOutPutValue=RDNap18ToHD(X, Y, NAP, true,nf);
            }
            else
            {
                inpCoordsAndOutPutValue.Add("<Error><message>Error wrong input Data</message></Error>");
            }
           
             return inpCoordsAndOutPutValue;

        }



        /// <summary>
        /// Mirrors FromWGS84InDMSToRDNap18, except that false makes HDToRD18 take ETRS89 longlat as
        /// the source CRS.
        /// </summary>
        public List<string> FromETRS89InDMSToRDNap18(List<string> Latitude, List<string> Longitude,string ETRS89Height)
        {
            List<string> inpCoordsAndOutPutValue=new List<string>();

            if (CheckInputStringsAreValidNumber(Latitude) && CheckInputStringsAreValidNumber(Longitude) && CheckInputStringIsValidNumber(ETRS89Height))
            {

                System.Globalization.NumberFormatInfo nf = new System.Globalization.NumberFormatInfo();
                nf.NumberDecimalDigits = 4;
                PCTransGeodeticLibrary.DegMinSec deg = new PCTransGeodeticLibrary.DegMinSec();

                // Bereken omrekeningen.
                double Lat = deg.DegMinSecToDouble(Latitude[0], Latitude[1], Latitude[2], "N");
                double Lon = deg.DegMinSecToDouble(Longitude[0], Longitude[1], Longitude[2], "E");

                // SWITCH FROM , AND . depending on input 
                if (ETRS89Height.Contains(","))
                    nf.NumberDecimalSeparator = ",";
                else
                    nf.NumberDecimalSeparator = ".";
                double ETRF89H = System.Convert.ToDouble(ETRS89Height, nf);

                string latval = "";
                string latpoleval = "";
                deg.DegStrings(Lat, true, ref latval, ref latpoleval);
                string lonval = "";
                string lonpoleval = "";
                deg.DegStrings(Lon, false, ref lonval, ref lonpoleval);


                inpCoordsAndOutPutValue.Add(latval);
                inpCoordsAndOutPutValue.Add(lonval);

                double[] ETRS89 = { Lon, Lat, ETRF89H };
                inpCoordsAndOutPutValue.AddRange(HDToRD18(ETRS89, false, nf));
            }
            else
            {
                inpCoordsAndOutPutValue.Add("<Error><message>Error wrong input Data</message></Error>");
            }
            
            return inpCoordsAndOutPutValue;
        }


        /// <summary>
        /// Mirrors FromWGS84ToRDNap18 with an ETRS89 source. The output starts with the six echoed
        /// DMS strings.
        /// </summary>
        public List<string> FromETRS89ToRDNap18(string Latitude, string Longitude, string ETRS89Height)
        {
            List<string> inpCoordsAndOutPutValue = new List<string>();

            if (CheckInputStringIsValidNumber(Latitude) && CheckInputStringIsValidNumber(Longitude) && CheckInputStringIsValidNumber(ETRS89Height))
            {

                System.Globalization.NumberFormatInfo nf = new System.Globalization.NumberFormatInfo();
                nf.NumberDecimalDigits = 4;
                PCTransGeodeticLibrary.DegMinSec deg = new PCTransGeodeticLibrary.DegMinSec();

                // Bereken omrekeningen.
                double Lat = deg.DegToDouble(Latitude, "N");
                double Lon = deg.DegToDouble(Longitude, "E");

                // SWITCH FROM , AND . depending on input 
                if (ETRS89Height.Contains(","))
                    nf.NumberDecimalSeparator = ",";
                else
                    nf.NumberDecimalSeparator = ".";
                double ETRF89H = System.Convert.ToDouble(ETRS89Height, nf);


                inpCoordsAndOutPutValue.AddRange(FromDecimalTostrings(Lat, Lon));
                double[] ETRS89 = { Lon, Lat, ETRF89H };
                inpCoordsAndOutPutValue.AddRange(HDToRD18(ETRS89, false, nf));
            }
            else
            {
                inpCoordsAndOutPutValue.Add("<Error><message>Error wrong input Data</message></Error>");
            }
            return inpCoordsAndOutPutValue;
        }


        /// <summary>
        /// Uses the same parsing and separator rules as FromRDNap18ToWGS84. The only difference is
        /// the false flag passed to RDNap18ToHD.
        /// </summary>
        public List<string> FromRDNap18ToETRS89(string x, string y, string NAP18height)
        {
            List<string> inpCoordsAndOutPutValue = new List<string>();

            double X = double.NaN;
            double Y = double.NaN;
            double NAP = double.NaN;
            System.Globalization.NumberFormatInfo nf = new System.Globalization.NumberFormatInfo();
            // SWITC FROM , to AND . depending on input 
            if (NAP18height.Contains(","))
                nf.NumberDecimalSeparator = ",";
            else
                nf.NumberDecimalSeparator = ".";
            nf.NumberDecimalDigits = 4;

            if (CheckRDInputStringIsValidNumber(x, out X) && CheckRDInputStringIsValidNumber(y, out Y) && CheckRDInputStringIsValidNumber(NAP18height, out NAP))
            {
                inpCoordsAndOutPutValue = RDNap18ToHD(X, Y, NAP, false,nf);
            }
            else
            {
                inpCoordsAndOutPutValue.Add("<Error><message>Error wrong input Data</message></Error>");
            }

            return inpCoordsAndOutPutValue;

        }


        #endregion

        #region ---------------- Helper Functions for checking input Data ---------

        private bool CheckInputStringsAreValidNumber(List<string> inputs)
        {
            // The check stops at the first string that fails, and a null string throws at Trim.
            return inputs.All(L => CheckInputStringIsValidNumber(L));

        }


        /// <summary>
        /// A string passes when its trimmed length is below 17, its first characters (at most 15)
        /// are digits or one of . , - +, and TryParse accepts the whole string.
        /// </summary>
        private bool CheckInputStringIsValidNumber(string input)
        {
            bool isValid = true;
            int i = 0;

            String s = input.Trim();
            // Strings of 17 or more characters after trimming are rejected without being scanned.
            if (s.Count() >= 17)
                return false;

            int top = 0;

            // The scan is capped at 15 characters. In a 16-character string the last character is
            // judged only by TryParse.
            if (s.Count() < 16)
                top = s.Count();
            else
                top = 15;

            while ((i >= 0) && (i < top) && (isValid != false))
            {

                char ch = input[i];
                // Signs and separators are accepted at any position. For example "1-2" passes the
                // scan, and TryParse makes the final decision.
                if (ch.Equals('.') || ch.Equals(',') || ch.Equals('-') || ch.Equals('+'))
                    i++;
                else if (Char.IsDigit(ch))
                    i++;
                else
                    isValid = false;

            } //end-while

            System.Globalization.NumberFormatInfo nf = new System.Globalization.NumberFormatInfo();
            nf.NumberDecimalSeparator = input.Contains(",") ? "," : ".";
            double parsedNumber;
            // The parsed value is discarded; only whether parsing succeeded counts.
            return isValid && double.TryParse(input, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, nf, out parsedNumber);
        }


        /// <summary>
        /// Uses the same length and character rules as CheckInputStringIsValidNumber. It also
        /// copies the accepted characters into DecimalNUmberstring, cuts that copy after the fourth
        /// decimal, and returns the parsed value through the out parameter, or NaN when the check
        /// fails.
        /// </summary>
        private bool CheckRDInputStringIsValidNumber(string input, out Double DecimalNumber)
        {
            bool isValid = true;
            int i = 0;

            String s = input.Trim();
            if (s.Count() >= 17)
            {
                DecimalNumber = double.NaN;
                return false;
            }

            int top = 0;
            if (s.Count() < 16)
                top = s.Count();
            else
                top = 15;

            string DecimalNUmberstring = "";
            Boolean BreakLoop = false;
            // Stays at -1 until a separator is seen. After that it counts the digits that follow
            // the separator.
            int CountAfterPoint = -1;

            while ((i >= 0) && (i < top) && (isValid != false) && (!BreakLoop))
            {
                char ch = input[i];

                if (ch.Equals('.') || ch.Equals(',') || ch.Equals('-') || ch.Equals('+'))
                {
                    i++; 
                    if (ch.Equals(',') || ch.Equals('.'))
                    {
                        // Each separator restarts the count at zero.
                        CountAfterPoint = 0;
                    }
                    DecimalNUmberstring += ch.ToString();
                }
                else if (Char.IsDigit(ch))
                {
                    i++;
                    
                    DecimalNUmberstring += ch.ToString();
                    if (CountAfterPoint >= 0)
                        CountAfterPoint++;
                    
                    // The loop stops at the fourth decimal, without rounding. For example
                    // "155000.123456" is copied as "155000.1234", and the characters after that
                    // are neither checked nor kept.
                    if (CountAfterPoint == 4)
                        BreakLoop = true;
                }
                else
                    isValid = false;
                
            } //end-while

            System.Globalization.NumberFormatInfo nf = new System.Globalization.NumberFormatInfo();
            nf.NumberDecimalSeparator = ".";
            // The separator is chosen from the full input, including any characters dropped after
            // the fourth decimal.
            if (input.Contains(","))
                nf.NumberDecimalSeparator = ",";
            nf.NumberDecimalDigits = (CountAfterPoint == -1 ) ? 0 : CountAfterPoint;


            // TryParse writes 0 when it fails, so the value is set back to NaN and callers see NaN
            // whenever false is returned.
            DecimalNumber = double.NaN;
            if (isValid && !double.TryParse(DecimalNUmberstring, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, nf, out DecimalNumber))
            {
                DecimalNumber = double.NaN;
                isValid = false;
            }

            return isValid;
        }


        #endregion

        #region ---------- Helper Functions for  Convert Input into useable data  -------------

        /// <summary>
        /// Splits latitude and then longitude into degree, minute and second strings with
        /// DegMinSecStrings. The pole strings it fills are left out of the six-item result.
        /// </summary>
        private List<string> FromDecimalTostrings(double Lat, double Lon)
        {
            List<string> ValuesAsString = new List<string>();
            PCTransGeodeticLibrary.DegMinSec deg = new PCTransGeodeticLibrary.DegMinSec();

            string latdeg = "";
            string latmin = "";
            string latsec = "";
            string latpole = "";
            deg.DegMinSecStrings(Lat, true, ref latdeg, ref latmin, ref latsec, ref latpole);
            string londeg = "";
            string lonmin = "";
            string lonsec = "";
            string lonpole = "";
            deg.DegMinSecStrings(Lon, false, ref londeg, ref lonmin, ref lonsec, ref lonpole);

            ValuesAsString.Add(latdeg);
            ValuesAsString.Add(latmin );
            ValuesAsString.Add(latsec );
            ValuesAsString.Add(londeg );
            ValuesAsString.Add(lonmin );
            ValuesAsString.Add(lonsec );

            return ValuesAsString;
        }



        #endregion

        #region ---------- Helper Functions for  Conversion to RD using proj4-------------


        /// <summary>
        /// vanuit WGS84 of ETRS 89 naar RD met proj4
        /// Ellipsoidisch naar RD, 3D
        /// input van WGS84 of ETRS89 als {lonREG,latREG,ellh}
        /// </summary>
        /// <param name="srcpoint"></param>
        private List<string> HDToRD18(double[] srcpoint,bool WGS,System.Globalization.NumberFormatInfo nimf)
        {

            // Once the input CRS string is non-empty, eight items are filled: NaN, x, y, the
            // height from the grid step or NaN, NaN, the status from GetRD18XY_var1, convergence
            // and scale.
            List<string> inpCoordsAndOutPutValue = new List<string>();

            Proj4Transformation.Proj4Transformation PJT = new Proj4Transformation.Proj4Transformation();
            TransformationParameters.TransformationParameters TP = new TransformationParameters.TransformationParameters();
            GridService.GridService GS = new GridService.GridService();
            PCTransGeodetic.PCTransGeodetic PC = new PCTransGeodetic.PCTransGeodetic();

           // The sterea parameters are used only for the RD projection CRS. RDparams is then
           // emptied so that the longlat and ecef CRS strings are built without them.
           string[] RDparams = RDProjectionParamsForCRS();
            string RDProjCRS = TP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "sterea", RDparams);

            RDparams = new string[] { };
            string WGS84CRS = TP.CRSPCTrans("WGS84;WGS84;World", "longlat", RDparams);
            string RDNAP18V1CRS = TP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "longlat", RDparams);
            string RDECEFCRS = TP.CRSPCTrans("RDNAP18;RDNAP 2018;Netherlands", "ecef", RDparams);

            string NAP18CRS = TP.CRSPCTrans("RDNAP18;RDNAP 2018;Netherlands", "longlat", RDparams);
            string NAP18V1CRS = TP.CRSPCTrans("RDNAP18;RDNAP 2018;Netherlands", "rdnap18V1", RDparams);


            string ETRS89CRS = TP.CRSPCTrans("ETRS89;ETRS89;Europe", "longlat", RDparams);
            string ETRS89ECEFCRS = TP.CRSPCTrans("ETRS89;ETRS89;Europe", "ecef", RDparams);

            string InputCRS = "";


            RDparams = new string[] { };
            TP.CRSPCTrans("RDNAP18;RDNAP 2018;Netherlands", "longlat", RDparams);

            if (WGS == true)
                InputCRS = TP.CRSPCTrans("WGS84;WGS84;World", "longlat", RDparams);
            else
                InputCRS = ETRS89CRS;

            // An empty input CRS string skips all the work, so the caller's list holds only its
            // echoed coordinates.
            if (InputCRS.Length > 0)
            {
                // The point is brought into ETRS89 longlat first. For ETRS89 input the source and
                // target CRS strings are the same.
                double[] ETRS89_2D = PJT.Transform(InputCRS, srcpoint, ETRS89CRS);

                double ELLH = double.NaN;

                // When element 1 of the lookup is 1, the height becomes the input height minus
                // element 0: for example 45.0 − 43.2 = 1.8.
                double[] NLGEOIDHeightstmp = GS.GetRD18NAP_var1(ETRS89_2D); // get geoid value
                //calculate H
                if (NLGEOIDHeightstmp[1] == 1)
                {
                    ELLH = ETRS89_2D[2] - NLGEOIDHeightstmp[0];
                    ETRS89_2D[2] = 43;
                }
                else
                {
                    // The fallback converts the point to WGS84 and reads GetEGM96Coef there. Its
                    // element 0 is subtracted from the height and also written into the point's
                    // height slot.
                    double[] WGS84Cheat = PJT.Transform(ETRS89CRS, ETRS89_2D, WGS84CRS);
                    double[] NLGEOID_NAP1996Height = GS.GetEGM96Coef(WGS84Cheat); // get geoid value

                    ELLH = ETRS89_2D[2] - NLGEOID_NAP1996Height[0];
                    ETRS89_2D[2] = NLGEOID_NAP1996Height[0];
                }


                // The chain runs ETRS89 longlat, then ETRS89 ECEF, then the rdnap18V1 CRS, then
                // RDNAP18 longlat. Each call's output is the next call's input, so the steps
                // cannot be reordered.
                double[] ETRS89_ECEF = PJT.Transform(ETRS89CRS, ETRS89_2D, ETRS89ECEFCRS);
                double[] RDNAP18V1ECEF = PJT.Transform(ETRS89ECEFCRS, ETRS89_ECEF, NAP18V1CRS);
                double[] NAP18V1_longlat = PJT.Transform(RDECEFCRS, RDNAP18V1ECEF, NAP18CRS);


                // Elements 0 to 2 of the result are used as the point, and element 3 as a status
                // code.
                double[]  RD = GS.GetRD18XY_var1(NAP18V1_longlat, true, true);

                double[] RD_XY_NAP = { RD[0], RD[1], RD[2] };
                // Projects with the sterea parameters from RDProjectionParamsForCRS, giving RD x
                // and y in metres.
                double[] RD_outtmp = PJT.Transform(RDNAP18V1CRS, RD_XY_NAP, RDProjCRS);

                // The grid-derived height is kept only when the status is 10; any other status
                // reports NaN.
                ELLH = RD[3] == 10 ? ELLH : double.NaN;

                RD_outtmp[2] = ELLH;


                nimf.NumberDecimalDigits = 4;
                inpCoordsAndOutPutValue.Add(System.Convert.ToString(double.NaN,nimf));
                inpCoordsAndOutPutValue.Add(System.Convert.ToString(RD_outtmp[0],nimf)); //  x
                inpCoordsAndOutPutValue.Add(System.Convert.ToString(RD_outtmp[1],nimf)); //  y 
                nimf.NumberDecimalDigits = 4;
                inpCoordsAndOutPutValue.Add(System.Convert.ToString(RD_outtmp[2],nimf)); //  ellH 

                inpCoordsAndOutPutValue.Add(System.Convert.ToString(double.NaN,nimf)); // geoid
                // The status is written with ToString() and the current culture, not with nimf.
                inpCoordsAndOutPutValue.Add(RD[3].ToString()); // status

                //haal convergentie en meetschaal op in EPSG 28992
                double convergenceRD = PC.ConvergenceRD(srcpoint[1], srcpoint[0], false);
                double scaleRD = PC.ScaleFactorRD(RD_outtmp[0], RD_outtmp[1]);;

                    nimf.NumberDecimalDigits = 6;
                    inpCoordsAndOutPutValue.Add(System.Convert.ToString(convergenceRD, nimf));
                    inpCoordsAndOutPutValue.Add(System.Convert.ToString(scaleRD, nimf));
            }


            return inpCoordsAndOutPutValue;
        }



        #endregion

        #region ---------- Helper Functions for  Conversion to WGS:ETRS89 using proj4-------------



        /// <summary>
        /// terugimplementatie van RD naar ellispoidisch
        /// bron Single_RD_NAPH_report.pdf Kadaster
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="h"></param>
        /// <returns></returns>
        private List<string> RDNap18ToHD(double X, double Y,double h, bool WGS, System.Globalization.NumberFormatInfo nimf)
        {

            // The result holds latitude and longitude as six DMS strings, then the height, decimal
            // latitude, decimal longitude, convergence and scale. Numbers are written with
            // InvariantCulture, so they always use '.' whatever separator the input had.
            List<string> inpCoordsAndOutPutValue = new List<string>();

            


            Proj4Transformation.Proj4Transformation PJT = new Proj4Transformation.Proj4Transformation();
            TransformationParameters.TransformationParameters TP = new TransformationParameters.TransformationParameters();
            GridService.GridService GS = new GridService.GridService();
            PCTransGeodetic.PCTransGeodetic PC = new PCTransGeodetic.PCTransGeodetic();

            // The height goes into slot 3 so that GetStatusAnd3ePoint with use4th4Z set returns
            // {X, Y, h}.
            double[] RD_org = new double[5];
            RD_org[0] = X;
            RD_org[1] = Y;
            RD_org[2] = 0;
            RD_org[3] = h;
            RD_org[4] = double.NaN;

            string[] RDparams = RDProjectionParamsForCRS();
            string RDProjCRS = TP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "sterea", RDparams);
            RDparams = new string[] { };
            string RD_RDNAP18V1 = TP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "longlat", RDparams); // careful Lat long also has a height!!! lat;long;height
            string RDECEF_RDNAP18V1 = TP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "ecef", RDparams);
            string RDInverse_RD_RDNAP18V1 = TP.CRSPCTrans("RDNAP18INV;RDNAP 2018INV;Netherlands", "rdnap18V1", RDparams);

            string ETRS89CRS = TP.CRSPCTrans("ETRS89;ETRS89;Europe", "longlat", RDparams);
            string ETRS89ECEFCRS = TP.CRSPCTrans("ETRS89;ETRS89;Europe", "ecef", RDparams);


            if (RD_org.Length >= 3)
            {
                double[] RD;

                double STATUSIN = GetStatusAnd3ePoint(RD_org, true, out RD);


                // The height component after this transform is set aside in nlfMAP and zeroed
                // before the grid call.
                double[] proj4RD = PJT.Transform(RDProjCRS, RD, RD_RDNAP18V1);// trasform RD to RDNAP

                double nlfMAP = proj4RD[2];
                proj4RD[2] = 0;

                // Only elements 0 and 1 of the result are used. The height is fixed at 0 for the
                // inverse chain.
                double[] Timeconversion = GS.GetRD18XY_var1(proj4RD, false, true); // RD to RD_XY_NAP

                double[] RD_XY_NAP = { Timeconversion[0], Timeconversion[1], 0 };

                // invert proj4
                double[] RDECEF = PJT.Transform(RD_RDNAP18V1, RD_XY_NAP, RDECEF_RDNAP18V1);
                double[] invert = PJT.Transform(RDInverse_RD_RDNAP18V1, RDECEF, ETRS89ECEFCRS);
                double[] inverECEFrt = PJT.Transform(ETRS89ECEFCRS, invert, ETRS89CRS); //RD goed ETRS89 of WGS84


                // Longitude and latitude are rounded to 9 decimals of a degree, about 0.1 mm in
                // latitude (1e-9 × 111 km).
                double[] degreeetrs89 = { Math.Round(inverECEFrt[0], 9), Math.Round(inverECEFrt[1], 9), inverECEFrt[2] };


                double[] gridcorrection = GS.GetRD18NAP_var1(degreeetrs89);
                // This adds the same grid value that HDToRD18 subtracts: for example 1.8 + 43.2 =
                // 45.0. Outside the grid, where element 1 is not 1, the height is NaN.
                if (gridcorrection[1] == 1)
                {
                    degreeetrs89[2] = nlfMAP + gridcorrection[0];
                }
                else
                {
                    degreeetrs89[2] = double.NaN;
                }

                #region Readable output
                // -------------------------- output ------------------
                inpCoordsAndOutPutValue.AddRange(FromDecimalTostrings(degreeetrs89[1], degreeetrs89[0]));

                inpCoordsAndOutPutValue.Add(Convert.ToString(degreeetrs89[2],System.Globalization.CultureInfo.InvariantCulture));

   
                nimf.NumberDecimalDigits = 9;
                inpCoordsAndOutPutValue.Add(Convert.ToString(degreeetrs89[1], System.Globalization.CultureInfo.InvariantCulture)); // Lat
                inpCoordsAndOutPutValue.Add(Convert.ToString(degreeetrs89[0], System.Globalization.CultureInfo.InvariantCulture)); // Long

                // The convergence uses the computed latitude and longitude, while the scale uses
                // the RD X and Y that were given.
                double convergenceRD = PC.ConvergenceRD(degreeetrs89[1], degreeetrs89[0], false);
                double scaleRD =PC.ScaleFactorRD(RD[0], RD[1]);
                inpCoordsAndOutPutValue.Add(Convert.ToString(convergenceRD, System.Globalization.CultureInfo.InvariantCulture));
                inpCoordsAndOutPutValue.Add(Convert.ToString(scaleRD, System.Globalization.CultureInfo.InvariantCulture));

                #endregion
            }

            return inpCoordsAndOutPutValue;
        }

        private string[] RDProjectionParamsForCRS()
        {
            // Each entry is a "name, value" pair for the sterea CRS: the origin latitude and
            // longitude, false easting 155000, false northing 463000, scale factor and metre
            // units.
            string[] RDparams = { "lat_0, 52.15616055555", "lon_0, 5.38763888888", "x_0, 155000", "y_0, 463000", "k, 0.9999079", "units, m" };
            return RDparams;
        }

        #endregion

        #region -------------- Other helper functions

        /// <summary>
        /// Reduces a point to three coordinates and returns a status. Arrays shorter than three
        /// give {0, 0, 0} and -1.
        /// </summary>
        private double GetStatusAnd3ePoint(double[] pointwith4elements, bool use4th4Z, out double[] pointwith3elements)
        {
            double RetVal = -1;
            pointwith3elements = new double[3];

            if (pointwith4elements.Length >= 4)  // assume 4th item contains Z.
            {
                // With use4th4Z set, '\0' converts to 0.0 and element 3 becomes Z. For example {X,
                // Y, 0, h, NaN} gives {X, Y, h} and status 0.
                RetVal = (use4th4Z) ? '\0' : pointwith4elements[3];// Status is stored as 4-th item
                pointwith3elements[0] = pointwith4elements[0];  // 1-th item is X or Lat
                pointwith3elements[1] = pointwith4elements[1];  // 2-th item is Y or Lon
                pointwith3elements[2] = (use4th4Z) ? pointwith4elements[3] : pointwith4elements[2]; // 3-th item is Z
            }
            else
                if (pointwith4elements.Length == 3) // 
            {
                pointwith3elements[0] = pointwith4elements[0]; //  Status indicates that we assume that Status is Zero, so quality is not indicated and 
                pointwith3elements[1] = pointwith4elements[1]; // using point is not for measurements
                pointwith3elements[2] = pointwith4elements[2]; // assume that the Height is in 3th coordinate
                // A three-element point is copied as is and returns status 0.
                RetVal = '\0';
            }

            return RetVal;
        }

        #endregion
    }
}
