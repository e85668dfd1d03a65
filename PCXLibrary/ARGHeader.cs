/*
 * Holds small shared types for the library: an event-args carrier for a coordinate with its
 * MGRScode, a five-flag data-format enum with a decoder that turns an integer bit mask into the
 * list of set formats, a five-level publication-tree enum with checks that test a tree node's tag
 * for a given level, and plain property bags for a datum and a start/end datum pair. The level
 * checks read Level from GeneralControls.TreeHandler.tviMeta, and the other types keep no state
 * beyond their own properties.
 */
using System;
using System.Collections.Generic;

namespace PCXLibrary
{
    /// <summary>
    /// The coordinate property is typed object, so a receiver has to cast it to whatever type the
    /// raiser stored.
    /// </summary>
    public class CBEventCoordinate : EventArgs
    {
        public object coordinate { get; set; }
        public string MGRScode { get; set; }
    }
    public class EnumFormatOfData
    {
        /// <summary>
        /// The values are distinct powers of two, so several formats can be packed into one int and
        /// taken apart again by FindEnums.
        /// </summary>
        public enum FormatOfData
        {
            General = 16
            , GeoIn = 8
            , GeoOut = 4
            , CartIn = 2
            , CartOut = 1
        }

        public EnumFormatOfData() { }

        /// <summary>
        /// Tests each bit from lowest to highest and adds the matching format, so the result is
        /// always ordered CartOut, CartIn, GeoOut, GeoIn, General. For example, flag 10 (8+2) gives
        /// [CartIn, GeoIn] and 0 gives an empty list. Bits above 16 are ignored, and -1 has every
        /// bit set, so it yields all five.
        /// </summary>
        public List<FormatOfData> FindEnums(int FormatOfDataFlag)
        {
            List<FormatOfData> results = new List<FormatOfData>();

            if ((FormatOfDataFlag & 1) > 0)
            {
                results.Add(FormatOfData.CartOut);
            }
            if ((FormatOfDataFlag & 2) > 0)
            {
                results.Add(FormatOfData.CartIn);
            }
            if ((FormatOfDataFlag & 4) > 0)
            {
                results.Add(FormatOfData.GeoOut);
            }
            if ((FormatOfDataFlag & 8) > 0)
            {
                results.Add(FormatOfData.GeoIn);
            }
            if ((FormatOfDataFlag & 16) > 0)
            {
                results.Add(FormatOfData.General);
            }
            return results;
        }
    }

    public static class EnumPublicationTree
    {
        /// <summary>
        /// These levels match the Level numbers tested below, from 0 for root to 4 for version.
        /// </summary>
        public enum publevel : int
        {
            root = 0
            , general = 1
            , category = 2
            , product = 3
            , version = 4
        }

        /// <summary>
        /// Each IsLevel method returns true only when tag is exactly a tviMeta whose Level equals
        /// its fixed number. The test uses GetType equality, so a subclass instance gives false,
        /// and null or any other type also gives false.
        /// </summary>
        public static bool IsLevelRoot(object tag)
        {
            bool res = false;
            if (tag != null)
            {
                if (tag.GetType().Equals(typeof(GeneralControls.TreeHandler.tviMeta)))
                {
                    res = ((GeneralControls.TreeHandler.tviMeta)tag).Level == 0 ? true : false;
                }
            }
            return res;
        }
        public static bool IsLevelGeneral(object tag)
        {
            bool res = false;
            if (tag != null)
            {
                if (tag.GetType().Equals(typeof(GeneralControls.TreeHandler.tviMeta)))
                {
                    res = ((GeneralControls.TreeHandler.tviMeta)tag).Level == 1 ? true : false;
                }
            }
            return res;
        }
        public static bool IsLevelCategory(object tag)
        {
            bool res = false;
            if (tag != null)
            {
                if (tag.GetType().Equals(typeof(GeneralControls.TreeHandler.tviMeta)))
                {
                    res = ((GeneralControls.TreeHandler.tviMeta)tag).Level == 2 ? true : false;
                }
            }
            return res;
        }
        public static bool IsLevelProduct(object tag)
        {
            bool res = false;
            if (tag != null)
            {
                if (tag.GetType().Equals(typeof(GeneralControls.TreeHandler.tviMeta)))
                {
                    res = ((GeneralControls.TreeHandler.tviMeta)tag).Level == 3 ? true : false;
                }
            }
            return res;
        }
        public static bool IsLevelVersion(object tag)
        {
            bool res = false;
            if (tag != null)
            {
                if (tag.GetType().Equals(typeof(GeneralControls.TreeHandler.tviMeta)))
                {
                    res = ((GeneralControls.TreeHandler.tviMeta)tag).Level == 4 ? true : false;
                }
            }
            return res;
        }
    }

    /// <summary>
    /// Pairs a start and an end datum. Both properties are null until they are set.
    /// </summary>
    public class trsDatumInfo
    {
         public datumInformation startDatum { get; set; }
        public datumInformation  endDatum { get; set; }
    }
    /// <summary>
    /// A flat record of one datum: its ids and region, the ellipsoid name, axis and flattening, the
    /// Par* numeric parameters with their acronym and source, and a start date. It has no behavior.
    /// </summary>
    public class datumInformation
    {
        public string FullID { get; set; }
        public string Region { get; set; }
        public string ID { get; set; }
        public string EllipsName { get; set; }
        public double EllipsAxis { get; set; }
        public double EllipsFlat { get; set; }
        public string ParAcronym { get; set; }
        public string ParSource { get; set; }
        public double ParDX { get; set; }
        public double ParDY { get; set; }
        public double ParDZ { get; set; }
        public double ParRX { get; set; }
        public double ParRY { get; set; }
        public double ParRZ { get; set; }
        public double ParSX { get; set; }
        public double ParSY { get; set; }
        public double ParSZ { get; set; }
        public double ParSF { get; set; }
        public DateTime startdate { get; set; }
    }
}
