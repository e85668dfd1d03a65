/*
 * Declares the conversions between RD coordinates with NAP height and WGS84 or ETRS89
 * latitude/longitude with ellipsoidal height. Every method takes numbers as text and returns its
 * results as a list of strings.
 */
using System.Collections.Generic;

namespace RDNap18Projection
{
    public interface IRDNap18Projection
    {


        /// <summary>
        /// Each latitude and longitude list carries degrees, minutes and seconds as three separate
        /// strings.
        /// </summary>
        List<string> FromWGS84InDMSToRDNap18(List<string> Lat, List<string> Lon, string WGS84Height);
        List<string> FromWGS84ToRDNap18(string Lat, string Lon, string WGS84Height);
        List<string> FromRDNap18ToWGS84(string x, string y, string NAPheight);


        List<string> FromETRS89InDMSToRDNap18(List<string> Lat, List<string> Lon, string ETR89SHeight);
        List<string> FromETRS89ToRDNap18(string Lat, string Lon, string ETRS89Height);
        List<string> FromRDNap18ToETRS89(string x, string y, string NAPheight);



    }
}
