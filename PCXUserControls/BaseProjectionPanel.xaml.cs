/*
 * Shows a panel of projection parameter fields and lays them out for one projection type at a
 * time. It converts between those fields and a parameter object for that projection. Setting
 * TypeOfProjection runs InitializeFields, which collapses every optional field and then shows,
 * labels and subscribes the ones that projection uses. GetProjectionPaneldata and
 * SetProjectionPaneldata switch on the same stored type, so the type must be set before data is
 * exchanged, and the object passed must match it. Edits in any subscribed field come back out as
 * this panel's DataChanged event. _Proj4ProjectionID is shared by the setter, the sphere combobox
 * handler and the getter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GeneralControls;

namespace PCXUserControls
{
    public partial class BaseProjectionPanel : UserControl
    {
        private const double LabelWidth = 120d;
        private const string EqualArea = "Equal Area";
        private const string ConformalSphere = "Conformal sphere";

        /// <summary>
        /// Chooses both the field layout in InitializeFields and which parameter object type the
        /// get and set methods build or expect.
        /// </summary>
        private ProjectionType _ActiveProjection;
        /// <summary>
        /// Filled from incoming data or from the sphere combobox ("gnom" or "laea"), and copied
        /// unchanged into every outgoing parameter object.
        /// </summary>
        private string _Proj4ProjectionID;
        /// <summary>
        /// Read only by InitializeFields in the LambertUtm case, so it must be set before
        /// TypeOfProjection to affect the layout.
        /// </summary>
        private bool _UtmMode;

        /// <summary>
        /// Raised with this panel as sender, both for edits in subscribed fields and for sphere
        /// selection changes.
        /// </summary>
        public event EventHandler<ChangedDataType> DataChanged;

        public BaseProjectionPanel()
        {
            InitializeComponent();
        }

        public ProjectionType TypeOfProjection
        {
            get { return _ActiveProjection; }
            // Every assignment rebuilds the layout, even when the value is unchanged.
            set
            {
                _ActiveProjection = value;
                InitializeFields();
            }
        }

        /// <summary>
        /// Applies the same point accuracy to all five geo fields, whether or not the current
        /// layout shows them.
        /// </summary>
        public void SetAccurayGeofields(string Pointaccurate, string Heightaccurate)
        {
            ApplyGeoAccuracy(gbLat, Pointaccurate);
            ApplyGeoAccuracy(gbLon, Pointaccurate);
            ApplyGeoAccuracy(gbScP, Pointaccurate);
            ApplyGeoAccuracy(gbPar1, Pointaccurate);
            ApplyGeoAccuracy(gbPar2, Pointaccurate);
        }

        /// <summary>
        /// SetAccurate reports a display mode through its out parameter, and InitMode applies it,
        /// so the field's display follows the accuracy string.
        /// </summary>
        private static void ApplyGeoAccuracy(GeoBase field, string pointAccurate)
        {
            int mode;
            field.SetAccurate(pointAccurate, out mode);
            field.InitMode(mode);
        }

        public void SetAccuracyUTM(string pointAccurate)
        {
            nbFE.SetAccurate(pointAccurate);
            nbFN.SetAccurate(pointAccurate);
        }

        public void SetAccuracyScale(string pointAccurate)
        {
            nbScale.SetAccurate(pointAccurate);
        }

        public void SetAccuracyScaleFactor(string pointAccurate)
        {
            nbScf.SetAccurate(pointAccurate);
        }

        public bool UtmPanelMode
        {
            get { return _UtmMode; }
            set { _UtmMode = value; }
        }

        /// <summary>
        /// Covers every input, including fields collapsed by the current layout.
        /// </summary>
        public void Activate(bool enable)
        {
            gbPar1.Activate(enable);
            gbPar2.Activate(enable);
            gbLon.Activate(enable);
            gbLat.Activate(enable);
            nbScale.Activate(enable);
            gbScP.Activate(enable);
            nbFE.Activate(enable);
            nbFN.Activate(enable);
            sphere.Activate(enable);
            nbScf.Activate(enable);
        }

        /// <summary>
        /// Uses Hidden, not Collapsed, so the scale field keeps its layout space while invisible.
        /// </summary>
        public void EnableScale(bool ShowIt)
        {
            nbScale.Visibility = ShowIt ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Builds a new object from the current field contents each call. All eight enum members
        /// are handled, so null comes back only for a value outside the enum. Mercator objects
        /// carry no false origin, and UTM objects carry no origin.
        /// </summary>
        public object GetProjectionPaneldata()
        {
            object data = null;
            switch (_ActiveProjection)
            {
                case ProjectionType.Gnomonic:
                    // Origin comes from StandardParallel: gbPar1 as latitude and gbPar2 as
                    // longitude.
                    data = new GnomonicDO
                    {
                        Origin = StandardParallel,
                        Scale = nbScale.GetNumD(),
                        FalseEasting = nbFE.GetNumD(),
                        FalseNorthing = nbFN.GetNumD(),
                        Proj4ProjectionID = _Proj4ProjectionID
                    };
                    break;
                case ProjectionType.Stereographic:
                    data = new StereographicDO
                    {
                        Origin = StandardParallel,
                        Scale = nbScale.GetNumD(),
                        ScaleFactor = nbScf.GetNumD(),
                        FalseEasting = nbFE.GetNumD(),
                        FalseNorthing = nbFN.GetNumD(),
                        Proj4ProjectionID = _Proj4ProjectionID
                    };
                    break;
                case ProjectionType.Lambert:
                // Lambert and LambertUtm both produce a LambertDO. Here Origin holds the two
                // standard parallels, the second one stored in the GeoLon slot.
                case ProjectionType.LambertUtm:
                    data = new LambertDO
                    {
                        Origin = StandardParallel,
                        Scale = nbScale.GetNumD(),
                        CePaMe = CentralParallelMeridian,
                        FalseEasting = nbFE.GetNumD(),
                        FalseNorthing = nbFN.GetNumD(),
                        Proj4ProjectionID = _Proj4ProjectionID
                    };
                    break;
                case ProjectionType.Mercator:
                case ProjectionType.RDmercator:
                    // ScaPar is read from gbScP alone, so its GeoLon is always NaN.
                    data = new MercatorDO
                    {
                        Origin = StandardParallel,
                        Scale = nbScale.GetNumD(),
                        ScaPar = ScaleParallel,
                        Proj4ProjectionID = _Proj4ProjectionID
                    };
                    break;
                case ProjectionType.Utm:
                case ProjectionType.RDutm:
                    data = new UTMDO
                    {
                        CePaMe = CentralParallelMeridian,
                        ScaleFactor = nbScf.GetNumD(),
                        FalseEasting = nbFE.GetNumD(),
                        FalseNorthing = nbFN.GetNumD(),
                        Proj4ProjectionID = _Proj4ProjectionID
                    };
                    break;
            }
            return data;
        }

        /// <summary>
        /// The cast throws if theValues is not the parameter type for the current projection. An
        /// object whose IsValid returns false is ignored, and the fields keep their previous
        /// contents.
        /// </summary>
        public void SetProjectionPaneldata(object theValues)
        {
            switch (_ActiveProjection)
            {
                case ProjectionType.Gnomonic:
                    {
                        GnomonicDO gnomonic = (GnomonicDO)theValues;
                        if (gnomonic.IsValid())
                        {
                            StandardParallel = gnomonic.Origin;
                            nbScale.SetNum(gnomonic.Scale);
                            nbFE.SetNum(gnomonic.FalseEasting);
                            nbFN.SetNum(gnomonic.FalseNorthing);
                            _Proj4ProjectionID = gnomonic.Proj4ProjectionID;
                            // A projection ID equal to "gnom" in any letter case selects
                            // "Conformal sphere"; any other ID selects "Equal Area". This mirrors
                            // the mapping in sphere_ChangeSelection.
                            string option = _Proj4ProjectionID.ToUpper().CompareTo("GNOM") == 0 ? ConformalSphere : EqualArea;
                            sphere.SetComboxOption(option);
                        }
                        break;
                    }
                case ProjectionType.Lambert:
                    {
                        LambertDO lambert = (LambertDO)theValues;
                        if (lambert.IsValid())
                        {
                            StandardParallel = lambert.Origin;
                            nbScale.SetNum(lambert.Scale);
                            CentralParallelMeridian = new GeoCoordinate { GeoLat = 0d, GeoLon = 0d };
                            CentralParallelMeridian = lambert.CePaMe;
                            nbFE.SetNum(lambert.FalseEasting);
                            nbFN.SetNum(lambert.FalseNorthing);
                            _Proj4ProjectionID = lambert.Proj4ProjectionID;
                        }
                        break;
                    }
                case ProjectionType.Mercator:
                case ProjectionType.RDmercator:
                    {
                        MercatorDO mercator = (MercatorDO)theValues;
                        if (mercator.IsValid())
                        {
                            StandardParallel = mercator.Origin;
                            nbScale.SetNum(mercator.Scale);
                            ScaleParallel = mercator.ScaPar;
                            _Proj4ProjectionID = mercator.Proj4ProjectionID;
                        }
                        break;
                    }
                case ProjectionType.Stereographic:
                    {
                        StereographicDO stereographic = (StereographicDO)theValues;
                        if (stereographic.IsValid())
                        {
                            StandardParallel = stereographic.Origin;
                            nbScale.SetNum(stereographic.Scale);
                            nbScf.SetNum(stereographic.ScaleFactor);
                            nbFE.SetNum(stereographic.FalseEasting);
                            nbFN.SetNum(stereographic.FalseNorthing);
                            _Proj4ProjectionID = stereographic.Proj4ProjectionID;
                        }
                        break;
                    }
                case ProjectionType.Utm:
                case ProjectionType.RDutm:
                    {
                        UTMDO utm = (UTMDO)theValues;
                        if (utm.IsValid())
                        {
                            CentralParallelMeridian = utm.CePaMe;
                            nbScf.SetNum(utm.ScaleFactor);
                            nbFE.SetNum(utm.FalseEasting);
                            nbFN.SetNum(utm.FalseNorthing);
                            _Proj4ProjectionID = utm.Proj4ProjectionID;
                        }
                        break;
                    }
                // Fills the same fields as the Lambert case, from a LambertDO.
                case ProjectionType.LambertUtm:
                    {
                        LambertDO lambertUtm = (LambertDO)theValues;
                        if (lambertUtm.IsValid())
                        {
                            StandardParallel = lambertUtm.Origin;
                            nbScale.SetNum(lambertUtm.Scale);
                            CentralParallelMeridian = lambertUtm.CePaMe;
                            nbFE.SetNum(lambertUtm.FalseEasting);
                            nbFN.SetNum(lambertUtm.FalseNorthing);
                            _Proj4ProjectionID = lambertUtm.Proj4ProjectionID;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Resets to a baseline before the switch: every optional field collapsed and both parallel
        /// fields visible. Without this, fields from the previous projection would stay on screen.
        /// </summary>
        private void InitializeFields()
        {
            SetVisibility(Visibility.Collapsed, gbScP, gbLon, gbLat, nbFE, nbFN, sphere, nbScf, nbScale);
            SetVisibility(Visibility.Visible, gbPar1, gbPar2);

            switch (_ActiveProjection)
            {
                case ProjectionType.Gnomonic:
                    InitGeoField(gbPar1, "Latitude:", "NS", GeoBase.GeoBaseType.latitude);
                    InitGeoField(gbPar2, "Longitude:", "EW", GeoBase.GeoBaseType.longitude);
                    InitNumField(nbScale, "Scale 1:");
                    nbScale.ResetSizeLabel();
                    // Only Gnomonic shows the sphere selector, and only here is its selection
                    // handler attached.
                    SetVisibility(Visibility.Visible, nbFE, nbFN, sphere, nbScale);
                    InitNumField(nbFE, "False Easting (x):");
                    nbFE.AddSizeLabelText("m.");
                    InitNumField(nbFN, "False Northing (y):");
                    nbFN.AddSizeLabelText("m.");
                    // Gives the combobox and its label the same fixed width used for the other
                    // field labels.
                    sphere.combobox.Width = LabelWidth;
                    sphere.lblComboxBase.Width = LabelWidth;
                    sphere.SetComboxOptions(new List<string> { EqualArea, ConformalSphere });
                    sphere.SetLabel("Sphere definition");
                    sphere.ChangeSelection += sphere_ChangeSelection;
                    break;

                case ProjectionType.Lambert:
                    InitGeoField(gbPar1, "Standard Parallel 1:", "NS", GeoBase.GeoBaseType.latitude);
                    InitGeoField(gbPar2, "Standard Parallel 2:", "NS", GeoBase.GeoBaseType.latitude);
                    InitNumField(nbScale, "Scale 1:");
                    nbScale.ResetSizeLabel();
                    SetVisibility(Visibility.Visible, gbLon, gbLat, nbFE, nbFN, nbScale);
                    InitCentralFields();
                    InitFalseOriginFields();
                    break;

                case ProjectionType.Mercator:
                case ProjectionType.RDmercator:
                    InitGeoField(gbPar1, "Latitude:", "NS", GeoBase.GeoBaseType.latitude);
                    InitGeoField(gbPar2, "Longitude:", "EW", GeoBase.GeoBaseType.longitude);
                    SetVisibility(Visibility.Visible, nbScale, gbScP);
                    InitNumField(nbScale, "Scale 1 :");
                    nbScale.ResetSizeLabel();
                    InitGeoField(gbScP, "Scale parallel :", "NS", GeoBase.GeoBaseType.latitude);
                    break;

                case ProjectionType.Stereographic:
                    InitGeoField(gbPar1, "Latitude:", "NS", GeoBase.GeoBaseType.latitude);
                    InitGeoField(gbPar2, "Longitude:", "EW", GeoBase.GeoBaseType.longitude);
                    SetVisibility(Visibility.Visible, nbScf, nbFE, nbFN, nbScale);
                    InitNumField(nbScale, "Scale 1:");
                    nbScale.ResetSizeLabel();
                    InitNumField(nbScf, "Scale factor");
                    InitFalseOriginFields();
                    break;

                case ProjectionType.Utm:
                case ProjectionType.RDutm:
                    InitCentralFields();
                    SetVisibility(Visibility.Collapsed, gbPar1, gbPar2);
                    SetVisibility(Visibility.Visible, gbLon, gbLat, nbScf, nbFE, nbFN);
                    InitNumField(nbScf, "Scale factor");
                    // Utm adds the "on cm." suffix to the scale factor, while RDutm clears the
                    // suffix.
                    if (_ActiveProjection == ProjectionType.Utm)
                    {
                        nbScf.AddSizeLabelText("on cm.");
                    }
                    else
                    {
                        nbScf.ResetSizeLabel();
                    }
                    InitFalseOriginFields();
                    break;

                case ProjectionType.LambertUtm:
                    InitGeoField(gbPar1, "Standard Parallel 1:", "NS", GeoBase.GeoBaseType.latitude);
                    // gbPar2 is typed as longitude here, though the Lambert case types it as
                    // latitude; Input_DataChanged therefore tags its edits as xVector.
                    InitGeoField(gbPar2, "Standard Parallel 2:", "NS", GeoBase.GeoBaseType.longitude);
                    SetVisibility(Visibility.Visible, gbLon, gbLat, nbFE, nbFN);
                    // In UTM mode the two parallels are collapsed and the scale factor is shown.
                    // Otherwise nbScf stays collapsed but is still labelled and subscribed below.
                    // nbScale is never made visible in this case, although GetProjectionPaneldata
                    // reads it for LambertUtm.
                    if (_UtmMode)
                    {
                        SetVisibility(Visibility.Collapsed, gbPar1, gbPar2);
                        nbScf.Visibility = Visibility.Visible;
                    }
                    InitCentralFields();
                    InitNumField(nbScf, "Scale factor");
                    nbScf.ResetSizeLabel();
                    InitFalseOriginFields();
                    break;
            }
        }

        private void InitCentralFields()
        {
            InitGeoField(gbLon, "Central Meridian:", "EW", GeoBase.GeoBaseType.longitude);
            InitGeoField(gbLat, "Central Parallel:", "NS", GeoBase.GeoBaseType.latitude);
        }

        /// <summary>
        /// These labels carry no "(x)"/"(y)" suffix, unlike the Gnomonic false origin labels.
        /// </summary>
        private void InitFalseOriginFields()
        {
            InitNumField(nbFE, "False Easting");
            nbFE.AddSizeLabelText("m.");
            InitNumField(nbFN, "False Northing");
            nbFN.AddSizeLabelText("m.");
        }

        /// <summary>
        /// The Type set here decides whether Input_DataChanged tags this field's edits as y
        /// (latitude) or x (longitude). Each call adds another DataChanged subscription to the
        /// field.
        /// </summary>
        private void InitGeoField(GeoBase field, string label, string hemOptions, GeoBase.GeoBaseType type)
        {
            field.lblGeoBase.Width = LabelWidth;
            field.SetLabel(label);
            field.SetHemOptions(hemOptions);
            field.Type = type;
            field.DataChanged += Input_DataChanged;
        }

        /// <summary>
        /// Like InitGeoField but for numeric fields; their events pass through Input_DataChanged
        /// without a vector tag.
        /// </summary>
        private void InitNumField(NumBase field, string label)
        {
            field.lblNumBase.Width = LabelWidth;
            field.SetLabel(label);
            field.DataChanged += Input_DataChanged;
        }

        private static void SetVisibility(Visibility visibility, params UIElement[] elements)
        {
            foreach (UIElement element in elements)
            {
                element.Visibility = visibility;
            }
        }

        /// <summary>
        /// Maps the combobox text to a Proj4 ID, ignoring case. For example, "Conformal sphere"
        /// gives "gnom", while "Equal Area" or any other text gives "laea". It then raises
        /// DataChanged as a list change carrying the selected text.
        /// </summary>
        private void sphere_ChangeSelection(object sender, EventArgs e)
        {
            _Proj4ProjectionID = sphere.GetComboxOption().ToUpper().CompareTo("CONFORMAL SPHERE") == 0 ? "gnom" : "laea";
            if (DataChanged != null)
            {
                ChangedDataType changed = new ChangedDataType();
                changed.type = ChangedDataType.cdt.list;
                changed.NewListItem = sphere.GetComboxOption();
                DataChanged(this, changed);
            }
        }

        /// <summary>
        /// The incoming event args object is changed in place and then forwarded with the panel as
        /// sender. Only senders whose exact runtime type is GeoBase get a vector tag: latitude
        /// becomes yVector, and everything else becomes xVector.
        /// </summary>
        private void Input_DataChanged(object sender, ChangedDataType e)
        {
            if (e != null && sender.GetType().Equals(typeof(GeoBase)))
            {
                if (((GeoBase)sender).Type == GeoBase.GeoBaseType.latitude)
                {
                    e.Vector = ChangedDataType.dim.yVector;
                }
                else
                {
                    e.Vector = ChangedDataType.dim.xVector;
                }
            }
            if (DataChanged != null)
            {
                DataChanged(this, e);
            }
        }

        /// <summary>
        /// Packs gbPar1 into GeoLat and gbPar2 into GeoLon. For Lambert both hold parallels, not a
        /// latitude and longitude pair. In the setter, a NaN component clears its field instead of
        /// writing NaN into it.
        /// </summary>
        private GeoCoordinate StandardParallel
        {
            get
            {
                return new GeoCoordinate { GeoLat = gbPar1.GetGeoD(), GeoLon = gbPar2.GetGeoD() };
            }
            set
            {
                if (double.IsNaN(value.GeoLat))
                {
                    gbPar1.ResetGeo();
                }
                else
                {
                    gbPar1.SetGeo(value.GeoLat);
                }
                if (double.IsNaN(value.GeoLon))
                {
                    gbPar2.ResetGeo();
                }
                else
                {
                    gbPar2.SetGeo(value.GeoLon);
                }
            }
        }

        /// <summary>
        /// Uses only the latitude; GeoLon is NaN on read and ignored on write. As with the other
        /// setters, NaN clears the field.
        /// </summary>
        private GeoCoordinate ScaleParallel
        {
            get
            {
                return new GeoCoordinate { GeoLat = gbScP.GetGeoD(), GeoLon = double.NaN };
            }
            set
            {
                if (double.IsNaN(value.GeoLat))
                {
                    gbScP.ResetGeo();
                }
                else
                {
                    gbScP.SetGeo(value.GeoLat);
                }
            }
        }

        /// <summary>
        /// Maps gbLat to GeoLat and gbLon to GeoLon, with the same NaN-clears rule as
        /// StandardParallel.
        /// </summary>
        private GeoCoordinate CentralParallelMeridian
        {
            get
            {
                return new GeoCoordinate { GeoLat = gbLat.GetGeoD(), GeoLon = gbLon.GetGeoD() };
            }
            set
            {
                if (double.IsNaN(value.GeoLat))
                {
                    gbLat.ResetGeo();
                }
                else
                {
                    gbLat.SetGeo(value.GeoLat);
                }
                if (double.IsNaN(value.GeoLon))
                {
                    gbLon.ResetGeo();
                }
                else
                {
                    gbLon.SetGeo(value.GeoLon);
                }
            }
        }

        /// <summary>
        /// Moves all five geo fields to their next display mode together, hidden ones included, so
        /// they stay in the same mode.
        /// </summary>
        private void setmode_Click(object sender, RoutedEventArgs e)
        {
            gbPar1.SetNextMode();
            gbPar2.SetNextMode();
            gbScP.SetNextMode();
            gbLat.SetNextMode();
            gbLon.SetNextMode();
        }

        /// <summary>
        /// The explicit numbers fix each member's integer value independently of declaration order.
        /// </summary>
        public enum ProjectionType
        {
            Mercator = 0,
            Lambert = 1,
            Stereographic = 2,
            Gnomonic = 3,
            Utm = 4,
            RDutm = 5,
            LambertUtm = 6,
            RDmercator = 7,
        }
    }
}
