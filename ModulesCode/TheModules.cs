/*
 * Turns one batch of input items into an XML result tree. DoModule reads the numeric ActionCode
 * from the batch settings and picks one private routine, which builds a PCXFeatures root with a
 * single PCXModule child named after the action. Each routine wraps the DataInfo in a typed list
 * class, walks its items and sends coordinates through the four service proxies created in the
 * constructor: grid lookups (proxyGS), CRS transforms (proxyP4), ellipsoidal computations
 * (proxyPG) and CRS strings (proxyTP). Batch settings such as TargetUnit, TargetType, ActionCode
 * and the grid flags choose units, feature type and sub-branches inside the routines. Most
 * routines pack each item's result through CreateFeatureSet, while the tangent routines build
 * larger featuresets themselves; AdjustUtmCM and AdjustUtmHem rewrite CRS XML text before a
 * transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using FeatureXML;
using FeatureXML.Lists;
using FeatureXML.Entiteiten;
using PCXFeature;

namespace ModulesCode
{
    /// <summary>
    /// Holds the settings and input of one batch plus the service proxies, all set once in the
    /// constructor and read-only afterwards; a caller constructs it and then calls DoModule to get
    /// the result tree.
    /// </summary>
    public class TheModules
    {
        #region ConstructorsAndPropertys
        /// <summary>
        /// Stores the batch and data info as given and creates one object per service proxy; the
        /// calculations start only in DoModule.
        /// </summary>
        public TheModules(BatchInfo BI, DataInfo DI)
        {
            InfoOfBatch = BI;
            InfoOfData = DI;
            // The proxies are typed by their interfaces and created here once per instance, so
            // every routine of this object talks to the same proxyGS; the grid a routine selects
            // with LoadGrid is selected on the same object its later lookups go to.
            proxyGS =new  GridService.GridService();
            proxyPG =new  PCTransGeodetic.PCTransGeodetic();
            proxyP4 =new  Proj4Transformation.Proj4Transformation();
            proxyTP =new  TransformationParameters.TransformationParameters();
        }

        /// <summary>
        /// Batch settings read throughout: ActionCode picks the routine and branch, ActionName
        /// names the PCXModule, TargetUnit and TargetType give output unit and feature type, and
        /// fields such as useLam72GridInt, zoneInRechtswert, dataType and CaribIsland steer single
        /// branches.
        /// </summary>
        public BatchInfo InfoOfBatch { get; }

        /// <summary>
        /// Raw input of the batch; each routine hands it to its own list class, except DoRD and
        /// DoRDNAP18V1, which hand over InfoOfData.Copy() instead of the instance itself.
        /// </summary>
        public DataInfo InfoOfData{ get;}

        /// <summary>
        /// Grid-based lookups such as height-model values, EGM96 coefficients, RD grid shifts,
        /// station velocities, tidal values and WMM coefficient data; DoRD and the RDNAP18 variants
        /// call LoadGrid before their lookups.
        /// </summary>
        private GridService.IGridService proxyGS { get; }

        /// <summary>
        /// Ellipsoidal computations on a given semi-major axis and flattening: areas, direct and
        /// inverse problems, intersections, nearest approach, tangents, astronomic values, WMM
        /// evaluation, zone lookup and MGRS encoding and decoding.
        /// </summary>
        private PCTransGeodetic.IPCTransGeodetic proxyPG { get; }

        /// <summary>
        /// Coordinate transformations between two CRS strings; Transform is used for plain
        /// positions and TransformECEF for ECEF positions, including the six-element
        /// position-plus-velocity array in DoECEF.
        /// </summary>
        private Proj4Transformation.IProj4Transformation proxyP4 { get; }
        
        /// <summary>
        /// Produces CRS strings from a semicolon-separated key and a projection type such as
        /// longlat or ecef; only the two RDNAP18V1 variants call it.
        /// </summary>
        private TransformationParameters.ITransformationParameters proxyTP { get; }
        #endregion ConstructorsAndPropertys

        /// <summary>
        /// De uit te voeren functie wordt bepaald aan de hand van de in BatchInfo gespecificeerde 'ActionCode', waarna de
        /// modulecode zelf uitgevoerd wordt.
        /// </summary>
        /// <returns>Resultaten van het uitvoeren van de modulecode</returns>
        public XElement DoModule()
        {
            // Stays null when the code matches no case, so the caller gets null rather than an
            // empty PCXFeatures tree for an unknown ActionCode.
            XElement backToProxy = null;
        // Several codes share a routine, and that routine then tests ActionCode again to pick its
        // branch; for example 201 and 202 both reach DoRD, which runs one conversion direction for
        // 201 and the reverse direction for 202.
        switch (InfoOfBatch.ActionCode)
        {
            case 101:   // Datum transformatie
                backToProxy = DoDT(InfoOfBatch.ActionName); 
                break;
            // Code 104 does a plain ECEF transform in DoECEF; 105 and 106 take the velocity path
            // there.
            case 104:
            case 105:
            case 106:
                backToProxy = DoECEF(InfoOfBatch.ActionName);
                break;
            case 201:
            case 202:
                backToProxy = DoRD(InfoOfBatch.ActionName);
                break;
            // 230 runs the forward RDNAP18V1 variant and 231 the reverse one; both go through
            // DoRDNAP18V1.
            case 230:
            case 231:
                backToProxy = DoRDNAP18V1(InfoOfBatch.ActionName);
                break;
            // The four codes 305, 306, 3050 and 3060 all land in DoGK; 305 and 306 add a
            // GetBeta2007 step there, 3050 and 3060 do not.
            case 305:
                backToProxy = DoGK(InfoOfBatch.ActionName);
                break;
            case 306:
                backToProxy = DoGK(InfoOfBatch.ActionName);
                break; 
            case 3050:
                backToProxy = DoGK(InfoOfBatch.ActionName);
                break;
            case 3060:
              backToProxy = DoGK(InfoOfBatch.ActionName);
              break; 
            // 215 and 216 run through the first pair of branches of DoLam, 217 and 218 through the
            // second pair.
            case 215:
                backToProxy = DoLam(InfoOfBatch.ActionName);
                break;
            case 216:
                backToProxy = DoLam(InfoOfBatch.ActionName);
                break; 
            case 217:
                backToProxy = DoLam(InfoOfBatch.ActionName);
                break;
            case 218:
                backToProxy = DoLam(InfoOfBatch.ActionName);
                break; 
            // 307 encodes a geographic point, 308 decodes a code string and 309 encodes a grid
            // point; all three are handled in DoMGRS.
            case 307:
                backToProxy = DoMGRS(InfoOfBatch.ActionName);
                break;
            case 308:
                backToProxy = DoMGRS(InfoOfBatch.ActionName);
                break;
            case 309:
                backToProxy = DoMGRS(InfoOfBatch.ActionName);
                break; 
            // These codes share DoCP, a point transform from one CRS to another; inside it only
            // 207 (Antilles transformation), 208 (easting offset) and 304 (no UTM CRS rewrite) get
            // special handling.
            case 102:
            case 103:
            case 207:
            case 208:
            case 301:
            case 302:
            case 303:
            case 304:
            case 401:
            case 402:
            case 403:
            case 404:
            case 405:
            case 406:
            case 407: 
            case 408:
            case 501:
            case 502:
            case 503:
            case 504:
            case 505:
            case 506:
            case 507:
                backToProxy = DoCP(InfoOfBatch.ActionName);
                break;
            case 601:
                backToProxy = DoArea(InfoOfBatch.ActionName);
                break;
            case 602:
                backToProxy = DoDGP(InfoOfBatch.ActionName);
                break;
            case 603:
                backToProxy = DoIGP(InfoOfBatch.ActionName);
                break;
            case 604:
                backToProxy = DoNA(InfoOfBatch.ActionName);
                break;
            case 605:
                backToProxy = DoILS(InfoOfBatch.ActionName);
                break;
            case 606:
               backToProxy = DoILC(InfoOfBatch.ActionName);
               break;
            case 607:
               backToProxy = DoITC(InfoOfBatch.ActionName);
               break;
            case 608:
               backToProxy = DoTTC(InfoOfBatch.ActionName);
               break;
            case 609:
               backToProxy = DoT2C(InfoOfBatch.ActionName);
               break;
            case 610:
                // The flag selects the intersection with a meridian (true, code 611) or with a
                // latitude line (false, code 610).
                backToProxy = DoILMP(false, InfoOfBatch.ActionName);
                break;
            case 611:
                backToProxy = DoILMP(true, InfoOfBatch.ActionName);
                break;
            case 701:
                // true (701) converts towards astronomic values in one forward pass; false (702)
                // runs the iterative search back.
                backToProxy = DoAstr(true, InfoOfBatch.ActionName);
                break;
            case 702:
                backToProxy = DoAstr(false, InfoOfBatch.ActionName);
                break;
            case 703:
                backToProxy = DoTidal(InfoOfBatch.ActionName);
                break;
            // The three codes differ only in ActionName here; DoMag never tests ActionCode.
            case 7040:
            case 7041:
            case 7042:
                backToProxy = DoMag(InfoOfBatch.ActionName);
                break;
            default:
                break;
        }
        return (backToProxy);
        } // DoModule

        /// <summary>
        /// For every item of the list, transforms the point from FromCRS to ToCRS and reports the
        /// result together with the azimuth and distance between the input and output positions on
        /// the list's ellipsoid (axis, flat).
        /// </summary>
        private XElement DoDT(string ActionName)
        {
            ListDatumTransformation DTList = new ListDatumTransformation(InfoOfData);
            // Root and module element are built together; modul keeps a reference so items are
            // appended inside PCXModule rather than to the root.
            XElement featuresDT = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresDT.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            // Unit and feature type come from the batch once and are used for every output point
            // of the loop; the azimuth feature below uses fixed degrees and metres instead.
            PcxFeature.metricUnit mUnit =pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType = pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (DT a in DTList.DTS)
            {
                #region DatumTransformation
                // The output point is also the second position for the azimuth computation, so the
                // azimuth and distance describe the shift the transform caused.
                double[] outputPoint = proxyP4.Transform(DTList.FromCRS, a.point.PointInArray(), DTList.ToCRS);
                // The two false flags are passed as they stand; elements 0 and 1 become azimuth
                // values in degrees, element 2 the distance in metres, and element 3 is passed as
                // the last argument of CreateAzimuthDistance.
                double[] backAzDist = proxyPG.GetAzimuthDistance(DTList.axis, DTList.flat, a.point.PointInArray(), outputPoint, false, false);

                PcxFeature ptF = new PcxFeature(sType);
                ptF.CreatePointFeature(outputPoint, mUnit);
                PcxFeature aziF = new PcxFeature(PcxFeature.SpecialType.na);
                aziF.CreateAzimuthDistance(backAzDist[0], backAzDist[1],
                    PcxFeature.metricUnit.deg, backAzDist[2],
                    PcxFeature.metricUnit.m, backAzDist[3]);
                // The point goes first with the item's remark attached, the azimuth feature
                // second.
                modul.Add(CreateFeatureSet(a.trxID, ptF, a.remark, aziF));
                #endregion DatumTransformation
            }
            return (featuresDT);
        }




        /// <summary>
        /// Runs the RD conversion in one of two directions chosen by ActionCode: 201 takes ETRS
        /// input to RD coordinates with heights from GetNLGeo2004GL and GetNZ97GeoGL, 202 takes RD
        /// input with optional extra heights back through two transform stages.
        /// </summary>
        private XElement DoRD(string ActionName)
        {
            ListRD RDList = new ListRD(InfoOfData.Copy());
            XElement featuresRD = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresRD.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit =pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType = pcxC.StringToType(InfoOfBatch.TargetType);
            // Selects the RDNAP grid on the shared proxyGS before any of the grid lookups in the
            // loop.
            proxyGS.LoadGrid("RDNAP"); 

            foreach (RD a in RDList.RDS)
            {
                #region RijksDriehoek 
                // Stays null for any code other than 201 and 202; DoModule routes only those two
                // here.
                double[] outputPoint = null;
                if (InfoOfBatch.ActionCode == 201)
                {  // Etrs naar RijksDriehoek
                    double[] ETRSinput = a.point.PointInArray();
                    // Two transforms of the same input: the S1 result feeds the RD grid lookup,
                    // the S2 result feeds both height-model lookups.
                    double[] ETRSinputS1 = proxyP4.Transform(RDList.FromCRS_S1, ETRSinput, RDList.ToCRS_S1);
                    double[] ETRSinputS2 = proxyP4.Transform(RDList.FromCRS_S2, ETRSinput, RDList.ToCRS_S2);
                    
                    // The grid call with true gives the RD position the result object starts from;
                    // heights and status are added to it below.
                    RDnap Resultaat = new RDnap(proxyGS.GetRDXYGL(ETRSinputS1, true));
                    // A missing ellipsoidal height counts as 0.0, so the heights below then become
                    // the negated model values rather than NaN.
                    double ellHeight = Double.IsNaN(ETRSinputS2[2]) ? 0.0 : ETRSinputS2[2];
                    double[] NlgeoidZ = proxyGS.GetNLGeo2004GL(ETRSinputS2);
                    // Element 1 is the in-model flag of the NL lookup, and only the value 1.0
                    // gives a height. Example: ellipsoidal height 45.0 and model value 43.2 give
                    // 45.0 - 43.2 + 0.0088 = 1.8088.
                    if (NlgeoidZ[1] == 1.0)
                    {
                        Resultaat.NAPHeight = ellHeight - NlgeoidZ[0] + 0.0088;
                    }
                    else { Resultaat.NAPHeight = Double.NaN; }
                    // Status gains ten times the NL flag and, below, a hundred times the NZ97
                    // flag; with both flags at 1.0 the status grows by 110, with only the NL flag
                    // by 10.
                    Resultaat.status +=(10.0 * NlgeoidZ[1]);
                    double[] NZ97geoidZ = proxyGS.GetNZ97GeoGL(ETRSinputS2);
                    // The NZ97 lookup reports its flag in element 3, not in element 1 as the NL
                    // lookup does.
                    if (NZ97geoidZ[3] == 1.0)
                    {
                        Resultaat.MSLHeight = ellHeight - NZ97geoidZ[0];
                    }
                    else { Resultaat.MSLHeight = Double.NaN; }
                    Resultaat.status += (100.0 * NZ97geoidZ[3]);

                    outputPoint = Resultaat.PointInArray();
                    // For flat-file batches a missing NAP height is written as -999.0 in element 3
                    // of the output array; other data types leave element 3 as PointInArray
                    // returned it.
                    if (InfoOfBatch.dataType == DataCheck.DataFormat.flatfile && Double.IsNaN(Resultaat.NAPHeight))
                    {
                        outputPoint[3] = -999.0;
                    }
                }
                else if (InfoOfBatch.ActionCode == 202) // Rijksdriehoek naar Geo2007 
                {
                    // Input may carry more than three elements; elements 3 and 4 are optional
                    // heights handled below.
                    double[] RDinput = a.point.PointInArray();

                    //Indien input z == "NaN" --> 0.0
                    double ellHeight = (Double.IsNaN(RDinput[2])) ? 0.0 : RDinput[2];

                    //Correcctie met gridgewaarde
                    double[] gridmeta = proxyGS.GetRDXYGL(RDinput, false);
                    // Working copy of the position, whose height is chosen by priority: element 3
                    // when present and not NaN, otherwise element 2, with NaN replaced by 0.0.
                    double[] newRDinput = new double[3];
                    newRDinput[0] = RDinput[0];
                    newRDinput[1] = RDinput[1];
                    newRDinput[2] =(double.IsNaN(RDinput[2])) ? 0.0 : RDinput[2];
                    if (RDinput.Count() > 3 && !Double.IsNaN(RDinput[3]))
                    {
                        newRDinput[2] = RDinput[3];
                    }
                    if (RDinput.Count() > 4 && Double.IsNaN(newRDinput[2]) && !Double.IsNaN(RDinput[4]))
                    {
                        newRDinput[2] = RDinput[4];
                    }
                    // Element 2 of the grid result is a flag; when it is 1.0 the shifts in
                    // elements 0 and 1 are added, e.g. x 155000.0 plus 0.12 gives 155000.12,
                    // otherwise the position goes on unshifted.
                    if (gridmeta[2] == 1.0)
                    {
                        newRDinput[0] = newRDinput[0] + gridmeta[0];
                        newRDinput[1] = newRDinput[1] + gridmeta[1];
                    }
                    // First transform stage; its result is also the lookup position for both
                    // height models, and its height element may be replaced before the second
                    // stage.
                    double[] newRDinputS1 = proxyP4.Transform(RDList.FromCRS_S1, newRDinput, RDList.ToCRS_S1);
                    
                    // Both stay NaN when the matching input element is missing or NaN or the model
                    // reports the point outside, and the height from the first stage is then kept.
                    double RDResH = Double.NaN, RDNapH = Double.NaN;
                    //Verwerk NAP-hoogten (4e element in huidige punt)
                    if (RDinput.Count() > 3 && !Double.IsNaN(RDinput[3]))
                    {
                        double[] NlgeoidZ = proxyGS.GetNLGeo2004GL(newRDinputS1);
                        if (NlgeoidZ[1] == 1.0)
                        {
                            // Inverse of the 201 formula: 1.8088 + 43.2 - 0.0088 gives back 45.0.
                            RDNapH = RDinput[3] + NlgeoidZ[0] - 0.0088;
                        }
                    }
                    

                    //Verwerk andere ellipsoide hoogten dan NAP (na attribuut 3, dan attribuut 4)
                    if (RDinput.Count() > 4 && !Double.IsNaN(RDinput[4]))
                    {
                        // Element 4 is used with the NZ97 model, whose flag sits in element 3 of
                        // the lookup result.
                        double[] NZ97geoidZ = proxyGS.GetNZ97GeoGL(newRDinputS1);
                        if (NZ97geoidZ[3]==1.0)
                        {
                            RDResH = RDinput[4] + NZ97geoidZ[0];
                        }
                        
                    }

                    //Pas hoogte aan die in newRDinputS1 gebruikt gaat worden
                    if (!Double.IsNaN(RDNapH))
                    {
                        newRDinputS1[2] = RDNapH;
                    }
                    else if (!Double.IsNaN(RDResH))
                    {
                        newRDinputS1[2] = RDResH;
                    }

                    // Second stage to the target CRS; the output height is whichever height was
                    // left in newRDinputS1.
                    outputPoint = proxyP4.Transform(RDList.FromCRS_S2, newRDinputS1, RDList.ToCRS_S2);
                }

                PcxFeature ptF = new PcxFeature(sType);
                ptF.CreatePointFeature(outputPoint, mUnit);
                // No second feature is written, only the point with the item's remark.
                modul.Add(CreateFeatureSet(a.trxID, ptF, a.remark, null));
                #endregion RijksDriehoek
            }
            return (featuresRD);
        }


        /// <summary>
        /// Builds the result root and lets one of the two RDNAP18V1 variants append the features;
        /// the boolean each variant returns is not checked, so an empty input CRS gives a module
        /// with no features.
        /// </summary>
        private XElement DoRDNAP18V1(string ActionName)
        {
            ListRD RDList = new ListRD(InfoOfData.Copy());
            XElement featuresRD = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresRD.Element("PCXModule");

            // 230 passes points through ETRS89 and the RDNAP18 CRS chain towards the output CRS;
            // 231 runs the chain the other way round.
            if (InfoOfBatch.ActionCode == 230)
            {
                DoVariant1ETR(RDList, modul);
            }
            else if (InfoOfBatch.ActionCode == 231)
            {
                DoVariant1RTE(RDList, modul);
            }
            return (featuresRD);
        }

        /// <summary>
        /// Forward RDNAP18V1 variant: splits the height off with a height-model lookup, runs the
        /// position through a chain of CRS transforms and a grid step, then puts the separately
        /// computed height back on the result. Returns false without adding anything when the input
        /// CRS string is empty, and true otherwise, also for an empty point list.
        /// </summary>
        private bool DoVariant1ETR(ListRD points, XElement featuresP)
        {
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit = pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType =pcxC.StringToType(InfoOfBatch.TargetType);
            bool processOk = false;
            // Selects the RDNAP18v1 grid before GetRD18NAP_var1GL and GetRD18XY_var1GL are called
            // in the loop.
            proxyGS.LoadGrid("RDNAP18v1"); 
            string[] emptyStringArray = new string[0];
            // Each CRS string comes from a semicolon-separated key and a projection type; the
            // empty array passes no extra parameters.
            string ellipsoidGeog2D = proxyTP.CRSPCTrans("WGS84;WGS84;World", "longlat", emptyStringArray);
            string rdNAP2018gg = proxyTP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "longlat", emptyStringArray); // geographic 2D (RDNAP2016gg)
            string rdNAP2018ECEF = proxyTP.CRSPCTrans("RDNAP18;RDNAP 2018;Netherlands", "ecef", emptyStringArray); // ECEF-proj (RDNAP2016ecef)
            string rdNAP2018ggH = proxyTP.CRSPCTrans("RDNAP18;RDNAP 2018;Netherlands", "longlat", emptyStringArray); // geog4D (RDNAP2016H)
            string rdNAP2018gridCorr = proxyTP.CRSPCTrans("RDNAP18;RDNAP 2018;Netherlands", "rdnap18V1", emptyStringArray); // gridgecorrigeerd (RDNAP2016f)
            string etrs89 = proxyTP.CRSPCTrans("ETRS89;ETRS89;Europe", "longlat", emptyStringArray); // geographic ETRS89-proj (ETRS89gg)
            string etrs89Ecef = proxyTP.CRSPCTrans("ETRS89;ETRS89;Europe", "ecef", emptyStringArray); // ECEF-proj (ETRS2016ecef)
            // Only the S1 pair of the list is used; its input and output CRS frame the whole
            // chain.
            string inputCRS = points.FromCRS_S1;
            string outputCRS = points.ToCRS_S1;
            
            if (inputCRS.Length > 0)
            {
                // Declared outside the loop but rewritten for each point before use.
                double[] processedPoint = null;
                foreach (RD a in points.RDS)
                {
                    #region RDnap2018Variant1
                    double[] inputPoint = a.point.PointInArray();
                    // All further steps start from ETRS89 geographic coordinates, whatever the
                    // input CRS was.
                    double[] afterETRStransformation = proxyP4.Transform(inputCRS, inputPoint, etrs89);
                    double NLH = Double.NaN;
                    // Element 1 of the lookup is the in-model flag and element 0 the model value.
                    double[] ellH_NL = proxyGS.GetRD18NAP_var1GL(afterETRStransformation);
                    if (ellH_NL[1] == 1.0)
                    {
                        // Inside the model the height result is the ellipsoidal height minus the
                        // model value, e.g. 50.0 - 43.5 = 6.5; the point then goes through the 3D
                        // steps with the fixed height 43.0, so those steps do not depend on the
                        // input height.
                        NLH = afterETRStransformation[2] - ellH_NL[0];
                        afterETRStransformation[2] = 43.0; // nederland
                    }
                    else
                    {
                        // Outside the model the EGM96 value at the WGS84 position is used instead,
                        // the item's remark becomes pog, and the point goes on with that geoid
                        // value as its height; e.g. height 50.0 and geoid value 47.0 give 3.0.
                        double[] ellWGS = proxyP4.Transform(etrs89, afterETRStransformation, ellipsoidGeog2D); // ellipsoidisch WGS84
                        double[] geoidPOGWGS = proxyGS.GetEGM96GL(ellWGS);
                        a.remark = "pog";
                        NLH = afterETRStransformation[2] - geoidPOGWGS[0];
                        afterETRStransformation[2] = geoidPOGWGS[0];
                    }
                    // var1-geog2 naar var1-geog
                    double[] after3DvarETRS = proxyP4.Transform(etrs89, afterETRStransformation, etrs89Ecef);
                    // The ETRS89 ECEF point is transformed into the grid-corrected CRS, and the
                    // next call reads the result as coordinates of the RDNAP 2018 ECEF CRS.
                    double[] afterHenrdarinv = proxyP4.Transform(etrs89Ecef, after3DvarETRS, rdNAP2018gridCorr);
                    double[] afterRDNAP3DECEF = proxyP4.Transform(rdNAP2018ECEF, afterHenrdarinv, rdNAP2018ggH);
                    // The two true flags are passed as they stand; elements 0 to 2 are then a
                    // position in the rdNAP2018gg CRS and element 3 a status used two lines below.
                    double[] backFromVarRD = proxyGS.GetRD18XY_var1GL(afterRDNAP3DECEF, true, true);
                    double[] processedP2b = new double[3] { backFromVarRD[0], backFromVarRD[1], backFromVarRD[2] };
                    double[] processedP2 = proxyP4.Transform(rdNAP2018gg, processedP2b, outputCRS);
                    // The height from the model step is kept only when that status is exactly
                    // 10.0, otherwise the height becomes NaN; e.g. status 10.0 with NLH 6.5 gives
                    // height 6.5.
                    processedP2[2] = (backFromVarRD[3] == 10.0) ? NLH : Double.NaN;
                    // Packs x, y, a NaN z, the status, the kept height as NAP height and a NaN MSL
                    // height into an RDnap and takes its array form as the point to output.
                    processedPoint = resultRDnap(processedP2[0], processedP2[1], Double.NaN, backFromVarRD[3], processedP2[2], Double.NaN).PointInArray();

                    //Feature
                    PcxFeature ptF = new PcxFeature(sType);
                    ptF.CreatePointFeature(processedPoint, mUnit);
                    // The remark may have been set to pog above, so it travels with the point
                    // feature.
                    featuresP.Add(CreateFeatureSet(a.trxID, ptF, a.remark, null));
                    #endregion RijksDriehoek
                }
                processOk = true;
            }
            return processOk;
        }

        /// <summary>
        /// Reverse RDNAP18V1 variant: converts the input to the RDNAP 2018 geographic CRS, applies
        /// the planar grid step, walks back through ECEF and the inverse grid-corrected CRS to
        /// ETRS89, then rebuilds the ellipsoidal height from the input height and the height model.
        /// Returns true only when at least one point was processed, so an empty list or an empty
        /// input CRS gives false.
        /// </summary>
        private bool DoVariant1RTE(ListRD points, XElement featuresP)
        {
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit = pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType =pcxC.StringToType(InfoOfBatch.TargetType);
            bool processOk = false;
            proxyGS.LoadGrid("RDNAP18v1"); 
            string[] emptyStringArray = new string[0];

            // RD params
            string rdNAP2018gg = proxyTP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "longlat", emptyStringArray); // geographic 2D (RDNAP2016gg)
            string rdNAP2018ECEF = proxyTP.CRSPCTrans("RDNAP18V1;RDNAP 2018V1;Netherlands", "ecef", emptyStringArray); // ECEF-proj (RDNAP2016ecef)
            string rdNAP2018gridCorrInv = proxyTP.CRSPCTrans("RDNAP18INV;RDNAP 2018INV;Netherlands", "rdnap18V1", emptyStringArray); // INV gridgecorrigeerd
            string etrs89 = proxyTP.CRSPCTrans("ETRS89;ETRS89;Europe", "longlat", emptyStringArray); // geographic ETRS89-proj (ETRS89gg)
            string etrs89Ecef = proxyTP.CRSPCTrans("ETRS89;ETRS89;Europe", "ecef", emptyStringArray); // ECEF-proj (ETRS2016ecef)

            string inputCRS = points.FromCRS_S1;
            string outputCRS = points.ToCRS_S1;

            if (inputCRS.Length > 0)
            {
                foreach (RD a in points.RDS)
                {
                    #region RD2018Var1_RTE
                    // Points of four or more elements give their element 3 as the height and
                    // three-element points keep element 2; the returned status is not used
                    // further.
                    double[] inputPointWhy4 = a.point.PointInArray();
                    double[] inputPoint = new double[3];
                    double pointStatus = GetStatusAnd3ePoint(inputPointWhy4, true, out inputPoint);
                    
                    // The height is held in Zinput and zeroed, so the grid step and the ECEF chain
                    // work on a height of 0.0.
                    double[] inputRDp = proxyP4.Transform(inputCRS, inputPoint, rdNAP2018gg);
                    double Zinput = inputRDp[2];
                    inputRDp[2] = 0.0;
                    // Flags false and true are passed as they stand; only elements 0 and 1 of the
                    // result are read.
                    double[] varRDplanar = proxyGS.GetRD18XY_var1GL(inputRDp, false, true);
                    
                    //Transform planar to ECEF
                    double[] inputPS = new double[3] { varRDplanar[0], varRDplanar[1], 0.0 };
                    double[] varECEF = proxyP4.Transform(rdNAP2018gg, inputPS, rdNAP2018ECEF);             // Naar RDNAP2016varECEF
                    double[] etrs89ECEF = proxyP4.Transform(rdNAP2018gridCorrInv, varECEF, etrs89Ecef);    // Naar ETRS89ECEF
                    double[] etrs89Ellip = proxyP4.Transform(etrs89Ecef, etrs89ECEF, etrs89);              // Naar ETRS89gg
                    // Longitude and latitude are rounded to nine decimals before the height lookup
                    // and stay rounded in the output, e.g. 5.1234567891234 becomes 5.123456789.
                    etrs89Ellip[0] = Math.Round(etrs89Ellip[0], 9);
                    etrs89Ellip[1] = Math.Round(etrs89Ellip[1], 9);
                    double[] NLetrsH = proxyGS.GetRD18NAP_var1GL(etrs89Ellip);
                    // Inside the model the ellipsoidal height is the input height plus the model
                    // value, e.g. 6.5 + 43.5 = 50.0; outside it is NaN, whereas the forward
                    // variant falls back to EGM96 there.
                    if (NLetrsH[1] == 1.0) // in NL
                    {
                        etrs89Ellip[2] = Zinput + NLetrsH[0];
                    }
                    else
                    {
                        etrs89Ellip[2] = Double.NaN;
                    }
                    // Final transform from ETRS89 geographic coordinates to the list's output CRS.
                    double[] processedPoint = proxyP4.Transform(etrs89, etrs89Ellip, outputCRS);
                    //Maak PCXFeature
                    PcxFeature ptF = new PcxFeature(sType);
                    ptF.CreatePointFeature(processedPoint, mUnit);
                    featuresP.Add(CreateFeatureSet(a.trxID, ptF, a.remark, null));
                    #endregion RijksDriehoek
                    processOk = true;
                }
            } // if input crs fromC3 goed ingevuld
            return processOk;
        }//DoVariant1_RTE

        /// <summary>
        /// Return status (status = 0 3d point, status = -1 error of incorrect dimension in pointwith4elements, status =1 use z-element from 4th)
        /// </summary>
        /// <param name="pointwith4elements">input point (3d or 4d)</param>
        /// <param name="use4th4Z">indien het 4de element als 3e z-co gebruikt moet worden, moet deze true zijn</param>
        /// <param name="pointwith3elements">output point</param>
        /// <returns> Return status (status = 0 3d point, status = -1 error of incorrect dimension in pointwith4elements, status =1 use z-element from 4th) </returns>
        private double GetStatusAnd3ePoint(double[] pointwith4elements, bool use4th4Z, out double[] pointwith3elements)
        {
            // Starts at -1.0 and stays there for inputs of fewer than three elements, which then
            // yield the point 0, 0, 0.
            double doorgegaan = -1.0;
            pointwith3elements = new double[] {0.0,0.0,0.0};
            if (pointwith4elements.Length >= 4)
            {
                // With use4th4Z true the status is 0.0 and element 3 becomes the height; with
                // false the status is the value of element 3 itself and element 2 stays the
                // height, e.g. [x, y, 5.0, 2.0] gives height 5.0 and status 2.0. Elements after
                // index 3 are dropped.
                doorgegaan = use4th4Z ? 0.0 : pointwith4elements[3];
                pointwith3elements[0] = pointwith4elements[0];
                pointwith3elements[1] = pointwith4elements[1];
                pointwith3elements[2] = use4th4Z ? pointwith4elements[3] : pointwith4elements[2];
            }
            else if (pointwith4elements.Length == 3)
            {
                pointwith3elements[0] = pointwith4elements[0];
                pointwith3elements[1] = pointwith4elements[1];
                pointwith3elements[2] = pointwith4elements[2];
                // Three-element input is copied as it is, with status 0.0.
                doorgegaan = 0.0;
            }
            return doorgegaan;
        }

        /// <summary>
        /// The three coordinates and the status form the RDnap array; NAPHeight and MSLHeight are
        /// set through the object initializer after the constructor has run.
        /// </summary>
        private RDnap resultRDnap(double coordinateX, double coordinateY, double coordinateZ, double status, double NAP, double MSL)
        {
            return new RDnap(new double[] { coordinateX, coordinateY, coordinateZ, status })
            {
                NAPHeight = NAP,
                MSLHeight = MSL
            };
        }

        /// <summary>
        /// Takes a CRS as XML text, sets Proj4type to longlat and Proj4params to no_defs, and
        /// returns the XML text again; both child elements must exist, since XElement.Element
        /// returns null for a missing one and SetValue on it then throws.
        /// </summary>
        private string CreateRDNAP2018CRS(string CRSRDNAP2018)
        {
            XElement crs = XElement.Parse(CRSRDNAP2018);
            crs.Element("Proj4type").SetValue("longlat");
            crs.Element("Proj4params").SetValue("no_defs");
            return crs.ToString();
        }

        /// <summary>
        /// Computes the ellipsoidal area of every polygon item and reports it as a polygon feature
        /// in the target unit.
        /// </summary>
        private XElement DoArea(string ActionName)
        {
            ListArea AreaList = new ListArea(InfoOfData);
            XElement featuresArea = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresArea.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit =pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType = pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (Area a in AreaList.Areas)
            {
                #region Area
                // The area is stored on the item before it is written; the false flag is passed as
                // it stands.
                a.surface =proxyPG.GetArea(AreaList.axis, AreaList.flat, a.Polygon, false);
                PcxFeature areaF = new PcxFeature(PcxFeature.FeatureType.polygon, sType);
                areaF.AddAreaSize(mUnit, a.surface);
                // No remark and no second feature are written.
                modul.Add(CreateFeatureSet(a.trxID, areaF,null, null));
                #endregion Area
            }
            return (featuresArea);
        }

        /// <summary>
        /// Solves the direct problem for each item: from point A, an azimuth and a distance in its
        /// own unit, proxyPG returns the end point, with the line's radians and loxodrome flags
        /// passed on.
        /// </summary>
        private XElement DoDGP(string ActionName)
        {
            ListDGP DGPlist = new ListDGP(InfoOfData);
            XElement featuresDGP = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresDGP.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit = pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType =pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (DGP a in DGPlist.dgs)
            {
                #region GeodSprongvsLoxo
                AziDis azDist = a.LineDef.AzimuthDistance;
                double[] directProb =proxyPG.DirectGeodeticProblem(DGPlist.axis, DGPlist.flat, azDist.distance, azDist.distUnit, azDist.azimuthAB, a.LineDef.pointA.PointInArray(), a.LineDef.pointsInRadians, a.LineDef.loxodrome);
                // An empty result leaves the item out, so no PCXFeature is written for its trxID.
                if (directProb.Length > 0)
                {
                    // Elements 0 to 2 form the end point; element 3 is passed as the second
                    // azimuth value.
                    double[] directPoint = new double[3] { directProb[0], directProb[1], directProb[2] };
                    PcxFeature ptF = new PcxFeature(sType);
                    ptF.CreatePointFeature(directPoint, mUnit);
                    PcxFeature.metricUnit mDisU = PcxFeature.metricUnit.deg;
                    PcxFeature.metricUnit aUnit = PcxFeature.metricUnit.m;
                    // The distance is labelled NM when the input unit is NM in any letter case
                    // (nm, Nm), and metres for every other unit string; both azimuths are in
                    // degrees.
                    if (azDist.distUnit.ToUpper().CompareTo("NM") == 0)
                    {
                        aUnit = PcxFeature.metricUnit.NM;
                    }
                    PcxFeature aziF = new PcxFeature(PcxFeature.SpecialType.na);
                    aziF.CreateAzimuthDistance(azDist.azimuthAB,
                        directProb[3], mDisU,
                        azDist.distance, aUnit);
                    // The end point goes first, the azimuth and distance second; the input
                    // distance is reported unchanged.
                    modul.Add(CreateFeatureSet(a.trxID, ptF,null, aziF));
                }
                #endregion GeodSprongvsLoxo
            }
            return (featuresDGP);
        }

        /// <summary>
        /// Solves the inverse problem for each item: azimuths and distance from point A to point B,
        /// with the line's radians and loxodrome flags passed on.
        /// </summary>
        private XElement DoIGP(string ActionName)
        {
            ListIGP IGPlist = new ListIGP(InfoOfData);
            XElement featuresIGP = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresIGP.Element("PCXModule");

            foreach (IGP a in IGPlist.igps)
            {
                #region GeodSprongvsLoxoInverse
                Line ptsDef = a.LineDef;
                double[] backGeodProb = proxyPG.GetAzimuthDistance(IGPlist.axis, IGPlist.flat, ptsDef.pointA.PointInArray(), ptsDef.pointB.PointInArray(), ptsDef.pointsInRadians, ptsDef.loxodrome);
                // An empty result writes nothing for the item; otherwise elements 0 and 1 are
                // written as azimuths in degrees and element 2 as a distance in metres.
                if (backGeodProb.Length > 0)
                {
                    PcxFeature aziF = new PcxFeature(PcxFeature.SpecialType.na);
                    aziF.CreateAzimuthDistance(backGeodProb[0],
                        backGeodProb[1], PcxFeature.metricUnit.deg, backGeodProb[2],
                        PcxFeature.metricUnit.m);
                    // Only the azimuth feature is written, with no point and no remark.
                    modul.Add(CreateFeatureSet(a.trxID, aziF, null, null));
                }
                    #endregion GeodSprongvsLoxoInverse
            }
            return (featuresIGP);
        }

        /// <summary>
        /// Intersects a line with a circle per item and reports two intersection points.
        /// </summary>
        private XElement DoILC(string ActionName)
        {
            ListILC ILClist = new ListILC(InfoOfData);
            XElement featuresILC = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresILC.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit =pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType = pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (ILC a in ILClist.Ilcs)
            {
                #region intersectlinecircle
                double[] intercIC = null;
                // A line given by two points uses IntersectCircleLine; otherwise the line is point
                // A plus azimuth and distance, and IntersectCircleAz is used. The circle radius
                // has its own unit and loxodrome flag.
                if (a.line.LineDefinedBy2P)
                {
                    intercIC =proxyPG.IntersectCircleLine(ILClist.axis, ILClist.flat, a.line.pointAandBInOneArray(),
                        a.line.pointsInRadians, a.line.loxodrome,
                        a.circle.CircleCentre.PointInArray(), a.circle.CircleRadius.radius,
                        a.circle.CircleRadius.radiusUnit, a.circle.CircleRadius.loxodrome);
                }
                else
                {
                    double[] ptALine = a.line.pointA.PointInArray();
                    AziDis ad = a.line.AzimuthDistance;
                    intercIC =proxyPG.IntersectCircleAz(ILClist.axis, ILClist.flat, 
                        ad.azimuthAB, ad.azimuthInRad,
                        ad.distance, ad.distUnit, ptALine,
                        a.line.pointsInRadians, a.line.loxodrome,
                        a.circle.CircleCentre.PointInArray(), a.circle.CircleRadius.radius,
                        a.circle.CircleRadius.radiusUnit, a.circle.CircleRadius.loxodrome);
                }
                // Results of fewer than six values write nothing for the item; six or more are
                // read as two points of three values each.
                if (intercIC.Length >= 6)
                {
                    // A NaN in element 0 blanks x and y of both points (elements 0, 1, 3 and 4),
                    // while elements 2 and 5 stay as returned.
                    if (Double.IsNaN(intercIC[0]))
                    {
                        intercIC[1] = intercIC[3] = intercIC[4] = Double.NaN;
                    }
                    double[] intersectionIC1 = new double[3];
                    intersectionIC1[0] = intercIC[0];
                    intersectionIC1[1] = intercIC[1];
                    intersectionIC1[2] = intercIC[2];
                    double[] intersectionIC2 = new double[3];
                    intersectionIC2[0] = intercIC[3];
                    intersectionIC2[1] = intercIC[4];
                    intersectionIC2[2] = intercIC[5];
                    PcxFeature ptF1 = new PcxFeature(sType);
                    ptF1.CreatePointFeature(intersectionIC1, mUnit);
                    PcxFeature ptF2 = new PcxFeature(sType);
                    ptF2.CreatePointFeature(intersectionIC2, mUnit);
                    // The second point is passed in the beta slot, so it follows the first inside
                    // the featureset.
                    modul.Add(CreateFeatureSet(a.trxID, ptF1, null,ptF2));
                }
                #endregion intersectlinecircle
            }
            return (featuresILC);
        }

        /// <summary>
        /// Intersects two circles per item; the centres go in as one array with the radians flag
        /// false, and each radius has its own unit and loxodrome flag.
        /// </summary>
        private XElement DoITC(string ActionName)
        {
            ListITC ITClist = new ListITC(InfoOfData);
            XElement featuresITC = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresITC.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit =pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType = pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (ITC a in ITClist.Itcs)
            {
                #region IntersectCirclewithTwoPoints
                double[] twoPointsC =proxyPG.TwoCirclesIntersect(ITClist.axis, ITClist.flat, 
                a.circlecentrepointsinarray(), false, a.circleA.CircleRadius.radius,
                a.circleA.CircleRadius.radiusUnit, a.circleA.CircleRadius.loxodrome,
                a.circleB.CircleRadius.radius, a.circleB.CircleRadius.radiusUnit, a.circleB.CircleRadius.loxodrome);
                // As in DoILC, six or more values are split into two three-value points, and a
                // shorter result skips the item.
                if (twoPointsC.Length >= 6)
                {
                    double[] inter2PointsC1 = new double[3];
                    inter2PointsC1[0] = twoPointsC[0];
                    inter2PointsC1[1] = twoPointsC[1];
                    inter2PointsC1[2] = twoPointsC[2];
                    double[] inter2PointsC2 = new double[3];
                    inter2PointsC2[0] = twoPointsC[3];
                    inter2PointsC2[1] = twoPointsC[4];
                    inter2PointsC2[2] = twoPointsC[5];
                    PcxFeature ptF1 = new PcxFeature(sType);
                    ptF1.CreatePointFeature(inter2PointsC1, mUnit);
                    PcxFeature ptF2 = new PcxFeature(sType);
                    ptF2.CreatePointFeature(inter2PointsC2, mUnit);
                    modul.Add(CreateFeatureSet(a.trxID, ptF1, null, ptF2));
                }
                #endregion IntersectCirclewithTwoPoints
            }
            return (featuresITC);
        }

        /// <summary>
        /// Intersects a line with a meridian or a latitude line at the item's phiOrLam value; the
        /// meridian flag is also passed to the list class.
        /// </summary>
        private XElement DoILMP(bool meridian, string ActionName)
        {
            ListILMP ILMPlist = new ListILMP(InfoOfData, meridian);
            XElement featuresILMP = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresILMP.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit =pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType =pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (ILMP a in ILMPlist.ilmps)
            {
                #region intersectmeridianlatitude
                double[] interMLP = null;

                // Four calls cover both line forms (two points, or point plus azimuth and
                // distance) for each of the two target lines.
                if (a.line.LineDefinedBy2P)
                {
                    if (meridian)
                    {
                        interMLP = proxyPG.IntersectLonLine(ILMPlist.axis, ILMPlist.flat, a.line.pointAandBInOneArray(),
                            a.phiOrLam, a.line.pointsInRadians, a.line.loxodrome);
                    }
                    else
                    {
                        interMLP = proxyPG.IntersectLatLine(ILMPlist.axis, ILMPlist.flat, a.line.pointAandBInOneArray(),
                            a.phiOrLam, a.line.pointsInRadians, a.line.loxodrome);
                    }
                }
                else
                {
                    AziDis ad = a.line.AzimuthDistance;
                    if (meridian)
                    {
                        interMLP = proxyPG.IntersectLonAz(ILMPlist.axis, ILMPlist.flat,
                        ad.azimuthAB, ad.azimuthInRad,
                        ad.distance, ad.distUnit,
                        a.line.pointA.PointInArray(),
                        a.phiOrLam, a.line.pointsInRadians,
                        a.line.loxodrome);
                    }
                    else
                    {
                        interMLP =proxyPG.IntersectLatAz(ILMPlist.axis, ILMPlist.flat, 
                        ad.azimuthAB, ad.azimuthInRad,
                        ad.distance, ad.distUnit,
                        a.line.pointA.PointInArray(), 
                        a.phiOrLam, a.line.pointsInRadians,
                        a.line.loxodrome);
                    }
                }

                // Only the first three values are used as the point; a shorter result skips the
                // item.
                if (interMLP.Length >= 3)
                {
                    double[] intersectM = new double[3];
                    intersectM[0] = interMLP[0];
                    intersectM[1] = interMLP[1];
                    intersectM[2] = interMLP[2];
                    PcxFeature ptF1 = new PcxFeature(sType);
                    ptF1.CreatePointFeature(intersectM, mUnit);
                    modul.Add(CreateFeatureSet(a.trxID, ptF1,null, null));
                }
                #endregion intersectmeridianlatitude
            }
            return (featuresILMP);
        }

        /// <summary>
        /// Intersects two lines per item, each given either by two points or by point A with
        /// azimuth and distance.
        /// </summary>
        private XElement DoILS(string ActionName)
        {
            ListILS ILSlist = new ListILS(InfoOfData);
            XElement featuresILS = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresILS.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit = pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType = pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (ILS a in ILSlist.Ilss)
            {
                #region intersectlinesorazimuths
                double[] interLS = null;

                if (a.lineA.LineDefinedBy2P && a.lineB.LineDefinedBy2P)
                {
                    interLS =proxyPG.IntersectTwoLines(ILSlist.axis, ILSlist.flat, 
                    a.lineA.pointAandBInOneArray(), a.lineB.pointAandBInOneArray(),
                    a.lineA.pointsInRadians, a.lineA.loxodrome, a.lineB.loxodrome);
                }
                else if (a.lineA.LineDefinedBy2P && (!a.lineB.LineDefinedBy2P))
                {
                    // In both mixed cases the two-point line goes first and the azimuth line
                    // second, and the loxodrome flags follow the same order, so swapping lineA and
                    // lineB gives the same call.
                    interLS = proxyPG.IntersectLineAz(ILSlist.axis, ILSlist.flat, a.lineA.pointAandBInOneArray(),
                        a.lineB.AzimuthDistance.azimuthAB, a.lineB.AzimuthDistance.azimuthInRad,
                        a.lineB.AzimuthDistance.distance, a.lineB.AzimuthDistance.distUnit, a.lineB.pointA.PointInArray(),
                        a.lineB.pointsInRadians, a.lineA.loxodrome, a.lineB.loxodrome);
                }
                else if ((!a.lineA.LineDefinedBy2P) && a.lineB.LineDefinedBy2P)
                {
                    interLS =proxyPG.IntersectLineAz(ILSlist.axis, ILSlist.flat, a.lineB.pointAandBInOneArray(),
                        a.lineA.AzimuthDistance.azimuthAB, a.lineA.AzimuthDistance.azimuthInRad,
                        a.lineA.AzimuthDistance.distance, a.lineA.AzimuthDistance.distUnit, a.lineA.pointA.PointInArray(),
                        a.lineA.pointsInRadians, a.lineB.loxodrome, a.lineA.loxodrome);
                }
                else if ((!a.lineA.LineDefinedBy2P) && (!a.lineB.LineDefinedBy2P))
                {
                    // Both lines in azimuth form; the radians flag comes from lineB here, while
                    // the two-point case takes it from lineA.
                    interLS = proxyPG.IntersectAzAz(ILSlist.axis, ILSlist.flat,
                        a.lineA.AzimuthDistance.azimuthAB, a.lineA.AzimuthDistance.azimuthInRad,
                        a.lineA.AzimuthDistance.distance, a.lineA.AzimuthDistance.distUnit, a.lineA.pointA.PointInArray(),
                        a.lineB.AzimuthDistance.azimuthAB, a.lineB.AzimuthDistance.azimuthInRad,
                        a.lineB.AzimuthDistance.distance, a.lineB.AzimuthDistance.distUnit, a.lineB.pointA.PointInArray(),
                        a.lineB.pointsInRadians, a.lineA.loxodrome, a.lineB.loxodrome);
                }

                // Results of fewer than three values write nothing for the item.
                if (interLS.Length >= 3)
                {
                    double[] intersectLS = new double[3];
                    // A NaN x together with the value 40.0 in element 1 turns element 1 into NaN
                    // as well, so the point is written with NaN for both x and y.
                    if ((Double.IsNaN(interLS[0]) && interLS[1] == 40.0))
                    {
                        interLS[1] = Double.NaN;
                    }
                    intersectLS[0] = interLS[0];
                    intersectLS[1] = interLS[1];
                    intersectLS[2] = interLS[2];
                    PcxFeature ptF1 = new PcxFeature(sType);
                    ptF1.CreatePointFeature(intersectLS, mUnit);
                    modul.Add(CreateFeatureSet(a.trxID, ptF1, null, null));
                }
                #endregion intersectlinesorazimuths
            }
            return (featuresILS);
        }

        /// <summary>
        /// Finds, per item, the point on a line nearest to a given point and reports it with the
        /// azimuth and distance values returned alongside it.
        /// </summary>
        private XElement DoNA(string ActionName)
        {
            ListNA NAlist = new ListNA(InfoOfData);
            XElement featuresNA = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresNA.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit = pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType =pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (NA a in NAlist.Nas)
            {
                #region TangentToLine
                double[] tanL = null;
                // Two-point lines go to NearestAprLine and azimuth lines to NearestAprAz; the
                // approach line has its own loxodrome flag.
                if (a.line.LineDefinedBy2P)
                {
                    tanL =proxyPG.NearestAprLine(NAlist.axis, NAlist.flat, a.line.pointAandBInOneArray(),
                        a.point.PointInArray(), a.point.radians, a.line.loxodrome, a.ApproachLineLoxodrome);
                }
                else
                {
                    tanL =proxyPG.NearestAprAz(NAlist.axis, NAlist.flat,
                        a.line.AzimuthDistance.azimuthAB, a.line.AzimuthDistance.azimuthInRad,
                        a.line.AzimuthDistance.distance, a.line.AzimuthDistance.distUnit,
                        a.line.pointA.PointInArray(), a.point.PointInArray(), a.point.radians,
                        a.line.loxodrome, a.ApproachLineLoxodrome);
                }
                // Elements 0 to 2 are the point, elements 3 and 4 azimuths in degrees and element
                // 5 the distance.
                if (tanL.Length >= 3)
                {
                    double[] tangenL = new double[3];
                    tangenL[0] = tanL[0];
                    tangenL[1] = tanL[1];
                    tangenL[2] = tanL[2];
                    PcxFeature ptF1 = new PcxFeature(sType);
                    ptF1.CreatePointFeature(tangenL, mUnit);
                    PcxFeature.metricUnit mDisU = PcxFeature.metricUnit.deg;
                    PcxFeature.metricUnit aUnit = PcxFeature.metricUnit.m; // NearestApproach gives metres, whatever the line's unit
                    PcxFeature aziF = new PcxFeature(PcxFeature.SpecialType.na);
                    aziF.CreateAzimuthDistance(tanL[3],
                        tanL[4], mDisU,
                        tanL[5], aUnit);
                    modul.Add(CreateFeatureSet(a.trxID, ptF1,  null, aziF));
                }
                #endregion TangentToLine
            }
            return (featuresNA);
        }

        /// <summary>
        /// Computes the tangents from a point to a circle and writes both tangent points, each
        /// followed by its azimuth and distance, into one featureset.
        /// </summary>
        private XElement DoTTC(string ActionName)
        {
            ListTTC TTClist = new ListTTC(InfoOfData);
            XElement featuresTTC = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresTTC.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit =pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType =pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (TTC a in TTClist.TTCs)
            {
                #region TangentToCircle
                double[] tangentC =proxyPG.TangentToCircle(TTClist.axis, TTClist.flat,
                    a.point.PointInArray(), a.point.radians, a.TangentLineLoxodrome,
                    a.circle.CircleCentre.PointInArray(), a.circle.CircleCentre.radians, a.circle.CircleRadius.radius,
                    a.circle.CircleRadius.radiusUnit, a.circle.CircleRadius.loxodrome);
                // Twelve values are read as two blocks of six, a point followed by azimuth,
                // azimuth and distance; e.g. the second point starts at index 6 and its azimuth
                // block at index 9. A shorter result skips the item.
                if (tangentC.Length >= 12)
                {
                    List<double> linearList = tangentC.ToList();
                    double[] pointTangentC1 = linearList.GetRange(0, 3).ToArray();
                    double[] pointTangentC2 = linearList.GetRange(6, 3).ToArray();
                    double[] aziPointTangentC1 = linearList.GetRange(3, 3).ToArray();
                    double[] aziPointTangentC2 = linearList.GetRange(9, 3).ToArray();
                    PcxFeature ptF1 = new PcxFeature(sType);
                    ptF1.CreatePointFeature(pointTangentC1, mUnit);
                    PcxFeature.metricUnit mDis1 = PcxFeature.metricUnit.m;
                    PcxFeature.metricUnit a1Unit = PcxFeature.metricUnit.deg;
                    PcxFeature aziF1 = new PcxFeature(PcxFeature.SpecialType.na);
                    aziF1.CreateAzimuthDistance(aziPointTangentC1[0],
                        aziPointTangentC1[1], a1Unit,
                        aziPointTangentC1[2], mDis1);
                    PcxFeature ptF2 = new PcxFeature(sType);
                    ptF2.CreatePointFeature(pointTangentC2, mUnit);
                    PcxFeature.metricUnit mDis2 = PcxFeature.metricUnit.m;
                    PcxFeature.metricUnit a2Unit = PcxFeature.metricUnit.deg;
                    PcxFeature aziF2 = new PcxFeature(PcxFeature.SpecialType.na);
                    aziF2.CreateAzimuthDistance(aziPointTangentC2[0],
                        aziPointTangentC2[1], a2Unit,
                        aziPointTangentC2[2], mDis2);
                    // Built directly rather than through CreateFeatureSet because four features go
                    // into one featureset; no remark is added.
                    XElement multifeature = new XElement("featureset");
                    multifeature.Add(ptF1.Feature());
                    multifeature.Add(aziF1.Feature());
                    multifeature.Add(ptF2.Feature());
                    multifeature.Add(aziF2.Feature());
                    XElement SPFeature = new XElement("PCXFeature");
                    SPFeature.Add(new XElement("featureID", a.trxID));
                    SPFeature.Add(multifeature);
                    modul.Add(SPFeature);
                }
                #endregion TangentToCircle
            }
            return (featuresTTC);
        }

        /// <summary>
        /// Computes tangents shared by two circles and writes two tangents, each as two points and
        /// an azimuth block, into one featureset.
        /// </summary>
        private XElement DoT2C(string ActionName)
        {
            ListT2C T2Clist = new ListT2C(InfoOfData);
            XElement featuresT2C = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresT2C.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit = pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType = pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (T2C a in T2Clist.T2Cs)
            {
                #region TangentTwoCircles
                double[] tangentT2C =proxyPG.TangentTwoCircles(T2Clist.axis, T2Clist.flat, a.TangentLineLoxodrome,
                    a.circleA.CircleCentre.PointInArray(), a.circleA.CircleCentre.radians, a.circleA.CircleRadius.radius,
                    a.circleA.CircleRadius.radiusUnit, a.circleA.CircleRadius.loxodrome,
                    a.circleB.CircleCentre.PointInArray(), a.circleB.CircleCentre.radians, a.circleB.CircleRadius.radius,
                    a.circleB.CircleRadius.radiusUnit, a.circleB.CircleRadius.loxodrome);
                // Eighteen values form two blocks of nine: two points of three values followed by
                // azimuth, azimuth and distance; e.g. the second tangent's first point starts at
                // index 9. A shorter result skips the item.
                if (tangentT2C.Length >= 18)
                {
                    List<double> linearList = tangentT2C.ToList();
                    double[] pointTangentC1 = linearList.GetRange(0, 3).ToArray();
                    double[] pointTangentC2 = linearList.GetRange(3, 3).ToArray();
                    double[] aziPointTangentC1 = linearList.GetRange(6, 3).ToArray();
                    double[] pointTangentC3 = linearList.GetRange(9, 3).ToArray();
                    double[] pointTangentC4 = linearList.GetRange(12, 3).ToArray();
                    double[] aziPointTangentC2 = linearList.GetRange(15, 3).ToArray();
                    PcxFeature ptF1 = new PcxFeature(sType);
                    ptF1.CreatePointFeature(pointTangentC1, mUnit);
                    PcxFeature ptF2 = new PcxFeature(sType);
                    ptF2.CreatePointFeature(pointTangentC2, mUnit);
                    PcxFeature.metricUnit mDis1 = PcxFeature.metricUnit.m;
                    PcxFeature.metricUnit a1Unit = PcxFeature.metricUnit.deg;
                    PcxFeature aziF1 = new PcxFeature(PcxFeature.SpecialType.na);
                    aziF1.CreateAzimuthDistance(aziPointTangentC1[0], aziPointTangentC1[1],
                        a1Unit, aziPointTangentC1[2], mDis1);
                    PcxFeature ptF3 = new PcxFeature(sType);
                    ptF3.CreatePointFeature(pointTangentC3, mUnit);
                    PcxFeature ptF4 = new PcxFeature(sType);
                    ptF4.CreatePointFeature(pointTangentC4, mUnit);
                    PcxFeature.metricUnit mDis2 = PcxFeature.metricUnit.m;
                    PcxFeature.metricUnit a2Unit = PcxFeature.metricUnit.deg;
                    PcxFeature aziF2 = new PcxFeature(PcxFeature.SpecialType.na);
                    aziF2.CreateAzimuthDistance(aziPointTangentC2[0],
                        aziPointTangentC2[1], a2Unit, aziPointTangentC2[2], mDis2);
                    // Order in the featureset follows the array: point, point, azimuth block, then
                    // the same again for the second tangent.
                    XElement multifeature = new XElement("featureset");
                    multifeature.Add(ptF1.Feature());
                    multifeature.Add(ptF2.Feature());
                    multifeature.Add(aziF1.Feature());
                    multifeature.Add(ptF3.Feature());
                    multifeature.Add(ptF4.Feature());
                    multifeature.Add(aziF2.Feature());
                    XElement SPFeature = new XElement("PCXFeature");
                    SPFeature.Add(new XElement("featureID", a.trxID));
                    SPFeature.Add(multifeature);
                    modul.Add(SPFeature);
                }
                #endregion TangentTwoCircles
            }
            return (featuresT2C);
        }

        /// <summary>
        /// Handles the ECEF codes: 104 transforms each point with TransformECEF over the S1 pair,
        /// and 105 and 106 move positions using station velocities through three transform stages.
        /// </summary>
        private XElement DoECEF(string ActionName)
        {
            ListECF ECFlist = new ListECF(InfoOfData);
            XElement featuresECF = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresECF.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit =pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType =pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (ECF a in ECFlist.TLS)
            {
                double[] inputpoint = a.point.PointInArray();

                // The switch sits inside the loop, so ActionCode is tested again for every point.
                switch (InfoOfBatch.ActionCode)
                {
                    case 104:
                        #region TransformECEF
                        {
                            double[] trOut =proxyP4.TransformECEF(ECFlist.FromCRS_S1, inputpoint, ECFlist.ToCRS_S1);
                            PcxFeature ptF2 = new PcxFeature(sType);
                            ptF2.CreatePointFeature(trOut, mUnit);
                            // An empty remark is passed, which CreateFeatureSet treats like no
                            // remark.
                            modul.Add(CreateFeatureSet(a.trxID, ptF2, "",null));
                            break;
                        }
                    #endregion TransformECEF
                    default:
                        {
                            // When either S1 CRS is null the item is skipped and writes no
                            // feature.
                            if ((ECFlist.FromCRS_S1 != null) && (ECFlist.ToCRS_S1 != null))
                            {
                                #region ChangeVelocities
                                {
                                    //FromCRS-1 = ETRS89-XYZ
                                    //FromCRS-2 = NEU->XYZ
                                    //FromCRS-3 = NEU->XYZ

                                    //Change crs
                                    double[] beforeV = proxyP4.Transform(ECFlist.FromCRS_S1,inputpoint, ECFlist.ToCRS_S1);
                                    //Get Europe Plate
                                    double[] FromRTWvelocsNEU =proxyGS.GetNearestEurefStationVelocity(inputpoint, ECFlist.FromCRS_S2);
                                    // The velocity lookup uses the original input point and the S2
                                    // source CRS; elements 3 to 5 of its result are appended to
                                    // the transformed position, giving the six-element array for
                                    // TransformECEF.
                                    double[] fromRTW = new double[6];
                                    //NEUinput to ECEF
                                    if (beforeV.Length == 3)
                                    {
                                        fromRTW[0] = beforeV[0];
                                        fromRTW[1] = beforeV[1];
                                        fromRTW[2] = beforeV[2];
                                        fromRTW[3] = FromRTWvelocsNEU[3];
                                        fromRTW[4] = FromRTWvelocsNEU[4];
                                        fromRTW[5] = FromRTWvelocsNEU[5];
                                        // Only the first three values of the S2 TransformECEF
                                        // result are kept, and they become the position for the S3
                                        // stage.
                                        double[] beforeVe =proxyP4.TransformECEF(ECFlist.FromCRS_S2, fromRTW, ECFlist.ToCRS_S2);
                                        fromRTW = new double[3];
                                        fromRTW[0] = beforeVe[0];
                                        fromRTW[1] = beforeVe[1];
                                        fromRTW[2] = beforeVe[2];
                                    }
                                    //Equal velocities ITRF and RTW, therefor:
                                    double[] afterV =proxyP4.Transform(ECFlist.FromCRS_S3,fromRTW,ECFlist.ToCRS_S3);
                                    PcxFeature ptF3 = new PcxFeature(sType);
                                    ptF3.CreatePointFeature(afterV, mUnit);
                                    modul.Add(CreateFeatureSet(a.trxID, ptF3,"",null));
                                    break;
                                }
                                #endregion ChangeVelocities
                            }
                            else { break; }
                        }    //einde default cases
                }
            }
            return (featuresECF);
        }

        /// <summary>
        /// Point transform for the codes routed here: optional grid steps before and after, UTM
        /// inputs with their own central meridian and hemisphere, RD inputs via
        /// GridCorrectedRDToEtrsGeo, and the Antilles transformation for 207.
        /// </summary>
        private XElement DoCP(string ActionName)
        {
            ListCP CPlist = new ListCP(InfoOfData);
            XElement featuresCP = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresCP.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit =pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType = pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (CP a in CPlist.CPS)
            {
                double[] inputpoint = a.point.PointInArray();
                // Starts as the list's S1 source CRS and is rewritten for four-element UTM points.
                string inputcrs = CPlist.FromCRS_S1;
                // useLam72GridInt -1 applies GetLamBelXYZ with -1 to the input before the
                // transform, and 1 applies it with 1 to the output afterwards; other values skip
                // both steps.
                if (InfoOfBatch.useLam72GridInt == -1)
                {
                    inputpoint = proxyGS.GetLamBelXYZ(a.point.PointInArray(), -1);
                }
                double[] preOutputPoint = new double[3];
                if (a.point.type == "utm")
                {
                    // A four-element UTM point carries easting, northing, the value written to
                    // lon_0 and the value that chooses y_0; its height is set to 0.0.
                    if (inputpoint.Length == 4)
                    {
                        preOutputPoint[0] = inputpoint[0];
                        preOutputPoint[1] = inputpoint[1];
                        preOutputPoint[2] = 0.0;
                        // For 304 the source CRS is kept; otherwise lon_0 is set to element 2 and
                        // y_0 to 0 or 10000000 from element 3.
                        if (InfoOfBatch.ActionCode != 304)
                        {
                            inputcrs = AdjustUtmCM(CPlist.FromCRS_S1, inputpoint[2]);
                            inputcrs = AdjustUtmHem(inputcrs, inputpoint[3]);
                        }
                    }
                    else
                    {
                        preOutputPoint = inputpoint;
                        // For 208 an easting below 500000 gets 500000 added before the transform
                        // and an output easting above 500000 loses it again, e.g. 320000 becomes
                        // 820000 and a result of 820500 comes back as 320500.
                        if (InfoOfBatch.ActionCode==208 && preOutputPoint[0] < 500000.0) 
                        {preOutputPoint[0] += 500000.0;} 
                    }
                }
                else if (ActionName.Substring(0, 2).Equals("RD"))
                {
                    // Chosen when ActionName begins with RD, compared case-sensitively; the
                    // grid-corrected result replaces the input as the point to transform.
                    double[] before = proxyGS.GridCorrectedRDToEtrsGeo(inputpoint);
                    preOutputPoint = before;
                }
                else
                {
                    preOutputPoint = inputpoint;
                }
                double[] outputPoint = null;
                bool useWGS84 = false;
                // 207 uses a new Antilles transformation with the batch's island; useWGS84 is
                // passed to CreatePointFeature and also keeps the UTM hemisphere marker below from
                // being written.
                if (InfoOfBatch.ActionCode == 207)
                {
                    useWGS84 = true;
                    outputPoint = new AntillesTransformation.Antilles().Transform(
                        inputcrs,
                        preOutputPoint,
                        CPlist.ToCRS_S1,
                        InfoOfBatch.CaribIsland
                    );
                }
                else
                {
                    outputPoint = proxyP4.Transform(inputcrs, preOutputPoint, CPlist.ToCRS_S1);
                    if (InfoOfBatch.ActionCode==208 && outputPoint[0] > 500000.0) 
                    {outputPoint[0] -= 500000.0;} 
                }
                // Output grid step; it runs after the 208 easting correction and before the
                // hemisphere marker.
                if (InfoOfBatch.useLam72GridInt == 1)
                {
                    outputPoint = proxyGS.GetLamBelXYZ(outputPoint, 1);
                }
                PcxFeature ptF = new PcxFeature(sType);
                if (sType == PcxFeature.SpecialType.utm && !useWGS84)
                {   // [E, N, hemisphere]: south where the target has the 10,000 km false northing or the south pole
                    // Example: a target with y_0 of 10000000 gives 1.0, while y_0 of 0 and no
                    // lat_0 of -90 gives 0.0; the value overwrites element 2 of the output.
                    XElement toCRS = XElement.Parse(CPlist.ToCRS_S1);
                    outputPoint[2] = toCRS.Descendants("y_0").Any(y => (double)y >= 10000000.0) || toCRS.Descendants("lat_0").Any(l => (double)l == -90.0) ? 1.0 : 0.0;
                }
                ptF.CreatePointFeature(outputPoint, mUnit, useWGS84);
                modul.Add(CreateFeatureSet(a.trxID, ptF, a.remark, null));
            }
            return (featuresCP);
        }

        /// <summary>
        /// Handles four conversions between two pairs of CRS with a separate geoid step from
        /// GetBelgiumH; 215 and 216 are a forward and back pair, as are 217 and 218, and each
        /// applies the grid step GetLamBelXYZ at a different place in its chain.
        /// </summary>
        private XElement DoLam(string ActionName)
        {
            ListLam LAMlist = new ListLam(InfoOfData);
            XElement featuresLam = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresLam.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit = pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType =pcxC.StringToType(InfoOfBatch.TargetType);

            if (InfoOfBatch.ActionCode == 215 || InfoOfBatch.ActionCode == 216)
            {
                foreach (LM a in LAMlist.LMS)
                {
                    double[] processed = null;
                    // Belge72/europe50 naar Wgs84
                    if (InfoOfBatch.ActionCode == 215)
                    {
                        #region Belge72C1
                        double[] LAMinput = a.point.PointInArray();
                        // 215: the S1 transform comes first, and with useLam72GridBool the grid
                        // step with 1 follows on its result.
                        double[] ellipsoidP = proxyP4.Transform(LAMlist.FromCRS_S1, LAMinput, LAMlist.ToCRS_S1);
                        processed = ellipsoidP;
                        if (InfoOfBatch.useLam72GridBool)
                        {
                            processed = proxyGS.GetLamBelXYZ(ellipsoidP, 1);
                        }

                        double[] geoidP = LAMinput;
                        // The S2 pair gives only the lookup position for the geoid value; its
                        // coordinates are not written.
                        geoidP =proxyP4.Transform(LAMlist.FromCRS_S2, LAMinput, LAMlist.ToCRS_S2);
                        double[] geoidHeight =proxyGS.GetBelgiumH(geoidP, 0);
                        // With a geoid value the height becomes the input height PZ minus it, e.g.
                        // 100.0 - 45.0 = 55.0; with NaN the height from the transform or grid step
                        // stays.
                        if (!Double.IsNaN(geoidHeight[2]))
                        {
                            processed[2] = a.point.PZ - geoidHeight[2];
                        }
                        #endregion Belge72C1
                    }
                    // WGS84 naar Belge72/Europe50
                    else if (InfoOfBatch.ActionCode == 216)
                    {
                        #region Belge72C2
                        double[] LAMinput = a.point.PointInArray();
                        // 216 reverses 215: the grid step with -1 comes before the S1 transform.
                        if (InfoOfBatch.useLam72GridBool)
                        {
                            LAMinput = proxyGS.GetLamBelXYZ(a.point.PointInArray(), -1);
                        }
                        processed =proxyP4.Transform(LAMlist.FromCRS_S1, LAMinput, LAMlist.ToCRS_S1);
                        double[] geoidP = processed;
                        geoidP =proxyP4.Transform(LAMlist.FromCRS_S2, processed, LAMlist.ToCRS_S2);
                        double[] geoidHeight =proxyGS.GetBelgiumH(geoidP, 0);
                        // The height is reset to the input height and the geoid value added, e.g.
                        // 55.0 + 45.0 = 100.0; with NaN the input height is kept unchanged.
                        processed[2] = LAMinput[2];
                        if (!Double.IsNaN(geoidHeight[2]))
                        {
                            processed[2] += geoidHeight[2];
                        }
                        #endregion Belge72C2
                    }
                    PcxFeature ptF = new PcxFeature(sType);
                    ptF.CreatePointFeature(processed, mUnit);
                    modul.Add(CreateFeatureSet(a.trxID, ptF, a.remark, null));

                }
            }
            else
            {
                foreach (LM a in LAMlist.LMS)
                {
                    double[] processed = null;
                    // WGS84 naar Lamb72 (zie codering)
                    if (InfoOfBatch.ActionCode == 217)
                    {
                        #region Lamb72C1
                        // 217 starts with the grid step -1, transforms with S1, restores the
                        // grid-step height, looks up the geoid value there and then transforms
                        // with S2.
                        double[] ellipsoidP =proxyGS.GetLamBelXYZ(a.point.PointInArray(), -1);
                        double[] geoidP =proxyP4.Transform(LAMlist.FromCRS_S1, ellipsoidP, LAMlist.ToCRS_S1);
                        // Keeps the S1 transform from altering the height that the geoid lookup
                        // and the S2 stage receive.
                        geoidP[2] = ellipsoidP[2];
                        double[] geoidHeight =proxyGS.GetBelgiumH(geoidP, 0);
                        processed =proxyP4.Transform(LAMlist.FromCRS_S2, geoidP, LAMlist.ToCRS_S2);
                        if (!Double.IsNaN(geoidHeight[2]))
                        {
                            // The geoid value is added after the S2 transform, e.g. an S2 height
                            // of 55.0 becomes 100.0 with 45.0.
                            processed[2] += geoidHeight[2];
                        }
                        #endregion Lamb72C1
                    }
                    // Lamb72 naar WGS84
                    else if (InfoOfBatch.ActionCode == 218)
                    {
                        #region Lamb72C2
                        // 218 reverses 217: S1 transform, input height restored, S2 transform,
                        // grid step with 1, and the geoid value at the S1 position subtracted.
                        double[] geoidP = proxyP4.Transform(LAMlist.FromCRS_S1, a.point.PointInArray(), LAMlist.ToCRS_S1);
                        geoidP[2] = a.point.PointInArray()[2];
                        double[] ellipsoidP =proxyP4.Transform(LAMlist.FromCRS_S2, geoidP, LAMlist.ToCRS_S2);
                        processed =proxyGS.GetLamBelXYZ(ellipsoidP, 1);
                        double[] geoidHeight =proxyGS.GetBelgiumH(geoidP, 0);
                        if (!Double.IsNaN(geoidHeight[2]))
                        {
                            // Subtracted at the end, e.g. 100.0 - 45.0 = 55.0; NaN leaves the
                            // height as the grid step returned it.
                            processed[2] -= geoidHeight[2];
                        }
                        #endregion Lamb72C2
                    }
                    PcxFeature ptF = new PcxFeature(sType);
                    ptF.CreatePointFeature(processed, mUnit);
                    modul.Add(CreateFeatureSet(a.trxID, ptF, a.remark, null));
                }
            }
            return (featuresLam);
        }

        /// <summary>
        /// Converts between geodetic and astronomic values using EGM96 coefficients and
        /// proxyPG.Astronomic; ToAstro runs one forward pass, and the other direction searches the
        /// geodetic position by repeated inverse and forward passes.
        /// </summary>
        private XElement DoAstr(bool ToAstro, string ActionName)
        {
            ListAstronomy ASTRlist = new ListAstronomy(InfoOfData, ToAstro);
            XElement featuresAstr = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresAstr.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit = pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType =pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (AY a in ASTRlist.ays)
            {
                PcxFeature resultFeature = null;
                if (ToAstro)
                {
                    #region convertToAstro
                    double[] processed = proxyP4.Transform(ASTRlist.FromCRS, a.GeoPoint.PointInArray(), ASTRlist.ToCRS);
                    // Element 0 of the coefficients is a height value; elements 1 to 4 feed
                    // Astronomic.
                    double[] Coef = proxyGS.GetEGM96Coef(processed);
                    // Adds the height change of the transform to it, e.g. coefficient 47.0 with
                    // input height 10.0 and transformed height 10.5 gives 47.5, and deviationH is
                    // then 10.5 - 47.5 = -37.0.
                    double ellipsoidH = Coef[0] + (processed[2] - a.GeoPoint.PointInArray()[2]); //z-z berekening
                    double deviationH = processed[2] - ellipsoidH;
                    List<double> tabula = new List<double>();
                    tabula.Add(processed[0]);
                    tabula.Add(processed[1]);
                    tabula.Add(Coef[1]);
                    tabula.Add(Coef[2]);
                    tabula.Add(Coef[3]);
                    tabula.Add(Coef[4]);
                    // The two 6.0 arguments and the false flag are passed as they stand; elements
                    // 4 and 5 give the position written out, and elements 0 to 3 the values for
                    // CreateGeoidAstro.
                    double[] Result =proxyPG.Astronomic(ASTRlist.axis, ASTRlist.flat, 6.0, 6.0, tabula.ToArray(), false);
                    double[] AscendingDescle = new double[3] { Result[4], Result[5], processed[2] };
                    resultFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                    resultFeature.CreateGeoidAstro(AscendingDescle, ellipsoidH, deviationH, 
                        Result[0], Result[1], Result[2], Result[3]);
                    #endregion convertToAstro
                }
                else
                {
                    #region convertToEllipsoid
                    double[] inputGeoPoint = a.GeoPoint.PointInArray();
                    // Both thresholds start at 1000, so a first round with differences below 1000
                    // in both is accepted; tLam and tPhi hold the target that every round compares
                    // against.
                    double interV = 1000, delLam = 1000, iLam = inputGeoPoint[0], iPhi = inputGeoPoint[1],
                        iZ = inputGeoPoint[2], tLam = inputGeoPoint[0], tPhi=inputGeoPoint[1];
                    double[] initCo = new double[3];
                    int j = 0;
                    Boolean stop = false;
                    while (!stop)
                    {       //1 coef_n
                        j++;
                        initCo[0] = iLam;
                        initCo[1] = iPhi;
                        initCo[2] = 0.0;
                        // Each round takes coefficients at the current estimate, makes an inverse
                        // pass (flag true) from the target to a candidate, takes coefficients at
                        // the candidate and makes a forward pass (flag false) from it.
                        double[] beforeCoef =proxyGS.GetEGM96Coef(initCo);
                        List<double> daList = new List<double>();
                        daList.Add(tLam);
                        daList.Add(tPhi);
                        daList.Add(beforeCoef[1]);
                        daList.Add(beforeCoef[2]);
                        daList.Add(beforeCoef[3]);
                        daList.Add(beforeCoef[4]);
                        double[] NDlist =proxyPG.Astronomic(ASTRlist.axis, ASTRlist.flat, 6.0, 6.0, daList.ToArray(), true);
                        //2 getcoef
                        double[] ellipsoidIn = new double[3];
                        ellipsoidIn[0] = NDlist[4];
                        ellipsoidIn[1] = NDlist[5];
                        ellipsoidIn[2] = 0.0;
                        double[] Co =proxyGS.GetEGM96Coef(ellipsoidIn);
                        //3 astromethod
                        daList.Clear();
                        daList.Add(ellipsoidIn[0]);
                        daList.Add(ellipsoidIn[1]);
                        daList.Add(Co[1]);
                        daList.Add(Co[2]);
                        daList.Add(Co[3]);
                        daList.Add(Co[4]);
                        NDlist =proxyPG.Astronomic(ASTRlist.axis, ASTRlist.flat, 6.0, 6.0, daList.ToArray(), false);
                        //4 test y stoppen
                        double intx = NDlist[4] - tLam;
                        double inty = NDlist[5] - tPhi;
                        // A candidate is kept only when both differences fall below the best so
                        // far; the first round that fails either test stops the search and keeps
                        // the previous estimate. Example: differences 0.002 and 0.001 are
                        // accepted, and a later 0.003 stops the loop.
                        if (Math.Abs(intx) < interV && Math.Abs(inty) < delLam)
                        {       
                            interV = Math.Abs(intx);
                            delLam = Math.Abs(inty);
                            iLam = ellipsoidIn[0];
                            iPhi = ellipsoidIn[1];
                        }
                        else
                        {
                            stop = true;
                        };
                        // At most fifteen rounds run, whether accepted or not.
                        if (j == 15) {
                            stop = true; //iter voor thrsh
                        };
                    }//end while
                    
                    initCo[0] = iLam;
                    initCo[1] = iPhi;
                    initCo[2] = iZ;
                    // The best estimate with the input height goes through the forward transform,
                    // and its result is both the written position and the base for the final
                    // coefficients.
                    double[] ellipsToBack =proxyP4.Transform(ASTRlist.FromCRS, initCo, ASTRlist.ToCRS);
                    double[] geoidal = new double[3];
                    geoidal[0] = ellipsToBack[0];
                    geoidal[1] = ellipsToBack[1];
                    geoidal[2] = ellipsToBack[2];
                    double[] backCoef =proxyGS.GetEGM96Coef(ellipsToBack);
                    // Same height formula as the forward direction, with the original input height
                    // as reference.
                    double nGeoid = backCoef[0] + (ellipsToBack[2] - initCo[2]); //z-z berekening
                    double deviationHeight = ellipsToBack[2] - nGeoid;

                    List<double> totAzRefr = new List<double>();
                    totAzRefr.Add(ellipsToBack[0]);
                    totAzRefr.Add(ellipsToBack[1]);
                    totAzRefr.Add(backCoef[1]);
                    totAzRefr.Add(backCoef[2]);
                    totAzRefr.Add(backCoef[3]);
                    totAzRefr.Add(backCoef[4]);
                    // A last forward pass at the final position gives the four values for
                    // CreateGeoidAstro.
                    double[] ndTotal =proxyPG.Astronomic(ASTRlist.axis, ASTRlist.flat, 6.0, 6.0, totAzRefr.ToArray(), false);
                    resultFeature = new PcxFeature(PcxFeature.SpecialType.geo);
                    resultFeature.CreateGeoidAstro(geoidal, nGeoid, deviationHeight, ndTotal[0], ndTotal[1],ndTotal[2], ndTotal[3]);
                    #endregion convertToEllipsoid
                }

                modul.Add(CreateFeatureSet(a.trxID, resultFeature, null, null));
            }
            return (featuresAstr);
        }

        /// <summary>
        /// Converts points for the four codes routed here; 305 and 306 add a GetBeta2007 grid step,
        /// 306 and 3060 strip a zone prefix from the easting on input, and 305 and 3050 put it back
        /// on output.
        /// </summary>
        private XElement DoGK(string ActionName)
        {
            ListGK GKlist = new ListGK(InfoOfData);
            XElement featuresGK = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresGK.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            PcxFeature.metricUnit mUnit =pcxC.StringToMU(InfoOfBatch.TargetUnit);
            PcxFeature.SpecialType sType = pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (GK a in GKlist.GKS)
            {
                double[] inputGeo = null;
                if (InfoOfBatch.ActionCode == 305)
                {
                    double[] Beta01Input = a.point.PointInArray();
                    double[] tempInPut =proxyP4.Transform(GKlist.FromCRS_S1, Beta01Input, GKlist.ToCRS_S1);
                    // 305: S1 transform, then GetBeta2007 with true; its result is transformed
                    // again below.
                    inputGeo =proxyGS.GetBeta2007(tempInPut, true);
                }
                else if (InfoOfBatch.ActionCode == 306)
                {
                    double[] Beta07Input = a.point.PointInArray();
                    // With zoneInRechtswert set (not -1), an easting above 1000000 loses zone
                    // times 1000000, e.g. zone 3 turns 3500000.0 into 500000.0.
                    if (InfoOfBatch.zoneInRechtswert > -1 && Beta07Input[0] > 1000000.0)
                    {
                        Beta07Input[0] = Beta07Input[0] - InfoOfBatch.zoneInRechtswert * 1000000.0;
                    }
                    double[] outputIn = new double[3];
                    if (a.point.type == "gktm")
                    {
                        // A four-element gktm point takes element 3 as the height and drops
                        // element 2.
                        if (Beta07Input.Length == 4)
                        {
                            outputIn[0] = Beta07Input[0];
                            outputIn[1] = Beta07Input[1];
                            outputIn[2] = Beta07Input[3];
                        }
                        else
                        {
                            outputIn = Beta07Input;
                        }
                    }
                    else
                    {
                        outputIn = Beta07Input;
                    }
                    double[] tempInPut =proxyP4.Transform(GKlist.FromCRS_S1, outputIn, GKlist.ToCRS_S1);
                    // 306 calls GetBeta2007 with false, the opposite flag to 305.
                    inputGeo =proxyGS.GetBeta2007(tempInPut, false);
                }
                else
                {
                    double[] beforeGKin = a.point.PointInArray();
                    // 3060 strips the zone prefix the same way as 306; 3050 leaves the easting as
                    // given.
                    if (InfoOfBatch.ActionCode == 3060 && InfoOfBatch.zoneInRechtswert > -1 && beforeGKin[0] > 1000000.0)
                    {
                        beforeGKin[0] = beforeGKin[0] - InfoOfBatch.zoneInRechtswert * 1000000.0;
                    }
                    if (a.point.type == "gktm")
                    {
                        if (beforeGKin.Length == 4)
                        {
                            inputGeo = new double[3];
                            inputGeo[0] = beforeGKin[0];
                            inputGeo[1] = beforeGKin[1];
                            inputGeo[2] = beforeGKin[3];
                        }
                        else
                        {
                            inputGeo = beforeGKin;
                        }
                    }
                    else
                    {
                        inputGeo = beforeGKin;
                    }
                }
                double[] outputPoint = null;
                // The final transform uses the S2 pair when the list has one, otherwise the S1
                // pair.
                if (GKlist.FromCRS_S2 == null)
                {
                    outputPoint = proxyP4.Transform(GKlist.FromCRS_S1, inputGeo, GKlist.ToCRS_S1);
                }
                else
                {
                    outputPoint = proxyP4.Transform(GKlist.FromCRS_S2, inputGeo, GKlist.ToCRS_S2);
                }


                if (InfoOfBatch.ActionCode == 305 || InfoOfBatch.ActionCode == 3050)
                {
                    // 305 and 3050 put the zone back only on eastings below 1000000, e.g. 500000.0
                    // with zone 3 becomes 3500000.0, and the height is set to 0.0.
                    if (InfoOfBatch.zoneInRechtswert > -1 && outputPoint[0] < 1000000.0)
                    {
                        outputPoint[0] += InfoOfBatch.zoneInRechtswert * 1000000.0;
                    }
                    outputPoint[2]=0.0d;
                }

                PcxFeature ptF = new PcxFeature(sType);
                ptF.CreatePointFeature(outputPoint, mUnit);
                modul.Add(CreateFeatureSet(a.trxID, ptF, a.remark, null));
            }
            return (featuresGK);
        }

        
        /// <summary>
        /// For each point, transforms to the S1 target CRS and writes the values that GetLAT2018GES
        /// returns for that position as one feature.
        /// </summary>
        private XElement DoTidal(string ActionName)
        {
            ListTL Tidallist = new ListTL(InfoOfData);
            XElement featuresTidal = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresTidal.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            pcxC.StringToMU(InfoOfBatch.TargetUnit);
            pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (TL a in Tidallist.TLS)
            {
                double[] inputXYZ = a.point.PointInArray();
                double[] Z2014inETRS89 = proxyP4.Transform(Tidallist.FromCRS_S1, inputXYZ, Tidallist.ToCRS_S1);

                double[] TidesResult =  proxyGS.GetLAT2018GES(Z2014inETRS89);
                PcxFeature TidesLAT = new PcxFeature(PcxFeature.SpecialType.na);
                TidesLAT.CreateLAT2018(TidesResult);
                modul.Add(CreateFeatureSet(a.trxID, TidesLAT,null, null));
                
            }
            return (featuresTidal);
        }
        
        /// <summary>
        /// Computes magnetic field values per item from WMM coefficients for the item's date, at
        /// its position with height 0.
        /// </summary>
        private XElement DoMag(string ActionName)
        {
            ListMV MAGlist = new ListMV(InfoOfData);
            XElement featuresMVD = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresMVD.Element("PCXModule");

            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            pcxC.StringToMU(InfoOfBatch.TargetUnit);
           pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (MV a in MAGlist.MVS)
            {
                #region MagVar
                double[] point2 = a.point.PointInArray();
                string crs = MAGlist.FromCRS;
                double[] input = new double[3];
                // Four-element UTM points get lon_0 and y_0 rewritten in the source CRS as in
                // DoCP, but with no code exception; rdnap points are grid-corrected first.
                if (a.point.type == "utm")
                {
                    if (point2.Length == 4)
                    {
                        input[0] = point2[0];
                        input[1] = point2[1];
                        input[2] = 0.0;
                        crs = AdjustUtmCM(MAGlist.FromCRS, point2[2]);
                        crs = AdjustUtmHem(crs, point2[3]);
                    }
                    else { input = point2; }
                }
                else if (a.point.type == "rdnap")
                {
                    input =proxyGS.GridCorrectedRDToEtrsGeo(point2);
                }
                else { input = point2; }
                double[] inputPGeo = proxyP4.Transform(crs, input, MAGlist.ToCRS);
                inputPGeo[2] = 0.0; // hoogte 0 zoals het scherm (het model rekent in km)
                // Element 0 selects the coefficients, element 1 is passed to the feature as it is,
                // and element 2 must convert to an integer for WMMMagneticValues.
                string[] WMMCOEF =proxyGS.GetWMMInfo(a.date);
                // An empty element 0, or one containing <error>, skips the calculation.
                if (!String.IsNullOrEmpty(WMMCOEF[0]) && !WMMCOEF[0].Contains("<error>"))
                {
                    double[] COEFs =proxyGS.GetWMMCOF(WMMCOEF[0]);
                    string zoneCM = WMMCOEF[2];
                    double[] magvaluenull =proxyPG.WMMMagneticValues(COEFs, a.date, inputPGeo, Convert.ToInt32(zoneCM));


                    // Exactly fourteen values are needed; any other count writes no feature for
                    // the item.
                    if (magvaluenull.Length == 14)
                    {
                        //Feature
                        PcxFeature mvF = new PcxFeature(PcxFeature.SpecialType.na);
                        mvF.CreateMagneticVariation(WMMCOEF[1], a.date, magvaluenull[0], magvaluenull[1],
                            magvaluenull[2], magvaluenull[3], magvaluenull[4], magvaluenull[5], magvaluenull[6],
                            magvaluenull[7], magvaluenull[8], magvaluenull[9], magvaluenull[10], magvaluenull[11],
                            magvaluenull[12], magvaluenull[13]);
                        modul.Add(CreateFeatureSet(a.trxID, mvF,null, null));

                    }
                }
                else if (InfoOfBatch.dataType == DataCheck.DataFormat.Nofile) // a file keeps its other features
                {
                    // Returns at once with the parsed element 0 as the whole result, dropping the
                    // features built for earlier items.
                    return XElement.Parse(WMMCOEF[0]);
                }
                #endregion MagVar
            }
            return (featuresMVD);
        }

        /// <summary>
        /// Replaces the text between the lon_0 tags of a CRS string with CM. The string must
        /// contain &lt;/lon_0&gt;, since IndexOf returns -1 otherwise and Substring then throws.
        /// </summary>
        private string AdjustUtmCM(string InputSRC, double CM)
        {
            int locationOfEnd = InputSRC.IndexOf("</lon_0>");
            String firstPart = InputSRC.Substring(0, locationOfEnd);
            String endPart = InputSRC.Substring(locationOfEnd);
            Boolean test = true;
            // Removes characters from the end of the front part until it ends with '>', which
            // strips the old value back to the opening tag; e.g. <lon_0>3</lon_0> with CM 9
            // becomes <lon_0>9</lon_0>.
            while (test)
            {
                if (firstPart.LastIndexOf('>') == (firstPart.Length - 1))
                {
                    test = false;
                }
                else
                {
                    firstPart = firstPart.Remove(firstPart.Length - 1);
                }
            }
            // Invariant culture keeps a dot as decimal separator, so 4.5 is written as 4.5 and not
            // 4,5.
            return (firstPart + CM.ToString(System.Globalization.CultureInfo.InvariantCulture) + endPart);
        }

        /// <summary>
        /// Same text replacement for y_0: Hem 0.0 writes 0 and any other value writes 10000000,
        /// e.g. 1.0 gives &lt;y_0&gt;10000000&lt;/y_0&gt;.
        /// </summary>
        private string AdjustUtmHem(string InputSRC, double Hem)
        {
            int locationOfEnd = InputSRC.IndexOf("</y_0>");
            String firstPart = InputSRC.Substring(0, locationOfEnd);
            String endPart = InputSRC.Substring(locationOfEnd);
            Boolean test = true;
            while (test)
            {
                if (firstPart.LastIndexOf('>') == (firstPart.Length - 1))
                {
                    test = false;
                }
                else
                {
                    firstPart = firstPart.Remove(firstPart.Length - 1);
                }
            }
            return (firstPart + (Hem == 0.0 ? "0" : "10000000") + endPart);
        }

        /// <summary>
        /// Three codes share the loop: 307 encodes a geographic point, 308 decodes a code string
        /// into a geographic and a UTM point, and 309 encodes a grid point given with zone
        /// parameters. Each kept item writes two features, the code or geographic point first with
        /// the remark and the UTM point second.
        /// </summary>
        private XElement DoMGRS(string ActionName)
        {
            ListMG MGlist = new ListMG(InfoOfData);
            // Declared outside the loop and reassigned in each branch before they are written.
            PcxFeature featureGeopoint = null, featureMGRScode = null;
            XElement featuresMG = new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name", ActionName)));
            XElement modul = featuresMG.Element("PCXModule");
            pcxFeatureConverter pcxC = new pcxFeatureConverter();
            pcxC.StringToMU(InfoOfBatch.TargetUnit);
            pcxC.StringToType(InfoOfBatch.TargetType);

            foreach (MG a in MGlist.MGS)
            {
                if (InfoOfBatch.ActionCode == 307)
                {    //WGS84-> MGRS
                    double[] inputP = a.point.PointInArray();
                    // Zone information for the point selects, through ChangeToUpsOrNot with 2, the
                    // CRS the point is projected into before encoding.
                    int[] zoneInfoP =proxyPG.ZoneCmAtGeoCoordinate(inputP, false, 0);
                    string changedCRSstr = MGlist.ChangeToUpsOrNot(zoneInfoP, 2);
                    double[] neededP =proxyP4.Transform(MGlist.FromCRS_S1.ToString(),inputP, changedCRSstr);
                    string MgrsCodeM =proxyPG.MGRSEncode(a.Precision, zoneInfoP, inputP, neededP, MGlist.ellipsname);
                    // Element 2 of the zone information replaces the height of the projected
                    // point.
                    neededP[2] = zoneInfoP[2];
                    //Featuremaken(droppen in List als Feature)
                    featureMGRScode = new PcxFeature(PcxFeature.SpecialType.na);
                    featureMGRScode.CreateMgrsCode(MgrsCodeM, a.Precision);
                    featureGeopoint = new PcxFeature(PcxFeature.SpecialType.utm);
                    featureGeopoint.CreatePointFeature(neededP, PcxFeature.metricUnit.m);
                }
                else if (InfoOfBatch.ActionCode == 308)
                {   //MGRS->CH8P1, CH4P2
                    // Codes that are empty or fail the character check are skipped with continue,
                    // so no feature is written for them.
                    if (a.MGRScode.Length > 0 && CheckMGRSStringInput(a.MGRScode))
                    {
                        double[] outputBP =proxyPG.MGRSDecode(a.MGRScode);
                        double[] inPo = new double[3];
                        // Elements 4 and 5 of the first decode are projected and written back into
                        // the same array before the second decode.
                        inPo[0] = outputBP[4];
                        inPo[1] = outputBP[5];
                        inPo[2] = 0.0;
                        string changedCRSP1 = MGlist.ChangeToUpsOrNotM(outputBP, 2);
                        double[] neededP1 =proxyP4.Transform(MGlist.FromCRS_S1.ToString(), inPo, changedCRSP1);
                        outputBP[4] = neededP1[0];
                        outputBP[5] = neededP1[1];
                        double[] backoutP2 =proxyPG.MGRSDecodeP2(outputBP, MGlist.ellipsname);
                        double[] ptToBe = new double[3];
                        ptToBe[0] = backoutP2[2];
                        ptToBe[1] = backoutP2[3];
                        ptToBe[2] = 0.0;
                        // Element 5 gets the value of inPo[1] back before the CRS for the second
                        // decode result is chosen.
                        backoutP2[5] = inPo[1];
                        string changedCRSP2 = MGlist.ChangeToUpsOrNotM(backoutP2, 3);
                        double[] neededP2 =proxyP4.Transform(changedCRSP2, ptToBe, MGlist.ToCRS_S2.ToString());
                        //Featuremaken (droppen in list als Feature)
                        featureMGRScode = new PcxFeature(PcxFeature.SpecialType.geo);
                        featureMGRScode.CreatePointFeature(neededP2, PcxFeature.metricUnit.deg);
                        featureGeopoint = new PcxFeature(PcxFeature.SpecialType.utm);
                        // The UTM point's third element is 1.0 when inPo[1] is negative and 0.0
                        // otherwise, like the hemisphere marker in DoCP.
                        ptToBe[2] = inPo[1] < 0 ? 1.0 : 0.0;
                        featureGeopoint.CreatePointFeature(ptToBe, PcxFeature.metricUnit.m);
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (InfoOfBatch.ActionCode == 309)
                {
                    // The item's zone parameters choose the source CRS; four-element UTM points
                    // use element 3 as the height.
                    string correctPName = MGlist.ChangeToUpsOrNot(a.zoneparams, 1);
                    double[] prePoint = a.point.PointInArray();
                    double[] Z2014 = new double[3];
                    if (a.point.type == "utm")
                    {
                        if (prePoint.Length == 4)
                        {
                            Z2014[0] = prePoint[0];
                            Z2014[1] = prePoint[1];
                            Z2014[2] = prePoint[3];
                        }
                        else { Z2014 = prePoint; }
                    }
                    else { Z2014 = prePoint; }
                    double[] ptW =proxyP4.Transform(correctPName,Z2014, MGlist.ToCRS_S1.ToString());
                    // After the transform to the S1 target, the zone is recomputed at the new
                    // position and the point projected with ChangeToUpsOrNot 4 before encoding, as
                    // in 307.
                    int[] resu =proxyPG.ZoneCmAtGeoCoordinate(ptW, false, 0);
                    string correctP2 = MGlist.ChangeToUpsOrNot(resu, 4);
                    double[] neededP =proxyP4.Transform(MGlist.FromCRS_S2.ToString(), ptW, correctP2);
                    string MGRiToUro =proxyPG.MGRSEncode(a.Precision, resu, ptW, neededP, MGlist.ellipsname);
                    neededP[2] = resu[2];
                    //Featuremaken (droppen in list als Feature)
                    featureMGRScode = new PcxFeature(PcxFeature.SpecialType.na);
                    featureMGRScode.CreateMgrsCode(MGRiToUro, a.Precision);
                    featureGeopoint = new PcxFeature(PcxFeature.SpecialType.utm);
                    featureGeopoint.CreatePointFeature(neededP, PcxFeature.metricUnit.m);
                }
                modul.Add(CreateFeatureSet(a.trxID, featureMGRScode, a.remark, featureGeopoint));
            }
            return (featuresMG);
        }

        /// <summary>
        /// Accepts a string made only of the digits 0 to 9 and the capital letters A to Z; the
        /// ranges end before ':' and '[', which follow '9' and 'Z' in ASCII. Once a character
        /// fails, the rest are not checked, and non-ASCII characters become '?' in the byte
        /// conversion and fail. Example: 31UFU5432 passes, while 31ufu or a space fails; an empty
        /// string returns true, and DoMGRS checks the length before calling.
        /// </summary>
        private bool CheckMGRSStringInput(string mgrsIn)
        {
            bool okay = true;
            byte[] ascii = System.Text.Encoding.ASCII.GetBytes(mgrsIn);
            foreach (byte b in ascii)
            {
                char c = (char)b;
                if (okay)
                {
                    if ((((c >= '0') && (c < ':')) || ((c >= 'A') && (c < '[')))
                        ||
                        ((c >= '9') && (c < ':')))
                    {
                        okay = true;
                    }
                    else
                    {
                        okay = false;
                    }
                }
            }
            return (okay);
        }

        /// <summary>
        /// Wraps one or two features as a PCXFeature with featureID and a featureset; a remark that
        /// is not null or empty goes into the first feature only, and the second feature is added
        /// only when it is not null. The first feature must not be null, since its Feature() is
        /// called.
        /// </summary>
        private XElement CreateFeatureSet(string ID, PcxFeature alpha, string remarkA, PcxFeature beta)
        {


            XElement trxFeature = new XElement("PCXFeature");
            trxFeature.Add(new XElement("featureID", ID));

            XElement featureSet = new XElement("featureset");
            XElement firstFeature = alpha.Feature();
            if (!String.IsNullOrEmpty(remarkA))
            {
                firstFeature.Add(new XElement("remark", remarkA));
            }
            featureSet.Add(firstFeature);
            if (beta != null)
            {
                featureSet.Add(beta.Feature());
            }
            trxFeature.Add(featureSet);

            return (trxFeature);
        }
    } //end modulecode class
} //end namespace
