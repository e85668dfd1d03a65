using System;
using System.Xml.Linq;
using System.Globalization;

namespace PCXFeature
{
    /// <summary>
    /// Collects prebuilt XML fragments and writes the ones that belong to a given feature type into
    /// a caller's element. Each setter replaces its fragment, so the last call wins.
    /// </summary>
    public class Feature
    {
        public readonly PcxFeature.SpecialType FeatureSpecial;
        /// <summary>
        /// Each field stays null until its setter runs. pointa and pointb are shared by every
        /// coordinate system, so setting one form overwrites another.
        /// </summary>
        private XElement Xdatum, pointa, pointb, dheight, definition, radius, magvar, clinatie, azidis, crs, fae, areasize,
                         projparams, astroparams, getycor, date, mgrs;

        //Initializes a new instance of the Feature class.
        public Feature(PcxFeature.SpecialType gfst)
        {
            // Fixed at construction. It decides the specialize tag and whether a line is written
            // in definition-only form.
            FeatureSpecial = gfst;
        }


        /// <summary>
        /// Renders a geotransparantie Feature
        /// </summary>
        /// <param name="geom"></param>
        /// <param name="LineDefinitionWithAzDist"></param>
        /// <param name="rtn"></param>
        public void render(PcxFeature.FeatureType geom, bool LineDefinitionWithAzDist, XElement rtn)
        {
            // Children are appended in the order written here, and that order is the order in the
            // output. XElement.Add ignores null, so any fragment that has not been set is silently
            // left out rather than causing an error.
            switch(geom)
            {
                case PcxFeature.FeatureType.date :
                     rtn.Add(FeatType("date"));
                     rtn.Add(date);
                     break;
                case PcxFeature.FeatureType.point :
                     rtn.Add(FeatType("point"));
                     rtn.Add(Xdatum);
                     rtn.Add(pointa);
                     if (dheight != null) rtn.Add(dheight);
                    break;
                case PcxFeature.FeatureType.fae:
                     // An FAE feature is tagged with the "point" geometry.
                     rtn.Add(FeatType("point"));
                     rtn.Add(fae);
                     rtn.Add(pointa);
                    break;
                case PcxFeature.FeatureType.line:
                     // A definition-special line carries only the datum and the line definition,
                     // with no end points.
                     if (FeatureSpecial == PcxFeature.SpecialType.definition)
                     {
                         rtn.Add(FeatType("line"));
                         rtn.Add(Xdatum);
                         rtn.Add(definition);
                         break;
                     }
                     // In azimuth/distance form, the line is pointa plus azidis, and pointb is not
                     // written.
                     if (LineDefinitionWithAzDist)
                     {
                         rtn.Add(FeatType("line"));
                         rtn.Add(Xdatum);
                         rtn.Add(definition);
                         rtn.Add(pointa);
                         rtn.Add(azidis);
                         break;
                     }
                     rtn.Add(FeatType("line"));
                     rtn.Add(Xdatum);
                     rtn.Add(definition);
                     rtn.Add(pointa);
                     rtn.Add(pointb);
                     break;
                case PcxFeature.FeatureType.circle:
                     rtn.Add(FeatType("circle"));
                     rtn.Add(Xdatum);
                     rtn.Add(definition);
                     rtn.Add(pointa);
                     rtn.Add(radius);
                     break;

                case PcxFeature.FeatureType.magvar:
                     rtn.Add(FeatType("magvar"));
                     if (Xdatum != null) rtn.Add(Xdatum);
                     rtn.Add(magvar);
                     rtn.Add(clinatie);
                    break;
                 case PcxFeature.FeatureType.gety:
                    rtn.Add(FeatType("tideReduction"));
                    if (Xdatum != null) rtn.Add(Xdatum);
                    rtn.Add(getycor);
                    break;
               case PcxFeature.FeatureType.astro:
                    rtn.Add(FeatType("astro"));
                    if (Xdatum != null) rtn.Add(Xdatum);
                    rtn.Add(pointa);
                    rtn.Add(astroparams);
                    break;
               case PcxFeature.FeatureType.azdis:
                     rtn.Add(FeatType("AD"));
                     if (Xdatum != null)rtn.Add(Xdatum);
                     rtn.Add(azidis);
                     break;
                case PcxFeature.FeatureType.crs:
                     rtn.Add(FeatType("CRS"));
                     rtn.Add(crs);
                     break;
                case PcxFeature.FeatureType.polygon:
                     rtn.Add(FeatType("areasize"));
                     rtn.Add(areasize);
                     break;
                case PcxFeature.FeatureType.projectionparameters:
                     rtn.Add(FeatType("projectionparameters"));
                     rtn.Add(projparams);
                     break; 
      
                case PcxFeature.FeatureType.mgrs:  
                     rtn.Add(FeatType("mgrs"));
                     rtn.Add(mgrs); 
                     break;
					 
                // Feature types not handled here add nothing to rtn.
                default: break;
            }
        }


        /// <summary>
        ///Set geopoint for A
        /// </summary>
        /// <param name="Coord"></param>
        /// <param name="soc"></param>
        public void SetGeoPointA(double[] Coord, PcxFeature.metricUnit soc)
        {
            pointa = CreateGeopoint(Coord, "pointa", soc);
        }


        /// <summary>
        ///Set pointb in geographic coordinates
        /// </summary>
        /// <param name="Coord"></param>
        /// <param name="soc"></param>
        public void SetGeoPointB(double[] Coord, PcxFeature.metricUnit soc)
        {
            pointb = CreateGeopoint(Coord, "pointb", soc);
        }


        /// <summary>
        /// Set pointa in utm
        /// </summary>
        /// <param name="Coord"></param>
        /// <param name="soc"></param>
        public void SetUTMPointA(double[] Coord, PcxFeature.metricUnit soc, bool utmH = false)
        {
            pointa = CreateUtmpoint(Coord, "pointa", soc, utmH);
        }

        /// <summary>
        /// Set point b in UTM
        /// </summary>
        /// <param name="Coord"></param>
        /// <param name="soc"></param>
        public void SetUTMPointB(double[] Coord, PcxFeature.metricUnit soc, bool utmH = false)
        {
            pointb = CreateUtmpoint(Coord, "pointb", soc, utmH);
        }


        /// <summary>
        /// Set point a in a XYZ (geocentric) datum
        /// </summary>
        /// <param name="Coord"></param>
        /// <param name="soc"></param>
        public void SetXYZPointA(double[] Coord, PcxFeature.metricUnit soc)
        {
            pointa = Createxyzpoint(Coord, "pointa", soc);
        }


        /// <summary>
        /// Set point b in a geocentric coordinates
        /// </summary>
        /// <param name="Coord"></param>
        /// <param name="soc"></param>
        public void SetXYZPointB(double[] Coord, PcxFeature.metricUnit soc)
        {
            pointb = Createxyzpoint(Coord, "pointb", soc);
        }


        /// <summary>
        /// Set point a in ECEF coordinates
        /// </summary>
        /// <param name="Coord"></param>
        /// <param name="soc"></param>
        public void SetECEFPointA(double[] Coord, PcxFeature.metricUnit soc)
        {
            pointa = CreateEcefpoint(Coord, "pointa", soc);
        }


        /// <summary>
        /// Set pointb in ECEF coordinates
        /// </summary>
        /// <param name="Coord"></param>
        /// <param name="soc"></param>
        public void SetECEFPointB(double[] Coord, PcxFeature.metricUnit soc)
        {
            pointb = CreateEcefpoint(Coord, "pointb", soc);
        }


        /// <summary>
        /// Set point a in Dutch RD (including NAP height)
        /// </summary>
        /// <param name="Coord"></param>
        /// <param name="soc"></param>
        public void SetRDPointA(double[] Coord, PcxFeature.metricUnit soc)
        {
            pointa = CreateRDpoint(Coord, "pointa", soc);
        }


        /// <summary>
        ///Set point b in Dutch RD (including NAP height)
        /// </summary>
        /// <param name="Coord"></param>
        /// <param name="soc"></param>
        public void SetRDPointB(double[] Coord, PcxFeature.metricUnit soc)
        {
            pointb = CreateRDpoint(Coord, "pointb", soc);
        }


        /// <summary>
        /// Set line definition type
        /// </summary>
        /// <param name="loxodrome"></param>
        public void SetLineDefinition(bool loxodrome)
        {
            definition = CreateLineDefElement(loxodrome);
        }


        public void SetAreaSize(PcxFeature.metricUnit sizeunit, double area)
        {
            areasize = CreateAreaSize(sizeunit, area);
        }


        /// <summary>
        /// Set radius in meters or NM
        /// </summary>
        /// <param name="dRadius"></param>
        /// <param name="radiusSize"></param>
        /// <param name="loxodrome"></param>
        public void SetRadius( double dRadius, PcxFeature.metricUnit radiusSize, bool loxodrome)
        {
            // Any unit other than NM is labelled "m".
            string RadiusStr = radiusSize == PcxFeature.metricUnit.NM ? "NM" : "m";
            // The radius carries its own line definition, separate from the feature's definition.
            radius = new XElement("radius", CreateElement("size", RadiusStr,12), CreateElement("r", dRadius),CreateLineDefElement(loxodrome));
        }


        /// <summary>
        /// Set the value for magnetic variation
        /// </summary>
        /// <param name="model"></param>
        /// <param name="time"></param>
        public void SetMagneticVariation(string model,DateTime time)
        {
            // The date is stored in UTC through DateInIso8601.
            magvar = new XElement("magvar", new XElement("definition", model),DateInIso8601(time));
        }


        /// <summary>
        /// Sets the astronomical properties of the point.
        /// Reductions are in north & east (lato-ortho)
        /// to south & west (lato-para) direction
        /// </summary>
        /// <param name="N"> The gedion height Geoid above Ellipsoid [meter].</param>
        /// <param name="H"> Height from zero refference to surface minus undulation [meter].</param>
        /// <param name="DefT"> The astronomical reduction [arc sec]</param>
        /// <param name="DefLat"> The north-south reduction [arc sec].</param>
        /// <param name="DefLon"> The east-west reduction [arc sec].</param>
        /// <param name="azi"> The azimuth difference between astronomical and geodetic [degrees, clockwise]</param>
        public void SetAstronomy(double N, double H, double DefT, double DefLat, double DefLon, double azi)
        {
            astroparams = new XElement("astronomy",
                                        new XElement("geoid","EGM96"),
                                        new XElement("height", 
                                            new XElement("N", N),
                                            new XElement("H", H)),
                                        new XElement("deflection",
                                            new XElement("total", DefT),
                                            new XElement("latitude",DefLat),
                                            new XElement("longitude",DefLon)),
                                        new XElement("DeltaAstroGeo",azi));          
        }


        /// <summary>
        /// Set clinatie model
        /// </summary>
        /// <param name="decl"></param>
        /// <param name="declRate"></param>
        /// <param name="incl"></param>
        /// <param name="inclRate"></param>
        /// <param name="tot"></param>
        /// <param name="totRate"></param>
        /// <param name="hor"></param>
        /// <param name="horRate"></param>
        /// <param name="X"></param>
        /// <param name="XRate"></param>
        /// <param name="Y"></param>
        /// <param name="YRate"></param>
        /// <param name="Z"></param>
        /// <param name="ZRate"></param>
        public void SetClinatie(double decl, double declRate, double incl, double inclRate, double tot, double totRate,
                                double hor, double horRate, double X, double XRate, double Y, double YRate, double Z, double ZRate)
        {
            clinatie = new XElement("clination",
                            new XElement("declination",decl),
                            new XElement("declinationRate", declRate),
                            new XElement("inclination", incl),
                            new XElement("inclinationRate", inclRate),
                            new XElement("horizontal", hor),
                            new XElement("horizontalRate", horRate),
                            new XElement("total", tot),
                            new XElement("totalRate", totRate),
                            new XElement("horizontal", hor),
                            new XElement("horizontalRate", horRate),
                            new XElement("X", X),
                            new XElement("XRate", XRate),
                            new XElement("Y", Y),
                            new XElement("YRate", YRate),
                            new XElement("Z", Z),
                            new XElement("ZRate", ZRate));
        }


        /// <summary>
        /// Set getijcorrectie
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="mllws"></param>
        /// <param name="lat18"></param>
        public void SetGetyCorrection(double lat, double mllws, double lat18)
        {
            getycor = new XElement("TideReduction",
                                    new XElement("LAT", lat),
                                    new XElement("MLLWS", mllws),
                                    new XElement("LAT18", lat18));
        }

        
        /// <summary>
        /// Set getijcorrectie lat18
        /// </summary>
        /// <param name="lat18"></param>
        public void SetLAT2018Correction(double[] lat18)
        {
            // lat18 needs at least three entries in the order G, E, S. This replaces anything set
            // by SetGetyCorrection, because both methods share one field.
            getycor = new XElement("TideReduction", 
                                   new XElement("LAT18G",lat18[0]), 
                                   new XElement("LAT18E", lat18[1]),
                                   new XElement("LAT18S",lat18[2]));
        }


        /// <summary>
        /// Set date and time
        /// </summary>
        /// <param name="Date"></param>
        public void SetDate(DateTime Date)
        {
            date = DateInIso8601(Date);
        }


        /// <summary>
        /// Set Military Grid Reference System code
        /// </summary>
        /// <param name="code"></param>
        /// <param name="precision"></param>
        /// <param name="zoneparams"></param>
        public void SetMgrs(string code, int precision, int[] zoneparams)
            {
                mgrs = new XElement ("MGRScode",
                                    new XElement("code",code),
                                    new XElement("precision", precision));
                // The zone parameters are only written when there are at least four entries, and
                // any entries beyond the fourth are ignored.
                if((zoneparams!=null) && (zoneparams.Length >= 4))
                {
                    XElement zpara = new XElement("zoneparams");
                    zpara.Add(new XElement ("zone",zoneparams[0]));
                    zpara.Add(new XElement ("CM",zoneparams[1]));
                    zpara.Add(new XElement ("hem",zoneparams[2]));
                    zpara.Add(new XElement ("zp4",zoneparams[3]));
                    mgrs.Add(zpara);               
                }
             }

 
        /// <summary>
        /// Set the azimuth, distance and height difference properties of the point.
        /// </summary>
        /// <param name="azimuthAB"> value of azimuth from A to B.</param>
        /// <param name="azimuthBA"> value of azimuth from B to A.</param>
        /// <param name="azimuthSize"> size of azimuth: deg, rad.</param>
        /// <param name="distance"> value of distance fro A to B.</param>
        /// <param name="distancesize"> size of distance: m, NM.</param>
        /// <param name="heightDif"> value of height difference from A to B.</param>
        /// <param name="template"> if template then elements with no value are included </param>
        public void SetAzimuthDistance( double azimuthAB,double azimuthBA, PcxFeature.metricUnit azimuthSize, 
                                        double distance, PcxFeature.metricUnit distancesize, double heightDif, bool template = false) 
        {
            // Any unit other than rad is labelled "deg".
            string azStr = azimuthSize == PcxFeature.metricUnit.rad ? "rad" : "deg";
            azidis = new XElement("AzimuthDistance");
            XElement azi = new XElement("Azimuth");
            // NaN means "no value". With template set, azimuthAB and distance are written even
            // when NaN, and the "F" format turns them into the text "NaN". azimuthBA and the
            // height difference are never forced.
            if((!Double.IsNaN(azimuthAB)) || template) 
                azi.Add(CreateElement("azimuthAB",azimuthAB));

            if (!Double.IsNaN(azimuthBA)) 
                azi.Add(CreateElement("azimuthBA",azimuthBA));

            // The size tag is only added when there is at least one value, and it goes in front of
            // the values. Groups without values are left out of AzimuthDistance entirely.
            if (azi.HasElements)
            {
                azi.AddFirst(new XElement("size", azStr));
                azidis.Add(azi);
            }
            XElement dis = new XElement("Distance");
            if((!Double.IsNaN(distance)) || template) 
                dis.Add(CreateElement("distance",distance));

            if (dis.HasElements)
            {
                // The unit is written using the enum member's name, without going through
                // coordSize.
                dis.AddFirst(new XElement("size", distancesize));
                azidis.Add(dis);
            }
            XElement heightDifferenz = new XElement("HeightDifference");
            if (!Double.IsNaN(heightDif))
            {
                heightDifferenz.Add(CreateElement("height", heightDif));
            }
            if (heightDifferenz.HasElements)
            {
                azidis.Add(heightDifferenz);
            }
        }


        /// <summary>
        /// Set "projectionparameters" header
        /// </summary>
        /// <param name="descriptor"> punt description.</param>
        public void SetProjectionDescription(string descriptor)
        {
            projparams = new XElement("ProjectionParameters",
                                new XElement("Projection", descriptor),
                                new XElement("parameters"));
        }


        /// <summary>
        /// Adds an element to the projection parameters.
        /// </summary>
        /// <param name="pars"> Projection parameters in XML</param>
        public void AddProjParameter(XElement pars)
        {
            // This overload appends to the ProjectionParameters root, not to the inner parameters
            // element.
            if (projparams != null) projparams.Add(pars);
        }

        /// <summary>
        /// Adds a numeric parameter to the projection parameters.
        /// </summary>
        /// <param name="parameterName"> name of the parameter</param>
        /// <param name="parameterValue"> value of the parameter</param>
        public void AddProjParameter(string parameterName, double parameterValue)
        {
            // Parameters are only recorded after SetProjectionDescription has created the
            // envelope. Before that, the call does nothing.
            if (projparams != null)
            {
                // parameterName must not be null. An empty name becomes "noname". Any other name
                // must be a valid XML name, or XElement throws. Repeated names are added as
                // separate elements.
                if (parameterName.Length == 0) parameterName = "noname";
                XElement elem = new XElement(parameterName, parameterValue);
                projparams.Element("parameters").Add(elem);
            }
        }

        /// <summary>
        /// Adds a unit parameter to the projection parameters.
        /// </summary>
        /// <param name="parameterName"> name of the parameter</param>
        /// <param name="parameterValue"> value of the parameter</param>
        public void AddProjParameter(string parameterName, PcxFeature.metricUnit parameterValue)
        {
            if (projparams != null)
            {
                if (parameterName.Length == 0) parameterName = "noname";
                XElement elem = new XElement(parameterName, parameterValue);
                projparams.Element("parameters").Add(elem);
            }
        }

        /// <summary>
        /// Adds a string parameter to the projection parameters.
        /// </summary>
        /// <param name="parameterName"> name of the parameter</param>
        /// <param name="parameterValue"> value of the parameter as a string</param>
        public void AddProjParameter(string parameterName, string parameterValue)
        {
            if (projparams != null)
            {
                if (parameterName.Length == 0) parameterName = "noname";
                XElement elem = new XElement(parameterName, parameterValue);
                projparams.Element("parameters").Add(elem);
            }
        }


        /// <summary>
        /// Sets the CRS and Datum description of the geotransparentie.
        /// </summary>
        public void SetCRS(string projection, string datumInXml, string comment)
        {
            crs = new XElement("projection");
            crs.Add(CreateElement("Proj4Comment", comment));
            crs.Add(CreateElement("Proj4type", projection));
            // "no_defs" is a placeholder that AddCRSParameters swaps out.
            crs.Add(CreateElement("Proj4params", "no_defs"));
            // If datumInXml is not well-formed XML, or is null, the datum is left out and no error
            // reaches the caller.
            try
            {
                XElement paraDatum = XElement.Parse(datumInXml);
                crs.Add(paraDatum);
            }
            catch
            {
                ;
            }
        }


 
        /// <summary>
        /// New CRS parameter set is replacing the default parameter set in th CRS envelope
        /// </summary>
        public void AddCRSParameters(XElement pars)
        {
            // The element is found by the name Proj4params. If pars has a different name, a later
            // call finds nothing to replace, and Element returns null.
            if (crs != null)
                crs.Element("Proj4params").ReplaceWith(pars);
        }


        /// <summary>
        /// New FAE parameter set is replacing the default parameter set in th FAE envelope
        /// </summary>
        public void AddFAEParameters(XElement pars)
        {
            // The same replacement rule as for the CRS envelope applies to the FAE envelope.
            if (fae != null)
                fae.Element("Proj4params").ReplaceWith(pars);
        }

        /// <summary>
        /// Get a copy of the CRS descriptor
        /// </summary>
        /// <returns> XML-string </returns> 
        public string getProjection()
        {
            // An empty string means SetCRS has not been called.
            if(crs !=null)
                return crs.ToString();
            else
                return String.Empty;
        }


//==============================================================
        XElement CreateGeopoint(double[] coord, string elementName, PcxFeature.metricUnit soc)
        {
            XElement geoPoint = new XElement(elementName, new XElement("size", coordSize(soc)));
            XElement geoCoord = new XElement("coordinate");
            // The input order is [lon, lat, hgt], but latitude is written first. At least three
            // elements are required.
            geoCoord.Add(CreateElement("lat", coord[1]));
            geoCoord.Add(CreateElement("lon", coord[0]));
            geoCoord.Add(CreateElement("hgt", coord[2]));

            geoPoint.Add(geoCoord);
            return geoPoint;
        }

        XElement CreateUtmpoint(double[] coord, string elementName, PcxFeature.metricUnit soc, bool utmH = false)
        {
            XElement utmPoint = new XElement(elementName, new XElement("size", coordSize(soc)));
            XElement utmCoord = new XElement("coordinate");
            utmCoord.Add(CreateElement("eas", coord[0]));
            utmCoord.Add(CreateElement("nor", coord[1]));
            // A four-element array is read as [easting, northing, central meridian, hemisphere
            // flag]. Otherwise the third element is the hemisphere flag, or the MSL height when
            // utmH is set. The flag maps 0.0 to "N" and any other value to "S". At least three
            // elements are required.
            if (coord.Length == 4)
            {
                utmCoord.Add(CreateElement("cm", coord[2]));
                utmCoord.Add(CreateElement("hem", coord[3] == 0.0 ? "N" : "S"));
            }
            else
            {
                if (!utmH)
                    utmCoord.Add(CreateElement("hem", coord[2] == 0.0 ? "N" : "S"));
                else
                    utmCoord.Add(CreateElement("msl", coord[2]));
            }
            utmPoint.Add(utmCoord);
            return utmPoint;
        }

        XElement Createxyzpoint(double[] coord, string elementName, PcxFeature.metricUnit soc)
        {
            XElement xyzPoint = new XElement(elementName, new XElement("size", coordSize(soc)));
            XElement xyzCoord = new XElement("coordinate");
            xyzCoord.Add(CreateElement("X", coord[0]));
            xyzCoord.Add(CreateElement("Y", coord[1]));
            xyzCoord.Add(CreateElement("Z", coord[2]));

            xyzPoint.Add(xyzCoord);
            return xyzPoint;
        }

        XElement CreateRDpoint(double[] coord, string elementName, PcxFeature.metricUnit soc)
        {
            XElement rdPoint = new XElement(elementName, new XElement("size", coordSize(soc)));
            XElement rdCoord = new XElement("coordinate");
            // RD values are written with 4 decimals instead of 12.
            rdCoord.Add(CreateElement("X", coord[0],4));
            rdCoord.Add(CreateElement("Y", coord[1],4));
            rdCoord.Add(CreateElement("Z", coord[2],4));
            // Length 3 gives X, Y, Z only. A fourth value on its own is ignored. Length 5 adds the
            // NAP and MSL heights, and length 6 also adds the status.
            if (coord.Length == 5)
            {
                rdCoord.Add(CreateElement("NAPHeight", coord[3], 4));
                rdCoord.Add(CreateElement("MSLHeight", coord[4], 4));
            }
            if (coord.Length == 6)
            {
                rdCoord.Add(CreateElement("NAPHeight", coord[3], 4));
                rdCoord.Add(CreateElement("MSLHeight", coord[4], 4));
                rdCoord.Add(CreateElement("status", coord[5]));
            }
            rdPoint.Add(rdCoord);
            return rdPoint;
        }

        XElement CreateEcefpoint(double[] coord, string elementName, PcxFeature.metricUnit soc)
        {
            XElement ecefPoint = new XElement(elementName, new XElement("size", coordSize(soc)));
            XElement ecefCoord = new XElement("coordinate");
            // Length 3 writes zero velocities and length 6 writes the given velocities. Any other
            // length leaves the coordinate element empty.
            if (coord.Length == 3)
            {
                ecefCoord.Add(CreateElement("X", coord[0]));
                ecefCoord.Add(CreateElement("Y", coord[1]));
                ecefCoord.Add(CreateElement("Z", coord[2]));
                ecefCoord.Add(CreateElement("vX", 0.0));
                ecefCoord.Add(CreateElement("vY", 0.0));
                ecefCoord.Add(CreateElement("vZ", 0.0));
            }
            else if (coord.Length == 6)
            {
                ecefCoord.Add(CreateElement("X", coord[0]));
                ecefCoord.Add(CreateElement("Y", coord[1]));
                ecefCoord.Add(CreateElement("Z", coord[2]));
                ecefCoord.Add(CreateElement("vX", coord[3]));
                ecefCoord.Add(CreateElement("vY", coord[4]));
                ecefCoord.Add(CreateElement("vZ", coord[5]));
            }

            ecefPoint.Add(ecefCoord);
            return ecefPoint;
        }

        XElement CreateAreaSize(PcxFeature.metricUnit sizeunit, double area)
        {
            XElement size = new XElement("size", coordSize(sizeunit));
            XElement areaSize = new XElement("AreaSize", size);
            areaSize.Add(CreateElement("area", area));

            return areaSize;
        }


        string coordSize(PcxFeature.metricUnit soc)
        {
            // A unit not listed here gives an empty size text.
            string unitName = string.Empty;
            switch (soc)
            {
                case PcxFeature.metricUnit.deg:
                    unitName = "deg";
                    break;

                case PcxFeature.metricUnit.m:
                    unitName = "m";
                    break;

                case PcxFeature.metricUnit.NM:
                    unitName = "NM";
                    break;

                case PcxFeature.metricUnit.rad:
                    unitName = "rad";
                    break;
                case PcxFeature.metricUnit.km2:
                    unitName = "km2";
                    break;
                    
            }
            
            return unitName;
        }

        XElement FeatType(string geom)
        {
            XElement FeatTypeAttributes = new XElement("featuretype");
            FeatTypeAttributes.Add(new XElement("geometric", geom));
            // A special type not listed here adds no specialize element.
            switch (FeatureSpecial)
            {
                case PcxFeature.SpecialType.geo:
                    FeatTypeAttributes.Add(new XElement("specialize", "geo"));
                    break;

                case PcxFeature.SpecialType.utm:
                    FeatTypeAttributes.Add(new XElement("specialize", "utm"));
                    break;

                case PcxFeature.SpecialType.gktm:
                    FeatTypeAttributes.Add(new XElement("specialize", "gktm"));
                    break;

                case PcxFeature.SpecialType.xyz:
                    FeatTypeAttributes.Add(new XElement("specialize", "xyz"));
                    break;

                case PcxFeature.SpecialType.rdnap:
                    FeatTypeAttributes.Add(new XElement("specialize", "rdnap"));
                    break;

                case PcxFeature.SpecialType.definition:
                    FeatTypeAttributes.Add(new XElement("specialize", "definition"));
                    break;
                    
                case PcxFeature.SpecialType.ecef:
                    FeatTypeAttributes.Add(new XElement("specialize", "ecef"));
                    break;
            }
            return FeatTypeAttributes;
        }
        
        XElement lineDef(bool loxodrome)
        {
            string definition = loxodrome ? "loxodrome" : "geodetic";
            return CreateElement("definition", definition);
        }


        XElement CreateLineDefElement(bool loxodrome)
        {
            return CreateElement("definition", loxodrome ? "loxodrome" : "geodetic");
        }


        /// <summary>
        /// Doubles use the "F" format with a fixed "." separator, so the output does not depend on
        /// the current culture. For example, 1.5 gives "1.500000000000" with the default 12
        /// decimals and "1.5000" with 4. A null value gives an empty element. Any type not listed
        /// here (float, decimal, enums, DateTime) returns null, and XElement.Add ignores null, so
        /// that child is left out without any error.
        /// </summary>
        XElement CreateElement(string ElementName, object value, int nrDeci = 12)
        {
        NumberFormatInfo nfCustom= new NumberFormatInfo();
            nfCustom.NumberDecimalSeparator = ".";
            nfCustom.NumberDecimalDigits = nrDeci;
            string sFormatString = "F";

            if (value == null) return new XElement(ElementName);
            if (value.GetType() == typeof(System.Double))
                return new XElement(ElementName, ((double)value).ToString(sFormatString, nfCustom));
            if (value.GetType() == typeof(System.Int16))
                return new XElement(ElementName, ((short)value).ToString());
            if (value.GetType() == typeof(System.Int32))
                return new XElement(ElementName, ((int)value).ToString());
            if (value.GetType() == typeof(System.Int64))
                return new XElement(ElementName, ((long)value).ToString());
            if (value.GetType() == typeof(System.Boolean))
                return new XElement(ElementName, ((bool)value).ToString());
            if (value.GetType() == typeof(System.String))
                return new XElement(ElementName, (string)value);

            return null;

        }


        XElement DateInIso8601(DateTime DT)
        {
            XName Element = "date";
            DateTime converted = Convert.ToDateTime(DT);
            // An Unspecified kind is treated as local time before conversion. The output has whole
            // seconds only, with a literal "T" and "Z".
            converted = converted.ToUniversalTime();
            return new XElement(Element, converted.ToString("yyyy-MM-ddTHH:mm:ssZ"));
        }
    }
}
