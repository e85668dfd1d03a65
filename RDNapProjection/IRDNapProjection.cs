using System.Collections.Generic;
using System.Linq;

namespace RDNapProjection
{
    /// <summary>
    /// Contract for converting between RD/NAP and WGS84 or ETRS89, with every input and result
    /// passed as strings so implementers own the parsing and formatting. Results are positional
    /// lists, and their layout differs by method: the DMS-input methods put latitude and longitude
    /// at elements 0 and 1, while the decimal-input methods and both RD-to-geographic methods start
    /// with six degree, minute and second elements. Callers must index by the layout of the method
    /// they called and must check the element count first, since a non-numeric input is documented
    /// to return a single error message instead of throwing. The WGS84 and ETRS89 variants share
    /// signatures and layouts and differ only in the datum of the height and coordinates, so adding
    /// a field to one result should be mirrored in its counterpart to keep the pairs
    /// interchangeable.
    /// </summary>
    public interface IRDNapProjection
    {
        /// <summary>
        /// Get the RDNap from Wgs84 coordinates in degrees, decimal minutes and seconds as a list of strings  
        /// </summary>
        /// <param name="Lat">Latitude degrees, decimal minutes and seconds as a list of 3 strings list </param>
        /// <param name="Lon">Longitude degrees, decimal minutes and seconds as a list of 3strings list </param>
        /// <param name="WGS84Height">Height of the WGS84 coordinate in meters</param>
        /// <returns>A list of strings where the fist element (0) contains Latitude, the second element (1) contains Longitude,
        /// followed by the RD height, RD x value, RD y value, the NLGeo2004 height, the NZ97 height,
        /// the grid correction flags, the meridian convergence and the scale factor.
        /// When the input vectors have other values than numeric
        /// an error message will be returned as the only element.
        /// </returns>
        List<string> FromWGS84InDMSToRDNap(List<string> Lat, List<string> Lon, string WGS84Height);

        /// <summary>
        /// Get the RDNap from Wgs84 coordinates in degrees, decimals as a list of strings 
        /// </summary>
        /// <param name="Lat">Latitude degrees, decimals as a strings </param>
        /// <param name="Lon">Longitude degrees, decimals  as a strings </param>
        /// <param name="WGS84Height">Height of the WGS84 coordinate in meters</param>
        /// <returns>A list of strings where the first six elements contain the Latitude and Longitude
        /// as degrees, minutes and seconds, followed by the RD height, RD x value, RD y value,
        /// the NLGeo2004 height, the NZ97 height, the grid correction flags,
        /// the meridian convergence and the scale factor.
        /// When the input values are other than numeric
        /// an error message will be returned as the only element.
        /// </returns>
        List<string> FromWGS84ToRDNap(string Lat, string Lon, string WGS84Height);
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
        List<string> FromRDNapToWGS84(string x, string y, string NAPheight );

        /// <summary>
        /// Get the RDNap from ETRS89 coordinates in degrees, decimal minutes and seconds as a list of strings  
        /// </summary>
        /// <param name="Lat">Latitude degrees, decimal minutes and seconds as a list of 3 strings list </param>
        /// <param name="Lon">Longitude degrees, decimal minutes and seconds as a list of 3strings list </param>
        /// <param name="ETR89SHeight">Height of the ETRS89 coordinate in meters</param>
        /// <returns>A list of strings where the fist element (0) contains Latitude, the second element (1) contains Longitude,
        /// followed by the RD height, RD x value, RD y value, the NLGeo2004 height, the NZ97 height,
        /// the grid correction flags, the meridian convergence and the scale factor.
        /// When the input vectors have other values than numeric
        /// an error message will be returned as the only element.
        /// </returns>
        List<string> FromETRS89InDMSToRDNap(List<string> Lat, List<string> Lon, string ETR89SHeight);

        /// <summary>
        /// Get the RDNap from ETRS89 coordinates in degrees, decimals as a list of strings 
        /// </summary>
        /// <param name="Lat">Latitude degrees, decimals as a strings </param>
        /// <param name="Lon">Longitude degrees, decimals  as a strings </param>
        /// <param name="ETRS89Height">Height of the ETRS89 coordinate in meters</param>
        /// <returns>A list of strings where the first six elements contain the Latitude and Longitude
        /// as degrees, minutes and seconds, followed by the RD height, RD x value, RD y value,
        /// the NLGeo2004 height, the NZ97 height, the grid correction flags,
        /// the meridian convergence and the scale factor.
        /// When the input values are other than numeric
        /// an error message will be returned as the only element.
        /// </returns>
        List<string> FromETRS89ToRDNap(string Lat, string Lon, string ETRS89Height);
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
        List<string> FromRDNapToETRS89(string x, string y, string NAPheight);




        
    }
}
