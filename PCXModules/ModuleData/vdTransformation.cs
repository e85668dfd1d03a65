/*
 * Holds the input and result of a coordinate transformation so they can be kept and written out
 * later. It stores one source and one destination point for each of three coordinate kinds (XYZ,
 * UTM and RD), the projection parameter sets, and two MC/SF value pairs. The constructor creates
 * the point and MC/SF objects, sets the MC/SF values to NaN, and then calls SetSelfies to fill in
 * defaults. Array properties pack point fields into double arrays and unpack them using layouts
 * that depend on the array length, while the object properties swap whole instances. The
 * ParamsForCRS methods turn projection parameters into either an XElement tree or an array of
 * "key, value" strings with the same keys.
 */
using System;
using PCXUserControls;

using System.Xml.Linq;

namespace PCXModules.ModuleData
{
    public class vdTransformation
    {
		// Values temporarilly saved after performing a transformation in 
		// the transformation modules in order to be saved in the WMMS generation

        private PCXUserControls.XYZCoordinate SrcXYZPoint;
        /// <summary>
        /// Each source/destination pair is written by the array setters, by the object setters that
        /// replace the whole instance, and by SetSelfies and the Clean methods.
        /// </summary>
        private PCXUserControls.XYZCoordinate DstXYZPoint;
        private PCXUserControls.RDCoordinate SrcRDPoint;
        private PCXUserControls.RDCoordinate DstRDPoint;
        private PCXUserControls.UTMCoordinate SrcUTMPoint;
        private PCXUserControls.UTMCoordinate DstUTMPoint;

        /// <summary>
        /// There is one shared Lambert set and one shared Mercator set, but UTM keeps separate
        /// source and destination sets, so the two sides can use different central meridians.
        /// </summary>
        private PCXUserControls.LambertDO LambertProjectionInfo;
        private PCXUserControls.MercatorDO MercatorProjectionInfo;
        private PCXUserControls.UTMDO UTMSrcProjectionInfo;
        private PCXUserControls.UTMDO UTMDstProjectionInfo;

        /// <summary>
        /// Both pairs are set to NaN in the constructor, and SetSelfies does not touch them
        /// afterwards.
        /// </summary>
        private PCXUserControls.MCSFPanelDO MCSFInfo1;
        private PCXUserControls.MCSFPanelDO MCSFInfo2;

		/// <summary>
		/// The point and MC/SF objects are created before anything writes into them. SetSelfies and
		/// the MC/SF clean methods assign fields on these objects, so they must run after the
		/// objects exist.
		/// </summary>
		public vdTransformation(bool useSelfies)
		{
			this.SrcUTMPoint = new PCXUserControls.UTMCoordinate();
			this.DstUTMPoint = new PCXUserControls.UTMCoordinate();
			this.SrcXYZPoint = new PCXUserControls.XYZCoordinate();
			this.DstXYZPoint = new PCXUserControls.XYZCoordinate();
			this.SrcRDPoint = new PCXUserControls.RDCoordinate();
			this.DstRDPoint = new PCXUserControls.RDCoordinate();

			// Each clean call comes right after its own object is created, because the clean
			// method writes straight into that instance.
			this.MCSFInfo1 = new PCXUserControls.MCSFPanelDO();
			this.MCSFInfo1ValuesClean();
			this.MCSFInfo2 = new PCXUserControls.MCSFPanelDO();
			this.MCSFInfo2ValuesClean();

			// The projection parameter sets are created only inside SetSelfies, so this call is
			// what gives the Lambert, Mercator and UTM properties their starting values.
			SetSelfies();
		}

        /// <summary>
        /// Resets every point and projection set to its default. Source coordinates become 0.0 and
        /// destination coordinates become NaN, the same value the Clean methods write. A
        /// destination therefore reads as empty until a transformation stores a result in it.
        /// Calling this again later throws away any parameter objects that were assigned through
        /// the properties.
        /// </summary>
        public void SetSelfies()
        {
			//
			//	XYZ values
			//
			this.SrcXYZPoint.X = 0.0;					// initialization motivted by WMMS generation
			this.SrcXYZPoint.Y = 0.0;					// initialization motivted by WMMS generation
            this.SrcXYZPoint.Z = 0.0;					// initialization motivted by WMMS generation
			// The datum is one string of three parts separated by semicolons. Source and
			// destination get the same string, so both sides start in the same datum.
			this.SrcXYZPoint.XYZDatum = "WGS84;WGS84;World";

			this.DstXYZPoint.X = double.NaN;				// initialization motivted by WMMS generation 
			this.DstXYZPoint.Y = double.NaN;				// initialization motivted by WMMS generation
			this.DstXYZPoint.Z = double.NaN;				// initialization motivted by WMMS generation
			this.DstXYZPoint.XYZDatum = "WGS84;WGS84;World";

			//
			//	UTM values
			//
			this.SrcUTMPoint.Eas = 0.0;					// initialization motivted by WMMS generation
			this.SrcUTMPoint.Nor = 0.0;					// initialization motivted by WMMS generation
			this.SrcUTMPoint.CM = 0.0;					// initialization motivted by WMMS generation
			this.SrcUTMPoint.Hem = "N";					// initialization motivted by WMMS generation
			this.SrcUTMPoint.UtmDatum = "ETRS89;ETRS89;Europe";

			this.DstUTMPoint.Eas = double.NaN;			// initialization motivted by WMMS generation
			this.DstUTMPoint.Nor = double.NaN;			// initialization motivted by WMMS generation
			this.DstUTMPoint.CM = double.NaN;			// initialization motivted by WMMS generation
			this.DstUTMPoint.Hem = "N";					// initialization motivted by WMMS generation 
			this.DstUTMPoint.UtmDatum = "ETRS89;ETRS89;Europe";

			//
			//	RD values
			//
			this.SrcRDPoint.X = 0.0;            // initialization motivted by WMMS generation
			this.SrcRDPoint.Y = 0.0;			// initialization motivted by WMMS generation
			this.SrcRDPoint.Z = 0.0;			// initialization motivted by WMMS generation
			// The source RD heights start as NaN even though X, Y and Z start at zero. The RD
			// array getter returns these NaN values in slots 3 and 4 until a five-element array is
			// written.
			this.SrcRDPoint.NAPHeight = double.NaN;		// initialization motivted by WMMS generation
			this.SrcRDPoint.MSLHeight = double.NaN;		// initialization motivted by WMMS generation
			this.SrcRDPoint.RDDatum = "RDNAP;RDNAP 2008;Netherlands";

			this.DstRDPoint.X = double.NaN;				// initialization motivted by WMMS generation
			this.DstRDPoint.Y = double.NaN;				// initialization motivted by WMMS generation
			this.DstRDPoint.Z = double.NaN;				// initialization motivted by WMMS generation
            this.DstRDPoint.NAPHeight = double.NaN;		// initialization motivted by WMMS generation
            this.DstRDPoint.MSLHeight = double.NaN;		// initialization motivted by WMMS generation
			this.DstRDPoint.RDDatum = "RDNAP;RDNAP 2008;Netherlands";

			//
			//	Projection Parameters values
			//
			this.UTMSrcProjectionInfo = this.DefaultUTMparametersDO(3.0);  
            this.UTMDstProjectionInfo = this.DefaultUTMparametersDO(9.0);
			this.LambertProjectionInfo = this.Lambert72ParametersDO();
			this.MercatorProjectionInfo = this.DefaultMercatorDO();
        }


		//
		//	XYZ-coordinates handleling methods
		//
        public double[] SourceXYZPoint
        {
			// Builds a new array on every call, so changing the returned array does not change the
			// stored point.
			get 
			{ 
				return new double[] {SrcXYZPoint.X, SrcXYZPoint.Y, SrcXYZPoint.Z};
			} 
			
			// Reads only the first three elements. Any extra elements are ignored, and an array
			// with fewer than three throws IndexOutOfRangeException.
			set 
			{ 
				SrcXYZPoint.X = value[0]; 
				SrcXYZPoint.Y = value[1]; 
				SrcXYZPoint.Z = value[2]; 
			} 
		}

        /// <summary>
        /// The getter returns the stored field. The setter casts its value to XYZCoordinate, so a
        /// value of any other type throws InvalidCastException.
        /// </summary>
        public object SourceXYZPointObject
        {
			get { return SrcXYZPoint; } 
			set { SrcXYZPoint = (XYZCoordinate)value; }
		}

		public string SourceXYZDatum
		{
			get { return SrcXYZPoint.XYZDatum; }
			set { SrcXYZPoint.XYZDatum = value; }
		}
		
        public double[] DestinationXYZPoint
        {
			get { return new double[] {DstXYZPoint.X, DstXYZPoint.Y, DstXYZPoint.Z}; } 
            set { DstXYZPoint.X = value[0]; DstXYZPoint.Y = value[1]; DstXYZPoint.Z = value[2]; } 
		}

        /// <summary>
        /// Resets only the X, Y and Z values and leaves the datum string as it is.
        /// </summary>
        public void DestinationXYZPointClean()
        {
            DstXYZPoint.X = double.NaN;
            DstXYZPoint.Y = double.NaN;
            DstXYZPoint.Z = double.NaN;
        }

        public object DestinationXYZPointObject
        {
			get { return DstXYZPoint; } set { DstXYZPoint = (XYZCoordinate)value; }
		}

		public string DestinationXYZDatum
		{
			get { return DstXYZPoint.XYZDatum; }
			set { DstXYZPoint.XYZDatum = value; }
		}


		//
		//	UTM-coordinates handleling methods
		//

		public double[] SourceUTMPoint
        {
			get 
			{
                // The layout is [Eas, Nor, CM, hemisphere flag]. A NaN central meridian is
                // returned as 0.0. The flag is 0.0 when Hem equals "N" in any letter case and 1.0
                // otherwise. For example, Eas 500000, Nor 5700000, CM NaN and Hem "n" give
                // {500000, 5700000, 0, 0}.
                double[] Tmp = {SrcUTMPoint.Eas, SrcUTMPoint.Nor, (double.IsNaN(SrcUTMPoint.CM) ? 0.0 : SrcUTMPoint.CM), (SrcUTMPoint.Hem.ToUpper().CompareTo("N")==0) ? 0.0 : 1.0};				
				return Tmp;
			} 
			
			// Accepts two layouts. Four elements set Eas, Nor, CM and the flag. Three elements set
			// Eas, Nor and the flag, and leave CM unchanged. Only a flag of exactly 1 gives "S";
			// 0, 2 or any other value gives "N". For example, {400000, 5600000, 1} sets Hem to "S"
			// and keeps the existing CM.
			set 
			{ 
				SrcUTMPoint.Eas = value[0];
				SrcUTMPoint.Nor = value[1];
				if (value.Length == 4) 
				{
					SrcUTMPoint.CM = value[2];
					SrcUTMPoint.Hem = (value[3] == 1)? "S": "N";
				}
				else SrcUTMPoint.Hem = (value[2] == 1)? "S": "N";
			}
		}

        public object SourceUTMPointObject
        {
			get { return SrcUTMPoint; } set { SrcUTMPoint = (UTMCoordinate)value; }
		}

		public string SourceUTMDatum
		{
			get { return SrcUTMPoint.UtmDatum; }
			set { SrcUTMPoint.UtmDatum = value; }
		}

		/// <summary>
		/// Returns CM as stored, which may be NaN, whereas the SourceUTMPoint array replaces NaN
		/// with 0.0.
		/// </summary>
		public double SourceUTMCM
		{
			get { return SrcUTMPoint.CM; }
			set { SrcUTMPoint.CM = value; }
		}

		public double[] DestinationUTMPoint
        {
			get 
			{
                // Uses the same four-slot layout and the same NaN and hemisphere rules as
                // SourceUTMPoint.
                double[] Tmp = { DstUTMPoint.Eas, DstUTMPoint.Nor, (double.IsNaN(DstUTMPoint.CM) ? 0.0 : DstUTMPoint.CM), (DstUTMPoint.Hem.ToUpper().CompareTo("N") == 0) ? 0.0 : 1.0 };
				return Tmp;
			} 
			
			set 
			{ 
				DstUTMPoint.Eas = value[0];
				DstUTMPoint.Nor = value[1];
				if (value.Length == 4) 
				{
					DstUTMPoint.CM = value[2];
					DstUTMPoint.Hem = (value[3] == 1)? "S": "N";
				}
				else DstUTMPoint.Hem = (value[2] == 1)? "S": "N";
			}
		}

        /// <summary>
        /// Hem is set to the empty string rather than "N". Because the empty string does not
        /// compare equal to "N", the DestinationUTMPoint getter then reports a hemisphere flag of
        /// 1.0. The datum string is kept.
        /// </summary>
        public void DestinationUTMPointClean()
        {
            DstUTMPoint.Eas = double.NaN;
            DstUTMPoint.Nor = double.NaN;
            DstUTMPoint.CM = double.NaN;
            DstUTMPoint.Hem = "" ;
        }

        public object DestinationUTMPointObject
        {
			get { return DstUTMPoint; } set { DstUTMPoint = (UTMCoordinate)value; }
		}

		public string DestinationUTMDatum
		{
			get { return DstUTMPoint.UtmDatum; }
			set { DstUTMPoint.UtmDatum = value; }
		}

		//
		//	RD-coordinates handleling methods
		//

		public string SourceRDDatum
		{
			get { return SrcRDPoint.RDDatum; }
			set { SrcRDPoint.RDDatum = value; }
		}

		public double[] SourceRDPoint
		{
			get 
			{ 
				// The slots are [X, Y, Z, NAPHeight, MSLHeight], and the heights may be NaN.
				return new double[] {SrcRDPoint.X, SrcRDPoint.Y, SrcRDPoint.Z, SrcRDPoint.NAPHeight, SrcRDPoint.MSLHeight};
			}
			
			// Only a five-element array sets the two heights. Any other length of at least three
			// resets both heights to NaN, so writing a three-element array clears heights that
			// were stored earlier. An array with fewer than three elements throws.
			set 
			{
				SrcRDPoint.X = value[0];
				SrcRDPoint.Y = value[1];
                SrcRDPoint.Z = value[2];
				if (value.Length == 5)  
				{
					SrcRDPoint.NAPHeight = value[3];
					SrcRDPoint.MSLHeight = value[4];
				}
				else 
				{
					SrcRDPoint.NAPHeight = double.NaN;
					SrcRDPoint.MSLHeight = double.NaN;
				}
			} 
		}

        public object SourceRDPointObject
        {
			get { return SrcRDPoint; } set { SrcRDPoint = (RDCoordinate)value; }
		}

		public string DestinationRDDatum
		{
			get { return DstRDPoint.RDDatum; }
			set { DstRDPoint.RDDatum = value; }
		}

		public double[] DestinationRDPoint
        {
			get { return new double[] {DstRDPoint.X, DstRDPoint.Y, DstRDPoint.Z, DstRDPoint.NAPHeight, DstRDPoint.MSLHeight}; } 

			set 
			{
                DstRDPoint.X = value[0];
				DstRDPoint.Y = value[1];
                DstRDPoint.Z = value[2];
				// Applies the same length rule as SourceRDPoint: five elements set the heights,
				// and any other length clears them to NaN.
				if (value.Length == 5)  
				{
					DstRDPoint.NAPHeight = value[3];
					DstRDPoint.MSLHeight = value[4];
				}
				else 
				{
					DstRDPoint.NAPHeight = double.NaN;
					DstRDPoint.MSLHeight = double.NaN;
				}
			}
		}

        /// <summary>
        /// Resets all five numeric fields to NaN and keeps the datum string.
        /// </summary>
        public void DestinationRDPointClean()
        {
            DstRDPoint.X = double.NaN;
            DstRDPoint.Y = double.NaN;
            DstRDPoint.Z = double.NaN;
            DstRDPoint.NAPHeight = double.NaN;
            DstRDPoint.MSLHeight = double.NaN;
        }

        public object DestinationRDPointObject
        {
			get { return DstRDPoint; } set { DstRDPoint = (RDCoordinate)value; }
		}

		//
		//	Projection Parameters handleling methods
		//

		public LambertDO LambertParameters
		{
			get { return LambertProjectionInfo; } set { LambertProjectionInfo = value; }
		}

		public MercatorDO MercatorParameters
		{
			get { return MercatorProjectionInfo; } set { MercatorProjectionInfo = value; }
		}

		public UTMDO UTMSrcProjectionParameters
		{
			get { return UTMSrcProjectionInfo; } set { UTMSrcProjectionInfo = value; }
		}

		public UTMDO UTMDstProjectionParameters
		{
			get { return UTMDstProjectionInfo; } set { UTMDstProjectionInfo = value; }
		}

        /// <summary>
        /// Builds a Proj4params element with eight children in a fixed order. The parallels come
        /// from Origin, and the central parallel and meridian come from CePaMe. The double values
        /// are handed straight to XElement, and LINQ to XML formats them through XmlConvert, so the
        /// decimal point does not depend on the current culture.
        /// </summary>
        public XElement LambertProjectionParamsForCRS()
        {
			
			XElement Info = new XElement("Proj4params");
            XElement lat_2 = new XElement("lat_2", new XAttribute("name", "Parallel 2"), LambertParameters.Origin.GeoLon);
            Info.Add(lat_2);

            XElement lat_1 = new XElement("lat_1", new XAttribute("name", "Parallel 1"), LambertParameters.Origin.GeoLat);
            Info.Add(lat_1);

            XElement lat_0 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), LambertParameters.CePaMe.GeoLat);
            Info.Add(lat_0);

            XElement lon_0 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), LambertParameters.CePaMe.GeoLon);
            Info.Add(lon_0);

            XElement x_0 = new XElement("x_0", new XAttribute("name", "False Easting"), LambertParameters.FalseEasting);
            Info.Add(x_0);

            XElement y_0 = new XElement("y_0", new XAttribute("name", "False Northing"), LambertParameters.FalseNorthing);
            Info.Add(y_0);

            // The scale factor and units are fixed literals and are not read from
            // LambertParameters.
            XElement k_0 = new XElement("k_0", new XAttribute("name", "Scale factor"), "1.0");
            Info.Add(k_0);

            XElement units = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            Info.Add(units);

            return Info;
		}

        /// <summary>
        /// Produces the same eight keys in the same order as LambertProjectionParamsForCRS, as
        /// "key, value" strings. With the default parameters the first entry is "lat_2,
        /// 51.166667233" and the fifth is "x_0, 150000.013".
        /// </summary>
        public string[] LambertProjectionParamsForCRS_sa()
        {
			string[] PrjParameters = new string[8];
            // A freshly constructed NumberFormatInfo does not depend on culture. The decimal
            // separator is also set explicitly, so ToString always writes "." as the decimal
            // point, whatever the current culture.
            System.Globalization.NumberFormatInfo nfo = new System.Globalization.NumberFormatInfo();
            nfo.NumberDecimalSeparator = ".";
            PrjParameters[0] = string.Format("lat_2, {0}", LambertParameters.Origin.GeoLon.ToString(nfo));
            PrjParameters[1] = string.Format("lat_1, {0}", LambertParameters.Origin.GeoLat.ToString(nfo));
            PrjParameters[2] = string.Format("lat_0, {0}", LambertParameters.CePaMe.GeoLat.ToString(nfo));
            PrjParameters[3] = string.Format("lon_0, {0}", LambertParameters.CePaMe.GeoLon.ToString(nfo));
            PrjParameters[4] = string.Format("x_0, {0}", LambertParameters.FalseEasting.ToString(nfo));
            PrjParameters[5] = string.Format("y_0, {0}", LambertParameters.FalseNorthing.ToString(nfo));
            PrjParameters[6] = string.Format("k_0, 1.0");
            PrjParameters[7] = "units, m";

            return PrjParameters;
		}

        /// <summary>
        /// False easting and false northing are fixed at 0.0. The chart scale becomes to_meter, and
        /// lat_1 comes from the scale parallel ScaPar rather than from Origin.
        /// </summary>
        public XElement MercatorProjectionParamsForCRS()
        {
			
			XElement Info = new XElement("Proj4params");
            XElement lat_0 = new XElement("lat_0", new XAttribute("name", "Origin Northing"), MercatorParameters.Origin.GeoLat);
            Info.Add(lat_0);

            XElement lon_0 = new XElement("lon_0", new XAttribute("name", "Origin Easting"), MercatorParameters.Origin.GeoLon);
            Info.Add(lon_0);

            XElement x_0 = new XElement("x_0", new XAttribute("name", "False Easting"), "0.0");
            Info.Add(x_0);

            XElement y_0 = new XElement("y_0", new XAttribute("name", "False Northing"), "0.0");
            Info.Add(y_0);

            XElement lat_1 = new XElement("lat_1", MercatorParameters.ScaPar.GeoLat);
            Info.Add(lat_1);

            XElement to_meter = new XElement("to_meter", new XAttribute("name", "Chart scale factor"), MercatorParameters.Scale);
            Info.Add(to_meter);

            XElement k_0 = new XElement("k_0", new XAttribute("name", "Scale factor"), "1.0");
            Info.Add(k_0);

            XElement units = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            Info.Add(units);

            return Info;
		}

        /// <summary>
        /// Keeps the same key order as MercatorProjectionParamsForCRS. With the defaults from
        /// DefaultMercatorDO it gives "lat_0, 51", "lon_0, 3", "lat_1, 51" and "to_meter, 1000".
        /// </summary>
        public string[] MercatorProjectionParamsForCRS_sa()
        {
			string[] PrjParameters = new string[8];
            System.Globalization.NumberFormatInfo nfo = new System.Globalization.NumberFormatInfo();
            nfo.NumberDecimalSeparator = ".";
            PrjParameters[0] = string.Format("lat_0, {0}", MercatorParameters.Origin.GeoLat.ToString(nfo));
            PrjParameters[1] = string.Format("lon_0, {0}", MercatorParameters.Origin.GeoLon.ToString(nfo));
            PrjParameters[2] = string.Format("x_0, 0.0");
            PrjParameters[3] = string.Format("y_0, 0.0");
            PrjParameters[4] = string.Format("lat_1, {0}", MercatorParameters.ScaPar.GeoLat.ToString(nfo));
            PrjParameters[5] = string.Format("to_meter, {0}", MercatorParameters.Scale.ToString(nfo));
            PrjParameters[6] = string.Format("k_0, 1.0");
            PrjParameters[7] = "units, m";

			return PrjParameters;
		}

        /// <summary>
        /// Takes the parameter set as an argument, so the same method can render either
        /// UTMSrcProjectionParameters or UTMDstProjectionParameters. Unlike the Lambert and
        /// Mercator methods, it turns the values into strings with nfo before adding them. It
        /// writes six children and uses the key "k" rather than "k_0".
        /// </summary>
        public XElement UTMProjectionParamsForCRS(UTMDO ProjectionParameters)
        {

            XElement Info = new XElement("Proj4params");
            System.Globalization.NumberFormatInfo nfo = new System.Globalization.NumberFormatInfo();
            nfo.NumberDecimalSeparator = ".";

            XElement lat_0 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), ProjectionParameters.CePaMe.GeoLat.ToString(nfo));
            Info.Add(lat_0);

            XElement lon_0 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), ProjectionParameters.CePaMe.GeoLon.ToString(nfo));
            Info.Add(lon_0);

            XElement x_0 = new XElement("x_0", new XAttribute("name", "False Easting"), ProjectionParameters.FalseEasting.ToString(nfo));
            Info.Add(x_0);

            XElement y_0 = new XElement("y_0", new XAttribute("name", "False Northing"), ProjectionParameters.FalseNorthing.ToString(nfo));
            Info.Add(y_0);

            XElement k = new XElement("k", new XAttribute("name", "Scale factor"), ProjectionParameters.ScaleFactor.ToString(nfo));
            Info.Add(k);

            XElement units = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            Info.Add(units);

            return Info;
		}

        /// <summary>
        /// Worked example with the default source set: {"lat_0, 0", "lon_0, 3", "x_0, 500000",
        /// "y_0, 0", "k, 0.9996", "units, m"}. Here 0.0 and 3.0 are written as "0" and "3".
        /// </summary>
        public string[] UTMProjectionParamsForCRS_sa(UTMDO ProjectionParameters)
        {
			string[] PrjParameters;
            System.Globalization.NumberFormatInfo nfo = new System.Globalization.NumberFormatInfo();
            nfo.NumberDecimalSeparator = ".";
            PrjParameters = new string[6] { string.Format("lat_0, {0}", ProjectionParameters.CePaMe.GeoLat.ToString(nfo)),
											string.Format("lon_0, {0}", ProjectionParameters.CePaMe.GeoLon.ToString(nfo)),
											string.Format("x_0, {0}", ProjectionParameters.FalseEasting.ToString(nfo)),
											string.Format("y_0, {0}", ProjectionParameters.FalseNorthing.ToString(nfo)),
											string.Format("k, {0}", ProjectionParameters.ScaleFactor.ToString(nfo)),
											"units, m" };

            return PrjParameters;
		}

        /// <summary>
        /// All values are literal strings, so the output is the same for every instance and does
        /// not depend on any field or parameter set.
        /// </summary>
        public XElement RDProjectionParamsForCRS()
        {

            XElement Info = new XElement("Proj4params");
            System.Globalization.NumberFormatInfo nfo = new System.Globalization.NumberFormatInfo();
            nfo.NumberDecimalSeparator = ".";

            XElement lat_0 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), "52.15616055555");
            Info.Add(lat_0);

            XElement lon_0 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), "5.38763888888");
            Info.Add(lon_0);

            XElement x_0 = new XElement("x_0", new XAttribute("name", "False Easting"), "155000");
            Info.Add(x_0);

            XElement y_0 = new XElement("y_0", new XAttribute("name", "False Northing"), "463000");
            Info.Add(y_0);

            XElement k = new XElement("k", new XAttribute("name", "Scale factor"), "0.9999079");
            Info.Add(k);

            XElement units = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            Info.Add(units);

            return Info;
		}

        /// <summary>
        /// Repeats the literals from RDProjectionParamsForCRS in the same order, so a change to one
        /// method has to be made in both.
        /// </summary>
        public string[] RDProjectionParamsForCRS_sa()
        {
            string[] PrjParameters;
            PrjParameters = new string[6] { "lat_0, 52.15616055555",
											"lon_0, 5.38763888888" ,
											"x_0, 155000",
											"y_0, 463000",
											"k, 0.9999079",
											"units, m" };

            return PrjParameters;
		}

		//
		//	MC and SF values
		//

		public MCSFPanelDO McSf1Values
		{
			get { return MCSFInfo1; } set { MCSFInfo1 = value; }
		}

		public MCSFPanelDO McSf2Values
		{
			get { return MCSFInfo2; } set { MCSFInfo2 = value; }
		}

		/// <summary>
		/// Writes into whichever object MCSFInfo1 holds at the time. After an object has been
		/// assigned through McSf1Values, this clears that new object.
		/// </summary>
		public void MCSFInfo1ValuesClean()
		{
			this.MCSFInfo1.Mc = double.NaN;
			this.MCSFInfo1.Sf = double.NaN;
		}

		public void MCSFInfo2ValuesClean()
		{
			this.MCSFInfo2.Mc = double.NaN;
			this.MCSFInfo2.Sf = double.NaN;
		}

		//
		//	Various
		//

        private LambertDO Lambert72ParametersDO()
        {
			LambertDO Data = new LambertDO();
            GeoCoordinate Origin = new GeoCoordinate();
            Origin.GeoLat = 49.8333339; Origin.GeoLon = 51.166667233; Origin.GeoHeight = 0.0;
            GeoCoordinate CePaMe = new GeoCoordinate();
            CePaMe.GeoLat = 90.0; CePaMe.GeoLon = 4.36748666667; CePaMe.GeoHeight = 0.0;
			Data.CePaMe = CePaMe; Data.Origin = Origin;
			Data.FalseEasting = 150000.013; Data.FalseNorthing = 5400088.438; Data.Scale = 500000.0;

			return Data;
        }

        /// <summary>
        /// Origin and the scale parallel start at the same latitude and longitude, so lat_0 and
        /// lat_1 are equal by default. Scale 1000.0 is the value written out as to_meter.
        /// </summary>
        private MercatorDO DefaultMercatorDO()
        {
			MercatorDO Data = new MercatorDO();
            GeoCoordinate Origin = new GeoCoordinate();
            Origin.GeoLat = 51.0; Origin.GeoLon = 3.0; Origin.GeoHeight = 0.0;
            GeoCoordinate ScaleParameter = new GeoCoordinate();
            ScaleParameter.GeoLat = 51.0; ScaleParameter.GeoLon = 3.0; ScaleParameter.GeoHeight = 0.0;
			Data.Origin = Origin; Data.ScaPar = ScaleParameter; Data.Scale = 1000.0;

			return Data;
        }

        /// <summary>
        /// Only the central meridian comes from the argument. The central parallel is 0.0, the
        /// scale factor 0.9996, the false easting 500000.0 and the false northing 0.0. For example,
        /// a cm of 9.0 gives lon_0 9 in the CRS output.
        /// </summary>
        private UTMDO DefaultUTMparametersDO(double cm)
        {
			UTMDO Data = new UTMDO();
            GeoCoordinate CePaMe = new GeoCoordinate();

			CePaMe.GeoLat = 0.0; CePaMe.GeoLon = cm;
			Data.CePaMe = CePaMe;
			Data.ScaleFactor = 0.9996; Data.FalseEasting = 500000.0; Data.FalseNorthing = 0.0;

			return Data;
        }
    }  
}
