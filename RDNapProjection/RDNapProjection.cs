using System;
using System.Collections.Generic;
using System.Linq;
using Proj4Transformation;
using TransformationParameters;
using GridService;
using PCTransGeodetic;
using PCTransGeodeticLibrary;
using System.Globalization;


namespace RDNapProjection
{
    public class RDNapProjection : IRDNapProjection
    {
        
        /// <summary>
        /// Get the RDNap from Wgs84 coordinates in degrees, decimal minutes and seconds as a list of strings  
        /// </summary>
        /// <param name="Latitude">Latitude degrees, decimal minutes and seconds as a list of 3 strings list </param>
        /// <param name="Longitude">Longitude degrees, decimal minutes and seconds as a list of 3strings list </param>
        /// <param name="WGS84Height">Height of the WGS84 coordinate in meters</param>
        /// <returns>A list of strings where the fist element (0) contains Latitude, the second element (1) contains Longitude,
        /// followed by the RD height, RD x value, RD y value, the NLGeo2004 height, the NZ97 height,
        /// the grid correction flags, the meridian convergence and the scale factor.
        /// When the input vectors have other values than numeric
        /// an error message will be returned as the only element.
        /// </returns>
        public List<string> FromWGS84InDMSToRDNap(List<string> Latitude, List<string> Longitude, string WGS84Height)
        {

            List<String> ret = new List<String>();

            string message = string.Empty;

            // Latitude and Longitude are indexed at 0..2 below, so each list must hold at least
            // three strings. This check covers only their characters.
            if (CheckInputStringsAreValidNumber(Latitude)==true && CheckInputStringsAreValidNumber(Longitude)==true && CheckInputStringIsValidNumber(WGS84Height)==true)
            {
                
                NumberFormatInfo nimf = new NumberFormatInfo();
                nimf.NumberDecimalDigits = 4;

                DegMinSec dms = new DegMinSec();
                
                double OutputLat = dms.DegMinSecToDouble(Latitude[0], Latitude[1], Latitude[2], "N");
                double OutputLon = dms.DegMinSecToDouble(Longitude[0], Longitude[1], Longitude[2], "E");

               
                // The decimal separator is taken from the height string only. nimf is later used
                // to format every numeric output.
                nimf.NumberDecimalSeparator = (WGS84Height.Contains(",")) ? "," : ".";
                 
                double DecHeight =Convert.ToDouble(WGS84Height, nimf);

                

                string LatString = String.Empty;
                string OutputLatMin = String.Empty;
                dms.DegStrings(OutputLat, true, ref LatString, ref OutputLatMin);
                string LonString = String.Empty;
                string OutputLonMin = String.Empty;
                dms.DegStrings(OutputLon, false, ref LonString, ref OutputLonMin);



                ret.Add(LatString);
                ret.Add(LonString);

                // Points are ordered longitude, latitude, height throughout, matching the x, y, z
                // order passed to Transform.
                double[] dblpoint = new double[3] {OutputLon,OutputLat,DecHeight};
                

                // true selects WGS84 as the source CRS in HDToRD.
                ret.AddRange(HDToRD(dblpoint, true , nimf));

            }
            else message = "<Error><message>Error wrong input Data</message></Error>";

            // message is set only on invalid input, so on error it is the only element returned.
            if (!String.IsNullOrEmpty(message))
            {
                ret.Add(message);
            }
            return ret;

        }

        /// <summary>
        /// Get the RDNap from Wgs84 coordinates in degrees, decimals as a list of strings 
        /// </summary>
        /// <param name="Latitude">Latitude degrees, decimals as a strings </param>
        /// <param name="Longitude">Longitude degrees, decimals  as a strings </param>
        /// <param name="WGS84Height">Height of the WGS84 coordinate in meters</param>
        /// <returns>A list of strings where the first six elements contain the Latitude and Longitude
        /// as degrees, minutes and seconds, followed by the RD height, RD x value, RD y value,
        /// the NLGeo2004 height, the NZ97 height, the grid correction flags,
        /// the meridian convergence and the scale factor.
        /// When the input values are other than numeric
        /// an error message will be returned as the only element.
        /// </returns>
         public List<string> FromWGS84ToRDNap(string Latitude, string Longitude, string WGS84Height)
         {
             List<String> ret = new List<String>();

             string message = string.Empty;

             if (CheckInputStringIsValidNumber(Latitude) == true && CheckInputStringIsValidNumber(Longitude) == true && CheckInputStringIsValidNumber(WGS84Height) == true)
             {

                 NumberFormatInfo nimf = new NumberFormatInfo();
                 nimf.NumberDecimalDigits = 4;

                 DegMinSec dms = new DegMinSec();

                 double OutputLat = dms.DegToDouble(Latitude, "N");
                 double OutputLon = dms.DegToDouble(Longitude, "E");
                


                 nimf.NumberDecimalSeparator = (WGS84Height.Contains(",")) ? "," : ".";

                 double DecHeight = Convert.ToDouble(WGS84Height, nimf);

                 ret.AddRange(FromDecimalTostrings(OutputLat, OutputLon));

                 double[] dblpoint = new double[3] { OutputLon, OutputLat, DecHeight };
               

                 ret.AddRange( HDToRD(dblpoint, true, nimf));

             }
             else message = "<Error><message>Error wrong input Data</message></Error>";

             if (!String.IsNullOrEmpty(message))
             {
                 ret.Add(message);
             }
             return ret;
         }
         /// <summary>
         /// Get the geographical coordinates from RD NAP coordinates  
         /// </summary>
         /// <param name="x">RD X coordinate</param>
         /// <param name="y">RD Y coordinate</param>
         /// <param name="NAPheight"> the NAP height in meters</param>
         /// <returns>A list of strings where the first six elements contain the Latitude and Longitude
         /// as degrees, minutes and seconds, followed by the WGS84 Height in meters, the decimal Latitude,
         /// the decimal Longitude, the meridian convergence and the scale factor.
         /// When the input values are other than numeric
         /// an error message will be returned as the only element.
         /// </returns>
         public List<string> FromRDNapToWGS84(string x, string y, string NAPheight)
         {
             List<string> lRes = new List<string>();
             double rdX = double.NaN;
             double rdY = double.NaN;
             double napheight = double.NaN;
             NumberFormatInfo nimf = new NumberFormatInfo();
             // The separator is chosen from the height string before any validation.
             // CheckRDInputStringIsValidNumber picks its own separator per string.
             nimf.NumberDecimalSeparator= (NAPheight.Contains(","))? ",":".";
             nimf.NumberDecimalDigits = 4;
             if (CheckRDInputStringIsValidNumber(x, out rdX) == true && CheckRDInputStringIsValidNumber(y, out rdY) == true && CheckRDInputStringIsValidNumber(NAPheight, out napheight))
             {
                 
                 // The result comes straight from RDNapToHD. It is empty if a CRS definition could
                 // not be built.
                 lRes= RDNapToHD(rdX, rdY, napheight, true, nimf);


             }
             else lRes.Add("<Error><message>Error wrong input Data</message></Error>");

             return lRes;
         }

        /// <summary>
        /// Get the RDNap from ETRS89 coordinates in degrees, decimal minutes and seconds as a list of strings  
        /// </summary>
        /// <param name="Latitude">Latitude degrees, decimal minutes and seconds as a list of 3 strings list </param>
        /// <param name="Longitude">Longitude degrees, decimal minutes and seconds as a list of 3strings list </param>
        /// <param name="ETRS89Height">Height of the ETRS89 coordinate in meters</param>
        /// <returns>A list of strings where the fist element (0) contains Latitude, the second element (1) contains Longitude,
        /// followed by the RD height, RD x value, RD y value, the NLGeo2004 height, the NZ97 height,
        /// the grid correction flags, the meridian convergence and the scale factor.
        /// When the input vectors have other values than numeric
        /// an error message will be returned as the only element.
        /// </returns>
        public List<string> FromETRS89InDMSToRDNap(List<string> Latitude, List<string> Longitude, string ETRS89Height)
        {

            List<String> ret = new List<String>();

            string message = string.Empty;

            if (CheckInputStringsAreValidNumber(Latitude) == true && CheckInputStringsAreValidNumber(Longitude) == true && CheckInputStringIsValidNumber(ETRS89Height) == true)
            {

                NumberFormatInfo nimf = new NumberFormatInfo();
                nimf.NumberDecimalDigits = 4;

                DegMinSec dms = new DegMinSec();

                double OutputLat = dms.DegMinSecToDouble(Latitude[0], Latitude[1], Latitude[2], "N");
                double OutputLon = dms.DegMinSecToDouble(Longitude[0], Longitude[1], Longitude[2], "E");


                nimf.NumberDecimalSeparator = (ETRS89Height.Contains(",")) ? "," : ".";

                double DecHeight = Convert.ToDouble(ETRS89Height, nimf);



                string LatString = String.Empty;
                string OutputLatMin = String.Empty;
                dms.DegStrings(OutputLat, true, ref LatString, ref OutputLatMin);
                string LonString = String.Empty;
                string OutputLonMin = String.Empty;
                dms.DegStrings(OutputLon, false, ref LonString, ref OutputLonMin);



                ret.Add(LatString);
                ret.Add(LonString);

                double[] dblpoint = new double[3] { OutputLon, OutputLat, DecHeight };


                // false makes the ETRS89 CRS the source in HDToRD.
                ret.AddRange(HDToRD(dblpoint, false, nimf));

            }
            else message = "<Error><message>Error wrong input Data</message></Error>";

            if (!String.IsNullOrEmpty(message))
            {
                ret.Add(message);
            }
            return ret;

        }

        /// <summary>
        /// Get the RDNap from ETRS89 coordinates in degrees, decimals as a list of strings 
        /// </summary>
        /// <param name="Latitude">Latitude degrees, decimals as a strings </param>
        /// <param name="Longitude">Longitude degrees, decimals  as a strings </param>
        /// <param name="ETRS89Height">Height of the ETRS89 coordinate in meters</param>
        /// <returns>A list of strings where the first six elements contain the Latitude and Longitude
        /// as degrees, minutes and seconds, followed by the RD height, RD x value, RD y value,
        /// the NLGeo2004 height, the NZ97 height, the grid correction flags,
        /// the meridian convergence and the scale factor.
        /// When the input values are other than numeric
        /// an error message will be returned as the only element.
        /// </returns>
        public List<string> FromETRS89ToRDNap(string Latitude, string Longitude, string ETRS89Height)
        {
            List<String> ret = new List<String>();

            string message = string.Empty;

            if (CheckInputStringIsValidNumber(Latitude) == true && CheckInputStringIsValidNumber(Longitude) == true && CheckInputStringIsValidNumber(ETRS89Height) == true)
            {

                NumberFormatInfo nimf = new NumberFormatInfo();
                nimf.NumberDecimalDigits = 4;

                DegMinSec dms = new DegMinSec();

                double OutputLat = dms.DegToDouble(Latitude, "N");
                double OutputLon = dms.DegToDouble(Longitude, "E");



                nimf.NumberDecimalSeparator = (ETRS89Height.Contains(",")) ? "," : ".";

                double DecHeight = Convert.ToDouble(ETRS89Height, nimf);

                ret.AddRange(FromDecimalTostrings(OutputLat, OutputLon));

                double[] dblpoint = new double[3] { OutputLon, OutputLat, DecHeight };


                ret.AddRange(HDToRD(dblpoint, false, nimf));

            }
            else message = "<Error><message>Error wrong input Data</message></Error>";

            if (!String.IsNullOrEmpty(message))
            {
                ret.Add(message);
            }
            return ret;
        }


        /// <summary>
        /// Get the geographical coordinates from RD NAP coordinates  
        /// </summary>
        /// <param name="x">RD X coordinate</param>
        /// <param name="y">RD Y coordinate</param>
        /// <param name="NAPheight"> the NAP height in meters</param>
        /// <returns>A list of strings where the first six elements contain the Latitude and Longitude
        /// as degrees, minutes and seconds, followed by the ETRS89 Height in meters, the decimal Latitude,
        /// the decimal Longitude, the meridian convergence and the scale factor.
        /// When the input values are other than numeric
        /// an error message will be returned as the only element.
        /// </returns>
        public List<string> FromRDNapToETRS89(string x, string y, string NAPheight)
        {
            List<string> lRes = new List<string>();
            double rdX = double.NaN;
            double rdY = double.NaN;
            double napheight = double.NaN;
            NumberFormatInfo nimf = new NumberFormatInfo();
            nimf.NumberDecimalSeparator = (NAPheight.Contains(",")) ? "," : ".";
            nimf.NumberDecimalDigits = 4;
            if (CheckRDInputStringIsValidNumber(x, out rdX) == true && CheckRDInputStringIsValidNumber(y, out rdY) == true && CheckRDInputStringIsValidNumber(NAPheight, out napheight))
            {

                lRes = RDNapToHD(rdX, rdY, napheight, false, nimf);


            }
            else lRes.Add("<Error><message>Error wrong input Data</message></Error>");

            return lRes;
        }
         






        #region Supporting Methods 


        /// <summary>
        /// Check the input vector if the string contain nummbers 
        /// </summary>
        /// <param name="inputs">the input string</param>
        /// <returns>true if the string is dscreetly number may contaion also + - , .</returns>
        private bool CheckInputStringsAreValidNumber(List<string> inputs)
        {
            // An empty list returns true, because All() holds vacuously.
            return inputs.All(L => CheckInputStringIsValidNumber(L));
 
        }

        /// <summary>
        /// Check the input string if the string contain nummbers 
        /// </summary>
        /// <param name="input">the input string</param>
        /// <returns>true if the string is dscreetly number may contaion also + - , .</returns>
        private bool CheckInputStringIsValidNumber(string input)
        {

            

            bool isnumber = true;
            int i = 0;
            string fInput = input.Trim();
            // Inputs of 17 or more characters are rejected outright. For a 16-character input the
            // loop scans only 15 characters, and TryParse still checks the full string.
            if (fInput.Count() >= 17) return false;
            int top = (fInput.Count() < 16) ? fInput.Count() : 15;
            while (i>=0 && i < top && isnumber != false)
            {

                char chr = fInput[i];
                if (chr.Equals('.') ||
                    chr.Equals(',') ||
                    chr.Equals('-') ||
                    chr.Equals('+'))
                    i++;
                else
                    if (Char.IsDigit(chr))
                    {
                        i++;
                    }
                    else
                    {
                        isnumber = false;
                    }

            }
            NumberFormatInfo nf = new NumberFormatInfo();
            nf.NumberDecimalSeparator = fInput.Contains(",") ? "," : ".";
            double parsedNumber;
            // Both the character scan and the parse must succeed. Only digits and . , - + pass the
            // scan.
            return isnumber && double.TryParse(fInput, NumberStyles.Float | NumberStyles.AllowThousands, nf, out parsedNumber);
        }


        /// <summary>
        /// Check the input string if the string contain nummbers , also know the number of 
        /// decimal digits and return the corect decimal number
        /// </summary>
        /// <param name="input">the input string</param>
        /// <returns>true if the string is dscreetly number may contaion also + - , .</returns>
        private bool CheckRDInputStringIsValidNumber(string input, out double DecimalNumber)
        {



            bool isnumber = true;
            int i = 0;
            string fInput = input.Trim();
            // Strings of 17 or more characters are rejected with NaN. A 16-character string has
            // only its first 15 characters scanned.
            if (fInput.Count() >= 17) 
            {
                DecimalNumber = double.NaN;
                return false;
            }
            int top = (fInput.Count() < 16) ? fInput.Count() : 15;
            string decimals = string.Empty;
            bool endoffload = false;
            int nDecimalDigits = -1;
            while (i >= 0 && i < top && isnumber != false && endoffload==false) 
            {

                char chr = fInput[i];
                if (chr.Equals('.') ||
                    chr.Equals(',') ||
                    chr.Equals('-') ||
                    chr.Equals('+'))
                {
                    i++;
                    if (chr.Equals(',') || chr.Equals('.')) nDecimalDigits = 0;
                    decimals+=Convert.ToString(chr);
                }
                else
                    if (Char.IsDigit(chr))
                    {
                        i++;
                        decimals+=Convert.ToString(chr);
                        if (nDecimalDigits >= 0) nDecimalDigits++;
                        // Scanning stops after the fourth digit behind the separator, so later
                        // digits are dropped, not rounded. Example: "155000.123456" is parsed from
                        // "155000.1234".
                        if (nDecimalDigits == 4) endoffload = true;
                    }
                    else
                    {
                        isnumber = false;
                    }

            }
            NumberFormatInfo nf =new NumberFormatInfo();
            nf.NumberDecimalSeparator= ".";
            // The separator comes from the untrimmed input. A comma anywhere makes "," the decimal
            // separator.
            if (input.Contains(",")) nf.NumberDecimalSeparator = ",";
            nf.NumberDecimalDigits = (nDecimalDigits == -1) ? 0 : nDecimalDigits;
            DecimalNumber = double.NaN;
            if (isnumber) isnumber = double.TryParse(decimals, NumberStyles.Float | NumberStyles.AllowThousands, nf, out DecimalNumber);
            // Every failing input leaves DecimalNumber as NaN.
            if (!isnumber) DecimalNumber = double.NaN;
            return isnumber;
        }



        /// <summary>
        /// From Degrees, decimals to Degrees, decimal minuets and seconds
        /// </summary>
        /// <param name="Lat">Latitude value</param>
        /// <param name="Lon">Longitude value</param>
        /// <returns></returns>
        private List<string> FromDecimalTostrings(double Lat, double Lon)
        {
            
            // Returns six strings: latitude degrees, minutes, seconds, then the same for
            // longitude.
            List<string> response = new List<string>();
            DegMinSec dms = new DegMinSec();
            string LatDegs = String.Empty;
            string LatMins = String.Empty;
            string LatSec = String.Empty;
            string LatSeccPart = String.Empty;

            dms.DegMinSecStrings(Lat, true, ref LatDegs, ref LatMins, ref LatSec, ref LatSeccPart);
            string LonDegs = String.Empty;
            string LonMins = String.Empty;
            string LonSec = String.Empty;
            string LonSeccPart = String.Empty;

            dms.DegMinSecStrings(Lon, false, ref LonDegs, ref LonMins, ref LonSec, ref LonSeccPart);

            response.Add(LatDegs);
            response.Add(LatMins);
            // Seconds and their fraction are always joined with a comma, whatever separator the
            // input used.
            response.Add(LatSec + "," + LatSeccPart);
            response.Add(LonDegs);
            response.Add(LonMins);
            response.Add(LonSec + "," + LonSeccPart);

            return response;

            
        }

        /// <summary>
        /// Transforms a geographic point (lon, lat, height) to RD. Returns eight strings: RD
        /// height, x, y, NLGeo2004 height, NZ97 height, flags, meridian convergence and scale
        /// factor.
        /// </summary>
        private List<string> HDToRD(Double[] srcpoint, bool WGS, NumberFormatInfo nimf)
        {

             List<string> response = new List<string>();

            Proj4Transformation.Proj4Transformation proxyp4t = new Proj4Transformation.Proj4Transformation();
            TransformationParameters.TransformationParameters proxyP = new TransformationParameters.TransformationParameters();
            GridService.GridService proxyGS = new GridService.GridService();
            PCTransGeodetic.PCTransGeodetic pctg = new PCTransGeodetic.PCTransGeodetic();


            


            string[] strparams = new string[0];
            string actual = proxyP.CRSPCTrans("ETRS89;ETRS89;Europe", "longlat", strparams);
            
            string source = string.Empty;
            string target = string.Empty;
            string[] strpar = new string[0];




            // With WGS false the source is the ETRS89 definition built above, the same one used as
            // the geoid target.
            source = (WGS == true) ? proxyP.CRSPCTrans("WGS84;WGS84;World", "longlat", strpar) : actual;

            strpar = this.RDProjectionParamsForCRS();

            target = proxyP.CRSPCTrans("RDNAP;RDNAP 2008;Netherlands", "rdnap", strpar);

            
            double[] rdpoint = proxyp4t.Transform(source, srcpoint, target);
            // The point is also taken to ETRS89 long/lat, because the geoid lookups in
            // GridCorrectionGeoToRD use that frame.
            double[] geopoint = proxyp4t.Transform(source, srcpoint, actual);
            

            

            List<double> lRes = this.GridCorrectionGeoToRD(proxyGS, rdpoint, geopoint);

            


            // nimf is the caller's object and is changed here, first to 4 and then to 6 decimal
            // digits.
            nimf.NumberDecimalDigits = 4;

            // Output order differs from lRes: height first, then x and y.
            response.Add(Convert.ToString(lRes[2], nimf));
            response.Add(Convert.ToString(lRes[0], nimf));
            response.Add(Convert.ToString(lRes[1], nimf));
            response.Add(Convert.ToString(lRes[3], nimf));
            response.Add(Convert.ToString(lRes[4], nimf));
            // The flag sum is written with the current culture, not nimf.
            response.Add(lRes[5].ToString());

            // Convergence uses the source geographic coordinates (lat, lon), while the scale
            // factor uses the corrected RD x and y.
            double dConversRD = pctg.ConvergenceRD(srcpoint[1], srcpoint[0], false);
            double dScaleRD = pctg.ScaleFactorRD(lRes[0], lRes[1]);

            nimf.NumberDecimalDigits = 6;
            response.Add(Convert.ToString(dConversRD, nimf));
            response.Add(Convert.ToString(dScaleRD, nimf));


           

            return response;
        }

        /// <summary>
        /// Transforms RD X, Y and NAP height to WGS84 (WGS true) or ETRS89. Returns six DMS
        /// strings, height, decimal latitude and longitude, convergence and scale factor.
        /// </summary>
        private List<string> RDNapToHD(double X, double Y, double h, bool WGS, NumberFormatInfo nimf)
        {
            List<string> response = new List<string>();

            Proj4Transformation.Proj4Transformation proxyp4t = new Proj4Transformation.Proj4Transformation();
            TransformationParameters.TransformationParameters proxyP = new TransformationParameters.TransformationParameters();
            GridService.GridService proxyGS = new GridService.GridService();
            PCTransGeodetic.PCTransGeodetic pctg = new PCTransGeodetic.PCTransGeodetic();

            // Layout is X, Y, 0, NAP height, second height. Index 4 is always NaN here, so only
            // the NLGeo2004 branch below can replace the height.
            double[] srcpoint = new double[5] { X, Y, 0.0, h, double.NaN };


            string[] strpar = new string[0];

            string ETRS89target = proxyP.CRSPCTrans("ETRS89;ETRS89;Europe", "longlat", strpar);

            



            string target = string.Empty;
            string source = string.Empty;
            string[] strparams = this.RDProjectionParamsForCRS();
            
            source = proxyP.CRSPCTrans("RDNAP;RDNAP 2008;Netherlands", "rdnap", strparams);
            
            
            strparams = new string[0];
            target = (WGS == true) ? proxyP.CRSPCTrans("WGS84;WGS84;World", "longlat", strparams) : ETRS89target; 

            // If either CRS definition is null, an empty list is returned with no error element.
            if (source != null && target != null)
            {
                // Grid correction runs before the projection step. Its first two values also feed
                // the scale factor below.
                double[] gridetrs = proxyGS.GridCorrectedRDToEtrsGeo(srcpoint);
                double[] wgscoord = proxyp4t.Transform(source, gridetrs, ETRS89target);

                double NZcorrected = double.NaN; 
                double NLcorrected = double.NaN;
                if (double.IsNaN(srcpoint[3]) == false)
                {
                    double[] res =  proxyGS.GetNLGeo2004(wgscoord);
                    if (res[1] == 1)
                    {
                       // Inverse of the height step in GridCorrectionGeoToRD: NAP height plus the
                       // NLGeo2004 value, minus 0.0088. Example: h = 7.0088 and res[0] = 43.0 give
                       // 50.0.
                       NLcorrected = srcpoint[3] + res[0] - 0.0088;
                    } 
                }

                if (double.IsNaN(srcpoint[4]) == false)
                {

                    double[] resnz = proxyGS.GetNZ97Geo(wgscoord);
                    if (resnz[3] == 1)
                    {
                        NZcorrected = srcpoint[4] + resnz[0];
                    } 

                }

                // NLGeo2004 takes precedence over NZ97. If neither lookup flagged 1, wgscoord[2]
                // keeps the value from the transform.
                if (double.IsNaN(NLcorrected)==false)
                {

                    wgscoord[2] = NLcorrected;

                }else
                    if (double.IsNaN(NZcorrected) == false)
                {
                    wgscoord[2] = NZcorrected;
                }
                // The final step always starts from ETRS89 long/lat, so for WGS84 output the datum
                // shift happens only here.
                double[] transfResult = proxyp4t.Transform(ETRS89target, wgscoord, target);

               
                // transfResult is lon, lat, height, so latitude is index 1.
                response.AddRange( FromDecimalTostrings(transfResult[1], transfResult[0]));
                response.Add(Convert.ToString(transfResult[2], nimf));
                // Height is formatted with 4 decimals, and the decimal coordinates, convergence
                // and scale with 9.
                nimf.NumberDecimalDigits = 9;
                response.Add(Convert.ToString(transfResult[1], nimf));
                response.Add(Convert.ToString(transfResult[0], nimf));

                double dConversLatAct = pctg.ConvergenceRD(transfResult[1], transfResult[0], false);
                double dScaleLonAct = pctg.ScaleFactorRD(gridetrs[0], gridetrs[1]);

                response.Add(Convert.ToString(dConversLatAct, nimf));
                response.Add(Convert.ToString(dScaleLonAct, nimf));


                

            }

            return response;
        }


        private string[] RDProjectionParamsForCRS()
        {
            // "name, value" pairs for the RD projection, passed to CRSPCTrans for the "rdnap"
            // definition in both directions.
            string[] response = new string[6] {
                    "lat_0, 52.15616055555",
            "lon_0, 5.38763888888",
            "x_0, 155000",
            "y_0, 463000",
            "k, 0.9999079", 
            "units, m"
                };
            return response;
        }
       

        /// <summary>
        /// Coorect the input RD projection 
        /// </summary>
        /// <param name="proxyGS">A Grid Service</param>
        /// <param name="RawRDpoint">Raw RD projection (X, Y , OGH) array</param>
        /// <param name="EtrsGeoPoint">Etrs89 Geographical projection (Longitude, Latitude, OEH) array</param>
        /// <returns>A list of double (6) , response[0]= corrected x, response[1]= corrected y, 
        /// response[2] = corrected OGH, response[3] = NLGeo2004 height, response[4] = NZ97 height,
        /// response[5] = grid flag + NLGeo2004 flag*10 + NZ97 flag*100
        /// </returns>
        private List<Double> GridCorrectionGeoToRD(GridService.GridService proxyGS, double[] RawRDpoint, double[] EtrsGeoPoint)
        {
            List<Double> response = new List<Double>();
 
 
            // correctedrd holds corrected x, y, height and the grid flag at index 3.
            double[] correctedrd = proxyGS.GetRDXY(RawRDpoint, true);
            response.Add(correctedrd[0]);
           response.Add(correctedrd[1]);
           response.Add(correctedrd[2]);
           double AddToCountNZgb = correctedrd[3];
           double dNzg = double.NaN; double dNzgZ97 = double.NaN;
            

            // A NaN ellipsoidal height is treated as 0 for both geoid differences, so they still
            // get a value.
            double etrzPoint = (double.IsNaN(EtrsGeoPoint[2]) ? 0.0 : EtrsGeoPoint[2]);
            
            double[] geoNL2004 = proxyGS.GetNLGeo2004(EtrsGeoPoint);
            if (geoNL2004[1] == 1)
            {
                // Height above NLGeo2004: ellipsoidal height minus the geoid value, plus 0.0088.
                // Example: etrzPoint = 50.0 and geoNL2004[0] = 43.0 give 7.0088. RDNapToHD
                // reverses this step.
                dNzg = etrzPoint - geoNL2004[0] + 0.0088; 
            }
            else dNzg = double.NaN;
            // Packs the three lookup flags into one number: grid flag + NLGeo2004 flag × 10 + NZ97
            // flag × 100. Example: flags 1, 1 and 0 give 11.
            AddToCountNZgb += geoNL2004[1] * 10;
            

            double[] geoNZ97 = proxyGS.GetNZ97Geo(EtrsGeoPoint);
            // NZ97 returns its flag at index 3, while NLGeo2004 returns it at index 1.
            if (geoNZ97[3] == 1)
            {
                dNzgZ97 = etrzPoint - geoNZ97[0];
            }
            else dNzgZ97 = double.NaN;
            AddToCountNZgb += geoNZ97[3] * 100;



             response.Add(dNzg);
             response.Add(dNzgZ97);
             response.Add(AddToCountNZgb);

            return response;
        }


        #endregion


    }
}
