using System;
using PCTransGeodeticLibrary;
using Proj4TransformationLibrary;
using AntillesTransformation.Region;

namespace AntillesTransformation
{
    /// <summary>
    ///
    /// Antilles  implements IAntilles.
    /// First thing it does, is detecting the rectangular coordinate and geodetic coordinate.
    /// Next , it goes into the AntillesTransformer for actual transforming.
    /// </summary>
    public class Antilles : IAntilles
    {
        #region implemented interface method
        /// <summary>
        /// point is a flat list of X,Y,Z triples and the result has the same length. An empty array
        /// comes back if either CRS cannot be built, and a 0,0,0 triple wherever the transformer
        /// returns null.
        /// </summary>
        public double[] Transform(string src, double[] point, string tgt, string AreaCode)
        {
            // This stays the returned value when srcCRS or dstCRS is null.
            double[] result = new double[0];
            CoordinateReferenceSystemFactory srcfactory = new CoordinateReferenceSystemFactory();
            if (srcfactory != null)
            {

                CoordinateReferenceSystem srcCRS = srcfactory.CreateFromXml(src);
                CoordinateReferenceSystem dstCRS = srcfactory.CreateFromXml(tgt);
                if (srcCRS != null && dstCRS != null)
                {
                    // n must be a multiple of 3. Otherwise point[p + 1] or point[p + 2] reads past
                    // the end and throws IndexOutOfRangeException.
                    int n = point.Length;
                    result = new double[n];
                    AntillesTransformer transformer = new AntillesTransformer(srcCRS, dstCRS,AreaCode);
                    for (int p = 0; p < n; p += 3)
                    {
                        result[p] = 0.0;
                        result[p + 1] = 0.0;
                        result[p + 2] = 0.0;
                        // For geodetic systems X is longitude and Y latitude, as DoFlow reads
                        // them.
                        Coordinate input = new Coordinate(point[p], point[p + 1], point[p + 2]);
                        Coordinate rdnap = transformer.Transform(input);
                        // A null leaves the zeros written above, so the caller cannot tell a
                        // failed point from a real 0,0,0.
                        if (rdnap != null)
                        {
                            result[p] = rdnap.X;
                            result[p + 1] = rdnap.Y;
                            result[p + 2] = rdnap.Z;
                        }
                    }
                }
            }
            return result;
        }
        #endregion
        /// <summary>
        /// The heart of the system. AntillesTransformer contains  all  software
        /// to change geodetic coordinates of one system to the other.
        /// </summary>
        public class AntillesTransformer
        {
            public readonly CoordinateReferenceSystem _srcCRS;
            public readonly CoordinateReferenceSystem _dstCRS;
            public readonly string EilandCode;
            public AntillesTransformer(CoordinateReferenceSystem srcCRS, CoordinateReferenceSystem dstCRS, string Area)
            {
                _srcCRS = srcCRS;
                _dstCRS = dstCRS;
                EilandCode = Area;
            }

            /// <summary>
            /// A fresh Island is built per point, so no state carries over between points. Both
            /// codes are detected again on every call, from the CRS names only.
            /// </summary>
            public Coordinate Transform(Coordinate src)
            {
                var Island = new Island(EilandCode);
                TransformCode TCi = DetectFrom();
                TransformCode TCo = DetectTo();
                return DoFlow(Island, src, TCi, TCo);
            }
            /// <summary>
            /// Um   transform a rectangular  coordinate ( UTM /LandRegister )
            /// to another rectangular coordinate  we  transform first to our
            /// internal rectangular coordinate (UTM_IE) and  via the internal
            /// geodetic coordinate (GEO_IE) , for further transformaton to WGS84.
            /// The process is reversible. GEO_wgs is WGS84 derived geodetical.
            /// </summary>
            #region Type Detection
            /// <summary>
            /// This software contains several coordinate systems. Everything
            /// is detected automaticly.To simplify software in  this system ,
            /// we use numeric  instead of strings coordinatesystem  codes. (LR, UTMie, UTMws,
            ///  GEO-IE, GEO-WGS  etc)
            /// We detect first what the source system is , then what the target system is
            /// </summary>
            private TransformCode DetectFrom()
            {
                // nop remains when the projection or ellipsoid name is not recognised, and DoFlow
                // has no case for it.
                var code = TransformCode.nop;
                {
                    int PrCode = ProjectionCode(_srcCRS.Projection.Name);
                    if (PrCode == 0)
                    {
                        int ElCode = EllipsoidCode(_srcCRS.Projection.Ellipsoid.Name);
                        if (ElCode == 0) code = TransformCode.geowgs;
                        else if (ElCode == 1) code = TransformCode.geoie;
                        else if (ElCode == 2) code = TransformCode.geopsad;
                    }

                    else if (PrCode == 1)
                    {
                        int ElCode = EllipsoidCode(_srcCRS.Projection.Ellipsoid.Name);
                        if (ElCode == 0) code = TransformCode.utmwgs;
                        else if (ElCode == 1) code = TransformCode.utmie;
                        else if (ElCode == 2) code = TransformCode.utmpsad;
                    }

                    else if (PrCode == 2) code = TransformCode.kadaster;
                }
                return code;
            }
            /// <summary>
            /// Here we check what the target projection is. Same as above
            /// </summary>
            private TransformCode DetectTo()
            {
                var code = TransformCode.nop;
                {
                    int PrCode = ProjectionCode(_dstCRS.Projection.Name);
                    if (PrCode == 0)
                    {
                        int ElCode = EllipsoidCode(_dstCRS.Projection.Ellipsoid.Name);
                        if (ElCode == 0) code = TransformCode.geowgs;
                        else if (ElCode == 1) code = TransformCode.geoie;
                        else if (ElCode == 2) code = TransformCode.geopsad;
                    }
                    else if (PrCode == 1)
                    {
                        int ElCode = EllipsoidCode(_dstCRS.Projection.Ellipsoid.Name);
                        if (ElCode == 0) code = TransformCode.utmwgs;
                        else if (ElCode == 1) code = TransformCode.utmie;
                        else if (ElCode == 2) code = TransformCode.utmpsad;
                    }
                    else if (PrCode == 2) code = TransformCode.kadaster;
                }
                return code;
            }
            /// <summary>
            /// In the Ellipsoid name there should be something that identify.
            /// So WGS  has something like wgs  INT like int etc.
            /// </summary>
            private int EllipsoidCode(string name)
            {
                // wgs == 0 int == 1 , psad ==2
                int code = -1;
                // A null name throws here. The first match wins, so a name holding both "WGS" and
                // "INT" gives 0.
                string _name = name.ToUpper();
                if (_name.Contains("WGS")) code = 0;
                else if (_name.Contains("INT")) code = 1;
                else if (_name.Contains("PSAD")) code = 2;
                return code;
            }
            /// <summary>
            /// There are 3 projections. Identification is with names.
            /// </summary>
            private int ProjectionCode(string name)
            {
                // utm,  geo or  lr
                int code = -1;
                string _name = name.ToUpper();
                // Order matters because "LR" is a short substring and is tested last. A name
                // containing both "TMERC" and "LR" counts as 1.
                if (_name.Contains("LONGLAT")) code = 0;
                else if (_name.Contains("TMERC")) code = 1;
                else if (_name.Contains("LR")) code = 2;
                return code;
            }
            #endregion

            /// <summary>
            /// These drive the complete transformation  process.
            /// </summary>
            #region Transforms
            /// <param name="Island">contains the  constants for the specific island</param>
            /// <param name="point">Point to be transformed</param>
            /// <param name="TCi">This contains the  information from what system is transformd</param>
            /// <param name="TCo">this contains the   transformed code</param>
            private Coordinate DoFlow(Island Island, Coordinate point, TransformCode TCi, TransformCode TCo)
            {
                // We first input the source system to the intern system
                //  Each step we input the source coordinate in the intern system
                var result = new Coordinate();
                // The psad codes and nop have no case here, so Island gets no input coordinates
                // for them.
                switch (TCi)
                {
                    case TransformCode.kadaster:
                        Island.XLR = point.X;
                        Island.YLR = point.Y;
                        Island.hoogte = point.Z;
                        InputIsLandRegister(Island);
                        break;

                    case TransformCode.utmie:
                        Island.XIE = point.X;
                        Island.YIE = point.Y;
                        Island.hoogte = point.Z;
                        InputIsUTMie(Island);
                        break;

                    case TransformCode.utmwgs:
                        Island.XWGS = point.X;
                        Island.YWGS = point.Y;
                        Island.hoogte = point.Z;
                        InputIsUTMwgs(Island);
                        break;

                    case TransformCode.geoie:
                        // DtR converts the angles into the unit Island works in, and RtD converts
                        // them back on output.
                        Island.LONie = GeodeticFunctions.DtR(point.X);
                        Island.LATie = GeodeticFunctions.DtR(point.Y);
                        Island.hoogte = point.Z;
                        InputIsGEOie(Island);
                        break;

                    case TransformCode.geowgs:
                        Island.LONwgs = GeodeticFunctions.DtR(point.X);
                        Island.LATwgs = GeodeticFunctions.DtR(point.Y);
                        Island.hoogte = point.Z;
                        InputIsGEOwgs(Island);
                        break;
                }
                // and next  we output the result to  the desired rectangular coordinate
                switch (TCo)
                {
                    // All three rectangular targets return ZLR as height. Only the geodetic
                    // targets use ZIE or ZWGS.
                    case TransformCode.kadaster:
                        result.X = Island.XLR;
                        result.Y = Island.YLR;
                        result.Z = Island.ZLR;
                        break;

                    case TransformCode.utmie:
                        result.X = Island.XIE;
                        result.Y = Island.YIE;
                        result.Z = Island.ZLR;
                        break;

                    case TransformCode.utmwgs:
                        result.X = Island.XWGS;
                        result.Y = Island.YWGS;
                        result.Z = Island.ZLR;
                        break;

                    case TransformCode.geoie:
                        result.X = GeodeticFunctions.RtD(Island.LONie);
                        result.Y = GeodeticFunctions.RtD(Island.LATie);
                        result.Z = Island.ZIE;
                        break;

                    case TransformCode.geowgs:
                        result.X = GeodeticFunctions.RtD(Island.LONwgs);
                        result.Y = GeodeticFunctions.RtD(Island.LATwgs);
                        result.Z = Island.ZWGS;
                        break;
                }
                return result;
            }
            #region Input From Source
            /// <summary>
            /// The way we treated the LandRegister. We first input
            /// From the Source system (the Land Register in this
            /// Specific Case), and input the values t the Intern
            /// System. ( Which is kind of UTM , based for every Island
            /// according to the current standards. No Gausian yet)
            /// The LandRegister system contains rectangular Coordinates , which are
            /// after a simple projection in to UTM representation.
            /// Form this Interm System the values are inputted in the
            /// Internal Geodatic  Coordinate system , next the WGS values are
            /// calculated. Finally from the GEO_WGS coordinate to the
            /// UTM_WGS coordinates are calculated.
            /// The process is reversable
            /// </summary>
            /// <param name="Island">Contains Island  specific variables</param>
            private void InputIsLandRegister(Island Island)
            {
                // The land register height is passed on unchanged as ZLR.
                Island.ZLR = Island.hoogte; // Roughly according to Kadaster
                Island.LRtoUTM_IE();
                Island.UTM_IEtoGEO_IE();

                // A NaN height skips the geoid correction, and ZIE then keeps whatever value
                // Island already holds.
                if (!double.IsNaN(Island.hoogte))
                {
                    // This first pass with ZIE = 0 only yields LONwgs, LATwgs for geoidh and the
                    // ZWGS that a zero height produces.
                    Island.ZIE = 0.0; // Roughly according to Kadaster;
                    Island.GEO_IEto_GEO_WGS();              // to be calculated the geoidh
                    // Subtracting that offset makes the next pass give ZWGS = hoogte + geoidh when
                    // ZWGS moves one-for-one with ZIE. Example: ZIE 0 gives ZWGS -20, hoogte 5,
                    // geoidh -30, so ZIE = 5 - 30 + 20 = -5, and the pass then gives ZWGS -25.
                    Island.ZIE = Island.hoogte + Island.geoidh(Island.LONwgs, Island.LATwgs) - Island.ZWGS;
                }
                // This final pass sets the WGS position and height, and GEO_WGStoUTM_WGS depends
                // on it, so it must run first.
                Island.GEO_IEto_GEO_WGS();
                Island.GEO_WGStoUTM_WGS();
            }

            /// <summary>
            /// The way we treated the UTM_IE. We first input
            /// From the Source system (the UTM_IE in this
            /// Specific Case), and input the values t the Intern
            /// System. ( Which is in the exact same UTM system
            /// used for every Island according to the current standards.
            /// Takes no care of the Kadaster coordinate system)
            /// UTM_IE System is  rectangular.
            /// Form this Interm System the values are inputted in the
            /// Internal Geodatic Coordinates system , next the WGS values are
            /// calculated. Then from the GEO_WGS coordinate to the
            /// UTM_WGS coordinates are calculated.
            /// Dirt simple.
            /// The process is reversable
            /// </summary>
            /// <param name="Island">Contains Island  specific variables</param>
            private void InputIsUTMie(Island Island)
            {
                // The height handling follows the same two-pass pattern as the land register path.
                Island.ZLR = Island.hoogte;  // Roughly according
                Island.UTM_IEtoGEO_IE();
                if (!double.IsNaN(Island.hoogte))
                {
                    Island.ZIE = 0.0; // Roughly according to Kadaster;
                    Island.GEO_IEto_GEO_WGS();              // to be calculated the geoidh
                    Island.ZIE = Island.hoogte + Island.geoidh(Island.LONwgs, Island.LATwgs) - Island.ZWGS;
                }
                Island.GEO_IEto_GEO_WGS();
                Island.GEO_WGStoUTM_WGS();
                // The land register output is derived from the UTM_IE input, not from the WGS
                // results.
                Island.UTM_IEtoLR();
            }
            /// <summary>
            /// The way we treated the UTM_WGS. We first input
            /// From the Source system (the UTM_WGS in this
            /// Specific Case), and input the values t the Intern
            /// System. ( Which is in the exact same UTM system
            /// used for every Island according to the current standards.
            /// Takes no care of the Kadaster coordinate system)
            /// UTMwgs System is  rectangular.
            /// Next the constants  GEO_WGS  are
            /// calculated. Then the GEO_WGS coordinates are corrected to yield
            /// the UTM_IE coordinates . From these last  coordinates the old landregister
            /// system is calculated. A lot of ups and downs.
            /// The process is reversable
            /// </summary>
            /// <param name="Island">Contains Island  specific variables</param>
            private void InputIsUTMwgs(Island Island)
            {
                Island.ZLR = Island.hoogte; // Roughly according to Kadaster;
                // geoidh needs LONwgs and LATwgs, so this conversion must come before it. With a
                // NaN height ZWGS is not set here.
                Island.UTM_WGStoGEO_WGS();
                if (!double.IsNaN(Island.hoogte))
                {
                    // The WGS height is taken as input height plus the geoid height at the point.
                    Island.ZWGS = Island.hoogte + Island.geoidh(Island.LONwgs, Island.LATwgs);
                }
                Island.GEO_WGStoGEO_IE();
                Island.GEO_IEtoUTM_IE();
                Island.UTM_IEtoLR();
            }
            /// <summary>
            /// The way we treated the GEO_IE. We first input
            /// From the Source system (the GEO_IE in this
            /// Specific Case), and input the values t the Intern
            /// System. ( Which is in the exact same UTM system
            /// used for every Island according to the current standards.
            /// Takes no care of the Kadaster coordinate system)
            /// UTM_IE System is  rectangular.
            /// Form this Interm System the values are inputted in the
            /// Internal Geodatic Coordinates system , next the WGS values are and
            /// calculated. Then from the GEO_WGS coordinate to the
            /// UTM_WGS coordinates are calculated.
            /// Dirt simple.
            /// The process is reversable
            /// </summary>
            /// <param name="Island">Contains Island  specific variables</param>
            private void InputIsGEOie(Island Island)
            {
                Island.GEO_IEtoUTM_IE();
                // ZIE is set before GEO_IEto_GEO_WGS so that the input height is carried into
                // ZWGS.
                Island.ZIE = Island.hoogte; // Roughly according to Kadaster;
                Island.GEO_IEto_GEO_WGS();
                Island.GEO_WGStoUTM_WGS();
                Island.UTM_IEtoLR();
                // This needs ZWGS and the WGS position, so it has to follow GEO_IEto_GEO_WGS.
                Island.ZLR = Island.ZWGS - Island.geoidh(Island.LONwgs, Island.LATwgs);
            }

            /// <summary>
            /// The way we treated the GEO_WGS. We first input
            /// From the Source system (the GEO_WGS in this
            /// Specific Case), and input the values t the Intern
            /// System. ( Which is in the exact same UTM system
            /// used for every Island according to the current standards.)
            /// Takes no care of the Kadaster coordinate system
            /// UTM_IE System is  rectangular.
            /// Form this Interm System the values are inputted in the
            /// Internal Geodatic Coordinates system , next the WGS values are and
            /// calculated. Then from the GEO_WGS coordinate to the
            /// UTM_WGS coordinates are calculated.
            /// Dirt simple.
            /// The process is reversable
            /// </summary>
            /// <param name="Island">Contains Island  specific variables</param>
            private void InputIsGEOwgs(Island Island)
            {
                Island.GEO_WGStoUTM_WGS();
                // ZWGS must be set before GEO_WGStoGEO_IE so that the height reaches the IE side.
                Island.ZWGS = Island.hoogte; // Roughly according to Kadaster;
                Island.GEO_WGStoGEO_IE();
                Island.GEO_IEtoUTM_IE();
                Island.UTM_IEtoLR();
                // The geoid is looked up at LONie and LATie, which GEO_WGStoGEO_IE produces, so
                // this line must follow it.
                Island.ZLR = Island.ZWGS - Island.geoidh(Island.LONie, Island.LATie);
            }
            #endregion

            /// <summary>
            /// nop = 0 marks an undetected system. utmpsad and geopsad are detected but not handled
            /// in DoFlow, so such points return the Coordinate as new Coordinate() leaves it.
            /// </summary>
            public enum TransformCode { nop = 0, kadaster, utmie, utmpsad, utmwgs, geoie, geopsad, geowgs }
            #endregion
        }
    }
}
