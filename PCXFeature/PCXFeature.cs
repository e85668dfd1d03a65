using System;
using System.Linq;
using System.Xml.Linq;

namespace PCXFeature
{
    /// <summary>
    /// The PCXFeature library is a C# wrapper around the PCT-Feature .dll which defines the .pcx data format.
    /// <para>This wrapper allows you to use the .pcx data format directly from your .Net application.</para>
    /// </summary>
    public class PcxFeature
    {
        public readonly string plcFeautureID;
        public Feature plcFeature { get; set; }

        private FeatureType geometric;
        private bool CartesianCoordinateSystemXYZ;
        private bool LineDefinitionWithAzDist = false;

        public bool CartesianXYZ
        {
            set
            {
                CartesianCoordinateSystemXYZ = value;
            }

            get
            {
                return CartesianCoordinateSystemXYZ;
            }
        }


        #region constructors

        /// <summary>
        /// Constructor for the Geodetic system. But since there are more geodetic systems the constructor has to be called more than once.
        /// </summary>
        /// <param name="tts">
        /// <para>select from SpecialType:</para>
        /// <para>Geodetic geographic coordinates are selected with tts=geo.</para>
        /// <para>For the Dutch RD coordinate system tts=rdnap.</para>
        /// <para>The UTM-system is defined with tts=utm.</para>
        /// <para>The ETRF2000 cartesian frame is selected with tts=xyz.</para>
        /// <para>The ecef specifies another cartesian frame.</para>
        /// </param>
        public PcxFeature(SpecialType tts)
        {
            this.plcFeature = new Feature(tts);
        }

        /// <summary>
        /// Constructor for a geometric feature. But since there are more geodetic systems the constructor has to be called more than once here
        /// also.
        /// </summary>
        /// <param name="ttc">
        /// <para>The geometric feature type.</para>
        /// </param>
        /// <param name="tts">
        /// <para>select from SpecialType:</para>
        /// <para>Geodetic geographic coordinates are selected with tts=geo.</para>
        /// <para>For the Dutch RD coordinate system tts=rdnap.</para>
        /// <para>The UTM-system is defined with tts=utm.</para>
        /// <para>The ETRF2000 cartesian frame is selected with tts=xyz.</para>
        /// <para>The ecef specifies another cartesian frame.</para>
        /// </param>
        public PcxFeature(FeatureType ttc, SpecialType tts)
        {
            this.plcFeature = new Feature(tts);
            this.geometric = ttc;
        }

        #endregion


        #region Create pointfeature

        /// <summary>
        /// Geometric feature "Point" and coordinate system can contain following attribute indication: -none,  indication: "gewoon", "Niet gebruiken",
        /// "Mogelijk onbestudeerd", "Onbestudeerd en gemerkt".
        /// </summary>
        /// <param name="point">
        /// <para>The point array is the double-value of the coordinates. The number of decimals is mostly 8 (angles) or 3 (rest).
        /// There are not more than 3 values in the array. </para>
        /// </param>
        /// <param name="soc">
        /// Gives the angular unit of the point. Allowed metrics are: "deg"-degree, "m"-metre.
        /// </param>
        /// <param name="utmH">
        /// Defines forced the zonebesning of the UTM-system. Select "true" for forcing the zone of the north of the Netherlands, otherwise it selects
        /// the zone of "Amersfoort".
        /// </param>
        public void CreatePointFeature(Double[] point, metricUnit soc, bool utmH = false)
        {
            geometric = FeatureType.point;
            switch (plcFeature.FeatureSpecial)
            {
                case SpecialType.geo:
                    this.plcFeature.SetGeoPointA(point, soc);
                    break;
                case SpecialType.rdnap:
                    this.plcFeature.SetRDPointA(point, soc);
                    break;
                case SpecialType.utm:
                case SpecialType.gktm:
                    this.plcFeature.SetUTMPointA(point, soc, utmH);
                    break;
                case SpecialType.ecef:
                    this.plcFeature.SetECEFPointA(point, soc);
                    break;
                case SpecialType.xyz:
                    this.plcFeature.SetXYZPointA(point, soc);
                    break;
                default:
                    break;
            }
        }


        #endregion


        #region Create LineFeature

        /// <summary>
        /// To define a geometric object line that is constructed from point A to point B. The number of decimals is mostly 8 (angles) or 3
        /// (rest).
        /// </summary>
        /// <param name="pointA">
        /// The geometric point A is the first point of the line.
        /// For the possible ways how to use the object line, see the section Ways to use objects.
        /// </param>
        /// <param name="pointB">
        /// Geometric point B is the second point of the line. The number of decimals is mostly 8 (angles) or 3 (rest).
        /// The indication has to follow the given rules at Attributes of objects.
        /// For the possible ways how to use the object line, see the section Ways to use objects.
        /// </param>
        /// <param name="loxodrome">
        /// Defining the loxodrome. A "true"-value defines a loxodrome , in case of a "false" the definition will be a
        /// geodetic line (midordinate).
        /// Can only be used in case of Special-type "geo".
        /// </param>
        public void CreateLineFeature(Double[] pointA, Double[] pointB, metricUnit soc, bool loxodrome)
        {
            this.geometric = FeatureType.line;
            switch (plcFeature.FeatureSpecial)
            {
                case SpecialType.geo:
                    plcFeature.SetGeoPointA(pointA, soc);
                    plcFeature.SetGeoPointB(pointB, soc);
                    break;
                case SpecialType.rdnap:
                    plcFeature.SetRDPointA(pointA, soc);
                    plcFeature.SetRDPointB(pointB, soc);
                    break;
                case SpecialType.utm:
                case SpecialType.gktm:
                    plcFeature.SetUTMPointA(pointA, soc);
                    plcFeature.SetUTMPointB(pointB, soc);
                    break;
                case SpecialType.ecef:
                    plcFeature.SetECEFPointA(pointA, soc);
                    plcFeature.SetECEFPointB(pointB, soc);
                    break;
                case SpecialType.xyz:
                    plcFeature.SetXYZPointA(pointA, soc);
                    plcFeature.SetXYZPointB(pointB, soc);
                    break;
                default:
                    break;
            }
            plcFeature.SetLineDefinition(loxodrome);
            LineDefinitionWithAzDist = false;
        }

        /// <summary>
        /// To define a geometric object line that is constructed from point A to point B whereby the line is designated by a starting point with a
        /// direction (azimuth) and distance.
        /// </summary>
        /// <param name="pointA">
        /// The geometric point A is the starting point of the line.
        /// </param>
        /// <param name="azimuth">
        /// Gives the azimuth in degrees between point A and the end-point of the line (B).
        /// </param>
        /// <param name="azimuthB">
        /// Gives the azimuth in degrees between the end-point of the line (B) and point A.
        /// </param>
        /// <param name="soa">
        /// Describes the metric unit of the following angular information.
        /// </param>
        /// <param name="distance">
        /// Gives the amount for the length (km) of the line.
        /// </param>
        /// <param name="sod">
        /// Describes the metric unit of the following distance information.
        /// </param>
        /// <param name="loxodrome">
        /// Defining the loxodrome. A "true"-value defines a loxodrome , in case of a "false" the definition will be a
        /// geodetic line (midordinate).
        /// Can only be used in case of Special-type "geo".
        /// </param>
        /// <param name="template">
        /// Defines the template properties being governed in this object, attention: not back-calculating azimuth from coordinates.
        /// </param>
        public void CreateLineFeature(Double[] pointA, Double azimuth, Double azimuthB, metricUnit soa, Double distance, metricUnit sod, bool loxodrome, bool template = false)
        {
            this.geometric = FeatureType.line;
            switch (plcFeature.FeatureSpecial)
            {
                case SpecialType.geo:
                    plcFeature.SetGeoPointA(pointA, soa);
                    break;
                case SpecialType.rdnap:
                    plcFeature.SetRDPointA(pointA, soa);
                    break;
                case SpecialType.utm:
                case SpecialType.gktm:
                    plcFeature.SetUTMPointA(pointA, soa);
                    break;
                case SpecialType.ecef:
                    plcFeature.SetECEFPointA(pointA, soa);
                    break;
                case SpecialType.xyz:
                    plcFeature.SetXYZPointA(pointA, soa);
                    break;
                default:
                    break;
            }
            plcFeature.SetAzimuthDistance(azimuth, azimuthB, soa, distance, sod, double.NaN, template);
            plcFeature.SetLineDefinition(loxodrome);
            LineDefinitionWithAzDist = true;
        }

        /// <summary>
        /// To define a geometric object line that is met in order to create with this an relativeArea object.
        /// </summary>
        /// <param name="loxodrome">
        /// Defining the loxodrome. A "true"-value defines a loxodrome , in case of a "false" the definition will be a
        /// geodetic line (midordinate).
        /// Can only be used in case of Special-type "geo".
        /// </param>
        public void CreateLineDefinition(bool loxodrome)
        {
            this.geometric = FeatureType.line;
            plcFeature.SetLineDefinition(loxodrome);
        }

        #endregion


        #region Create CircleFeature

        /// <summary>
        /// The object defines a relativeCircle as a geometric object. Defining the circle is done using a geometrical point  and a range.
        /// </summary>
        /// <param name="pointC">
        /// The geometric point C is the central point of the circle.
        /// The indication has to follow the given rules at Attributes of objects.
        /// </param>
        /// <param name="soc">
        /// Describes the metric unit of the pointC.
        /// </param>
        /// <param name="radius">
        /// Gives the amount for the length (meters) of the radius of the circle.
        /// </param>
        /// <param name="sor">
        /// Describes the metric unit of the radius.
        /// </param>
        /// <param name="loxodrome">
        /// Defining the loxodrome. A "true"-value defines a loxodrome , in case of a "false" the definition will be a
        /// geodetic circle.
        /// The set point below is attended as a reference-point of a geodetic circle. Can only be used in case of Special-type "geo".
        /// </param>
        public void CreateCircle(Double[] pointC, metricUnit soc, Double radius, metricUnit sor, bool loxodrome)
        {
            this.geometric = FeatureType.circle;
            switch (plcFeature.FeatureSpecial)
            {
                case SpecialType.geo:
                    plcFeature.SetGeoPointA(pointC, soc);
                    break;
                case SpecialType.rdnap:
                    plcFeature.SetRDPointA(pointC, soc);
                    break;
                case SpecialType.utm:
                case SpecialType.gktm:
                    plcFeature.SetUTMPointA(pointC, soc);
                    break;
                case SpecialType.ecef:
                    plcFeature.SetECEFPointA(pointC, soc);
                    break;
                case SpecialType.xyz:
                    plcFeature.SetXYZPointA(pointC, soc);
                    break;
                default:
                    break;
            }
            plcFeature.SetRadius(radius, sor, loxodrome);
        }

        #endregion


        #region Create AzimuthDistanceFeature

        /// <summary>
        /// The object defines a azimuth and distance as a geometric object. Defining the azimuth and distance is
        /// done using two points on the surface of the reference surface. Both points together are a line.
        /// </summary>
        /// <param name="Azimuth">
        /// Gives the azimuth in degrees between point A and the end-point of the line (B).
        /// </param>
        /// <param name="azimuthB">
        /// Gives the azimuth in degrees between the end-point of the line (B) and point A.
        /// </param>
        /// <param name="soab">
        /// Describes the metric unit of the following angular information.
        /// </param>
        /// <param name="distance">
        /// Gives the amount for the length (km) of the line.
        /// </param>
        /// <param name="sod">
        /// Describes the metric unit of the following distance information.
        /// </param>
        public void CreateAzimuthDistance(Double Azimuth, Double azimuthB, metricUnit soab, Double distance, metricUnit sod, Double HeightDif = Double.NaN)
        {
            this.geometric = FeatureType.azdis;
            plcFeature.SetAzimuthDistance(Azimuth, azimuthB, soab, distance, sod, HeightDif, false);
        }

        #endregion


        #region Create AstroService

        /// <summary>
        /// Create object "Astro".
        /// </summary>
        /// <param name="pointA">
        /// Position in Lat-Lon for a test point
        /// </param>
        /// <param name="N">
        /// Geoid undulation form EGM96 for determination of N(ast) and N(geo).
        /// </param>
        /// <param name="H">
        ///Astronomical height of the "geoid" for this definition, typically not (yet) filled
        ///</param>
        /// <param name="DefT">
        ///Time an date of the determination of the astronical height, typically not (yet) filled
        ///</param>
        /// <param name="DefLat">
        ///GPS latitude of the determination of the astronical height, typically not (yet) filled
        ///</param>
        /// <param name="DefLon">
        ///GPS longitude of the determination of the astronical height, typically not (yet) filled
        ///</param>
        /// <param name="azi">
        ///Azimuth to celestial North in "mils" instead of in degrees
        ///</param>
        public void CreateGeoidAstro(Double[] pointA, Double N, Double H, Double DefT, Double DefLat, Double DefLon, Double azi)
        {
            this.geometric = FeatureType.astro;
            this.plcFeature.SetGeoPointA(pointA, metricUnit.deg);
            plcFeature.SetAstronomy(N, H, DefT, DefLat, DefLon, azi);
        }

        #endregion


        #region Create MagneticVariationFeature


        /// <summary>
        /// The object defines a magnetic variation (clinatie). Defining the magnetic variation is done using
        /// current Epoch in use, the values come from the National Centers for Environmental Information.
        /// </summary>
        /// <param name="modelname">
        /// The modelname is the name of the World Magnetic Model that is used by the National
        /// Centers for Environmental Information (NCEI) to describe the magnetic variation.
        /// The current name is 'WMM-2015'. The PCT-WMM function uses the WMM.COF magnetic model
        /// coefficients file to calculate the magnetic declination.
        /// There are specific rules for the modelname the describe the variation described below.
        /// </param>
        /// <param name="TimePoint">
        /// The TimePoint is a representation for TimePoint or Epoch that is used for the magnetic variation or clinatie.
        /// It is the timepoint where the calculation is calculated with it corresponding model.
        /// </param>
        /// <param name="decl">
        /// Gives the declination at an specific TimePoint using the model.
        /// </param>
        /// <param name="declRate">
        /// Gives the rate of change of the value declination at an specific TimePoint using the model.
        /// </param>
        /// <param name="incl">
        /// Gives the inclination at an specific TimePoint using the model.
        /// </param>
        /// <param name="inclRate">
        /// Gives the rate of change of the value inclination at an specific TimePoint using the model.
        /// </param>
        /// <param name="tot">
        /// Gives the Totel-intensity at an specific TimePoint using the model.
        /// </param>
        /// <param name="totRate">
        /// Gives the rate of change of the value Totel-intensity at an specific TimePoint using the model.
        /// </param>
        /// <param name="hor">
        /// Gives the horizontal-intensity at an specific TimePoint using the model.
        /// </param>
        /// <param name="horRate">
        /// Gives the rate of change of how the value horizontal-intensity change at an specific TimePoint using the model.
        /// </param>
        /// <param name="X">
        /// Gives the North component point X at an specific TimePoint using the model.
        /// </param>
        /// <param name="XRate">
        /// Gives the rate of change of the value North component point X at an specific TimePoint using the model.
        /// </param>
        /// <param name="Y">
        /// Gives the East component point Y at an specific TimePoint using the model.
        /// </param>
        /// <param name="YRate">
        /// Gives the rate of change of the value East component point Y at an specific TimePoint using the model.
        /// </param>
        /// <param name="Z">
        /// Gives the in-the-nadir-direction pointing Z at an specific TimePoint using the model.
        /// </param>
        /// <param name="ZRate">
        /// Gives the rate of change of the value in-the-nadir-direction pointing Z at an specific TimePoint using the model.
        /// </param>
        public void CreateMagneticVariation(string modelname, DateTime TimePoint, double decl, double declRate, double incl, double inclRate, double tot, double totRate, double hor, double horRate, double X, double XRate, double Y, double YRate, double Z, double ZRate)
        {
            this.geometric = FeatureType.magvar;
            plcFeature.SetMagneticVariation(modelname, TimePoint);
            plcFeature.SetClinatie(decl, declRate, incl, inclRate, tot, totRate, hor, horRate, X, XRate, Y, YRate, Z, ZRate);

        }
        #endregion


        #region Create GetyCorrectionFeature

        /// <summary>
        /// The object defines the gety-sea-level-correction. The gravitational potential above MLLWS.
        /// </summary>
        /// <param name="LAT">
        /// gravitational potentia...
        /// </param>
        /// <param name="MLLWS">
        /// gravitational potentia...
        /// </param>
        /// <param name="LAT2018">
        /// gravitational potentia...
        /// </param>
        public void CreateGetyCorrection(double LAT, double MLLWS, double LAT2018)
        {
            this.geometric = FeatureType.gety;
            plcFeature.SetGetyCorrection(LAT, MLLWS, LAT2018);
        }


        #endregion


        public void CreateLAT2018(double[] LAT2018)
        {
            this.geometric = FeatureType.gety;
            plcFeature.SetLAT2018Correction(LAT2018);
        }


        public void CreateDateFeature(DateTime Date)
        {
            this.geometric = FeatureType.date;
            plcFeature.SetDate(Date);
        }

        public void CreateMgrsCode(string Code, int precision, int[] zoneparams = null)
        {
            this.geometric = FeatureType.mgrs;
            this.plcFeature.SetMgrs(Code, precision, zoneparams);
        }

        #region create Projection

        /// <summary>
        /// Create a new CoordinateReferenceSystem with given projection
        /// </summary>
        /// <param name="projection">
        /// The projection to be set on the CRS
        /// </param>
        /// <param name="datumInXml">
        /// The datum specified in PCXML
        /// </param>
        public void CreateCoordinateReferenceSystem(string projection, string datumInXml, string comment = "PCTrans")
        {
            geometric = FeatureType.crs;
            plcFeature.SetCRS(projection, datumInXml, comment);
        }

        /// <summary>
        /// create new ProjectionParameters wiht given description
        /// </summary>
        /// <param name="Projdescription">
        /// The description of the ProjectionParameters
        /// </param>
        public void CreateProjectionParameters(string Projdescription)
        {
            geometric = FeatureType.projectionparameters;
            plcFeature.SetProjectionDescription(Projdescription);
        }

        #endregion


        #region CreateAreaSize

        public void AddAreaSize(metricUnit mu, double area)
        {
            if (geometric == FeatureType.polygon)
            {
                plcFeature.SetAreaSize(mu, area);
            }
        }

        #endregion


        #region CreateProjectionParameters

        public void CreateMGRSCodeStringAttributes(string Projdescription)
        {
            geometric = FeatureType.projectionparameters;
            plcFeature.SetProjectionDescription(Projdescription);
        }

        public void AddProjParameter(String parameterName, double parameterValue1)
        {
            if (geometric == FeatureType.projectionparameters)
            {
                plcFeature.AddProjParameter(parameterName, parameterValue1);
            }
        }

        public void AddProjParameter(String parameterName, metricUnit mu)
        {
            if (this.geometric == FeatureType.projectionparameters)
            {
                plcFeature.AddProjParameter(parameterName, mu);
            }
        }

        public void AddProjParameter(String parameterName, String attribute)
        {
            if (geometric == FeatureType.projectionparameters)
            {
                plcFeature.AddProjParameter(parameterName, attribute);
            }
        }


        public void AddProjParameter(XElement Proj4Params)
        {
            if (geometric == FeatureType.projectionparameters)
            {
                plcFeature.AddProjParameter(Proj4Params);
            }
        }


        public void AddProj4ParamsToCRS(XElement Proj4CRSparams)
        {
            if (geometric == FeatureType.crs)
            {
                plcFeature.AddCRSParameters(Proj4CRSparams);
            }
        }
        #endregion




        /// <summary>
        /// Call this from TransformPCF to process featureIs object that is declared FrameAndEpoch
        /// </summary>
        /// <param name="FE">XML Element defining required Frame and Epoch</param>
        public void AddFrameAndEpoch(XElement FE)
        {
            if (this.geometric == FeatureType.fae)
            {
                plcFeature.AddFAEParameters(FE);
            }
        }
        #region Render feature

        /// <summary>
        /// Calls the render() method of the PlcFeature library, returning the object and attributes in XML in the .pcx format.
        /// </summary>
        /// <returns>
        /// Returns the created XML element of the .pcx format containing your coordinates and metrics.
        /// </returns>
        public XElement Feature()
        {
            XElement xml = new XElement("feature");
            this.plcFeature.render(this.geometric, this.LineDefinitionWithAzDist, xml);
            return xml;
        }
        #endregion


        #region Getters

        /// <summary>
        /// Get the FeatureType
        /// </summary>
        public string GetFeatureType()
        {
            return this.geometric.ToString();
        }

        /// <summary>
        /// Get the SpecialType
        /// </summary>
        public string GetFeatureSpecial()
        {
            return this.plcFeature.FeatureSpecial.ToString();
        }

        /// <summary>
        /// Get the used projection on this CRS. But only if this plcFeature is 
        /// a CRS.
        /// </summary>
        public string GetProjection()
        {
            string projectionName = string.Empty;
            if(this.geometric == FeatureType.crs)
            {
                projectionName = this.plcFeature.getProjection();
            }

            return projectionName;
        }

        #endregion

        #region enumerations

        /// <summary>
        /// SpecialType gives the geometric system in space.
        /// <para>The "na"-indication is intended to describe for the
        /// time to come objects for ellipsoids and/or other lineair measurements through the
        /// atmosphere.</para>
        /// </summary>
        public enum SpecialType
        {
            geo,
            utm,
            xyz,
            rdnap,
            definition,
            ecef,
            na,
            gktm
        }

        /// <summary>
        /// FeatureType describes the planar objects with the neater area. Shapes the object can be are for example: a triangle, square, circle
        /// or a random polygon.
        /// </summary>
        public enum FeatureType
        {
            point,
            line,
            circle,
            crs,
            azdis,
            magvar,
            polygon,
            projectionparameters,
            astro,
            gety,
            date,
            mgrs,
            fae
        }

        public enum metricUnit
        {
            deg, 
            rad,  
            m, 
            NM, 
            km2
        }

        /// <summary>
        /// LineType names the kind of line between two points, as the line-type panels show it.
        /// </summary>
        public enum LineType
        {
            Geodetic,
            Loxodrome
        }

        #endregion
    }

}
