/*
 * Hosts a conversion module's shared screen: it shows the chosen input and output files, holds
 * module controls in three panels, and raises events so a host can compute, browse files, show
 * notifications, handle clipboard points and reach the POI database. The file menu handlers raise
 * EHFileBrowserPage with a tagged FileExplorerSet. The tags ("IFF", "IXML", "out", "exp") are the
 * same strings SetBatchDataToCheck compares, so a host can hand the chosen file back there to fill
 * BatchData. InvokeBatch then sends a batch request built by SetBatchInput and CreateStep through
 * DoBatching, which adds the file and format information and clears BatchData when done. The
 * shared state is BatchData, the two file Uris, checkMode and InputSchema; subclasses fill in the
 * virtual hooks, such as GetIODataFormat and GetModuleInputSchema.
 */
using PCXLibrary;

using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Xml.Linq;
using PCXUserControls;
using PCXFeature;


namespace PCXModules.ModuleView
{
    /// <summary>
    /// Interaction logic for BaseScreen.xaml
    /// </summary>
    /// 
    public partial class BaseScreen : UserControl
    {

        public enum SHG : int { Set = 0, Hit = 1, Go = 2 };                 // status indicator for batch

        //************************************
        #region properties
        //************************************

        //object to store the identified POI
        public List<string> selectedPLCP1 = null;                         // selected POI of point 1, point 2 and GPScom Output
        public List<string> selectedPLCP2 = null;                         // selected POI of point 2

        public string PoiInput1Store = null;                              //Storage of parameters of Input 1                                                                          
        public string PoiInput2Store = null;                              //Storage of parameters of Input 2


        /// <summary>
        /// Backing field for the input file, where null means no input. CreateExportPoiSelection
        /// writes this field directly, which skips the label refresh and the default output that
        /// the property setter triggers.
        /// </summary>
        private Uri _FileWithInputData = null;        //Input data to convert
        /// <summary>
        /// Backing field for the output file. SetInputField and DoBatching fill it with a default
        /// name built from the input file whenever it is null.
        /// </summary>
        private Uri _FileForOutputData = null;        //Output data to convert to

        /// <summary>
        /// Set to true by SetBatchDataToCheck and to false by InvokeBatch. CreateFeatureSchema2
        /// passes it to GetModuleInputSchema as the template flag, and the default
        /// CreateFeatureSchema returns it as text.
        /// </summary>
        private bool checkMode = false;                                 // flag to indicate if batch is checkmode
        /// <summary>
        /// Holds the most recent notification only; each call to notify replaces it.
        /// </summary>
        private GeneralUserControls.NotificationCentre.Notification log;

        public event EventHandler StartCompute;
        public event EventHandler StartDocView;
        public event EventHandler<CBAttrib> CBAction;
        /// <summary>
        /// Raised only by InvokeBatch, carrying the complete batch request XML as text.
        /// </summary>
        public event EventHandler<PCXDataLayer.CalculationLog> Batch;               // Event to log batchinformation and compute output
        /// <summary>
        /// Raised with the original menu item as sender and a FileExplorerSet as the event data, so
        /// the host can read the Tag to tell which menu started the browse.
        /// </summary>
        public event EventHandler EHFileBrowserPage;
        public event EventHandler<GeneralUserControls.NotificationCentre.Notification> Notifying;

        /// <summary>
        /// Carries a numeric method code: 1 for store (StoreFeatureToDB), 2 for filter
        /// (FilterFeature) and 12 for update with history (UpdateFeature).
        /// </summary>
        public event EventHandler<PCXLibrary.POI.DBEvent> PoiDBEvent;


        public object ViewDataObject { get; set; }
        public int SettingsTabToUse { get; set; }

        public string PoiSourceOpt1 = "manually";
        public string PoiSourceOpt2 = "calculated";

        /// <summary>
        /// Created lazily by SetBatchFF, SetBatchXml or the "out" branch of SetBatchDataToCheck,
        /// and set back to null after InvokeBatch raises Batch. DoBatching adds inputInformation
        /// only while this is non-null.
        /// </summary>
        public FeatureXML.DataCheck BatchData { get; set; }
        public PCXDataLayer.InfraProcessing PCTransDataLayer { get; set; }
        public PCXLibrary.Defaults UserSettings { get; set; }
        public PCXLibrary.DatumLibrary cdRepository { get; set; }
        public PCXLibrary.POI.KnownDBHandler KnownPOIDB { get; set; }
        /// <summary>
        /// Expected to be filled by a GetModuleInputSchema override. CreateFeatureSchema2 reads it
        /// and then empties it.
        /// </summary>
        public string InputSchema { get; set; }

        /// <summary>
        /// Set to true when an export file is chosen through the "exp" path, and to false when the
        /// export menu item is unchecked.
        /// </summary>
        public bool ExportPoi { get; set; }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public BaseScreen()
        {
            // Must run before ActivateComputeButton, because that property reads and writes
            // btnCompute, which exists only after the XAML is loaded.
            InitializeComponent();

            ActivateComputeButton = true;
        }

        ///==========================================================
        #region OWN Properties
        /// <summary>
        /// Property for Input file 
        /// </summary>
        public Uri FileWithInputData
        {
            // A Uri whose LocalPath is exactly "/" is stored as null, meaning no file. Every
            // assignment then refreshes the labels through SetInputField, which may also set a
            // default output file.
            set
            {
                // when path is empty in Uri, then set to null
                if (value != null && value.LocalPath.CompareTo("/") == 0)
                { _FileWithInputData = null; }
                else
                { _FileWithInputData = value; }


                // Order matters for callers: setting the input while the output is null creates a
                // default "_exp" output, but setting it while an output already exists keeps that
                // output and turns its label red.
                SetInputField();
            }
            get { return _FileWithInputData; }
        }

        /// <summary>
        ///  Property for Output file 
        /// </summary>
        public Uri FileForOutputData
        {
            // Applies the same "/" to null rule as the input setter, but refreshes only the output
            // label and never touches the input.
            set 
            {
                // when path is empty in Uri, then set to null
                if (value != null && value.LocalPath.CompareTo("/") == 0)
                { _FileForOutputData = null; }
                else
                { _FileForOutputData = value; }

                SetOutputField();
            }
            get { return _FileForOutputData; }
        }
        #endregion
        ///==========================================================
        #region Methods
               
        /// <summary>
        /// Flag exist file to convert
        /// </summary>
        public bool IsInputWithFile()
        {
            // Checks only that an input Uri is set; it does not check whether the file exists.
            if (FileWithInputData == null) 
            {
                //  CANT function
                return false;                               
            }
            return true;
        }

        /// <summary>
        /// Standard display message when Hit is with error in input fields
        /// </summary>
        public void notifyStartBatchError()
        {
            // The error text passed is a single space, so the shown message is two spaces followed
            // by "No proper input value".
            notify(this.ActionHeader, " ", "No proper input value", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
        }

        /// <summary>
        /// Set errormessage to the user
        /// </summary>
        /// <param name="field">ActionHeader or something more specific</param>
        /// <param name="Errormessage">raw errormessage</param>
        /// <param name="Explainmessage">additional message, when blank no message</param>
        public void notify(string field, string Errormessage, string Explainmessage, GeneralUserControls.NotificationCentre.NotificationDisplay.severity sev = GeneralUserControls.NotificationCentre.NotificationDisplay.severity.information)
        {
            // Builds a fresh notification tagged with the field name and severity; the two texts
            // are joined with one space.
            log = new GeneralUserControls.NotificationCentre.Notification(field, sev);
            log.Message = Errormessage + " " + Explainmessage;
            // Only error notifications start expanded; every other severity is collapsed.
            log.Expand = true;
            if (sev != GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error)
                log.Expand = false;

            // Without a subscriber the notification is built but goes nowhere.
            if (Notifying != null)
                Notifying(this, log);
        }

        /// <summary>
        /// Set input file definition to label on screen
        /// </summary>
        private void SetInputField()
        {
            // Starts from the plain "Input" label, so clearing the input also resets the label
            // text.
            txtblckInput.Text = "Input";
            if (_FileWithInputData != null && _FileWithInputData.LocalPath.Length > 0)
            {
                txtblckInput.Text = ArrangeFileName("Input: " + _FileWithInputData.LocalPath, 50);
                txtblckInput.ToolTip = _FileWithInputData.LocalPath;

                // No output chosen yet, so one is derived from the input path by inserting "_exp"
                // before the extension.
                if (_FileForOutputData == null)
                {
                    // determine outputfile on the basis of input
                    // create default output text

                    string outputFile = string.Empty;
                    // cp is the index where the extension starts. For C:\data\pts.txt (15
                    // characters, extension ".txt" of 4), cp is 11 and the result is
                    // C:\data\pts_exp.txt. A path without an extension gives cp equal to its
                    // length, so "_exp" is simply appended.
                    int cp = _FileWithInputData.LocalPath.Length - Path.GetExtension(_FileWithInputData.LocalPath).Length;
                    if (cp > 0)
                    {
                        outputFile = _FileWithInputData.LocalPath.Insert(cp, "_exp");
                    }
                    else
                    {
                        outputFile = _FileWithInputData.LocalPath + "_exp";
                    }

                    // Built from a LocalPath taken from a file Uri, so the string is an absolute
                    // path, which the Uri constructor requires.
                    _FileForOutputData = new Uri(outputFile);
                    SetOutputField();
                }
                else 
                {
                    // change color to indicate output is changed for next time
                    string text = txtblckOutput.Text;
                    // The red colour marks that the output was kept from an earlier choice while
                    // the input changed. The next SetOutputField call resets it to black.
                    txtblckOutput.Foreground = Brushes.Red;
                    txtblckOutput.Text = text;
                }

            }
            else
            {
                // input in empty, output should also be emtpy
                if (_FileForOutputData != null && _FileForOutputData.LocalPath.Length > 0)
                {
                    // An input that has been removed also drops the output, so that a later input
                    // gets a fresh default output name.
                    _FileForOutputData = null;
                }

                SetOutputField();
            }
        }

        /// <summary>
        /// Set output file definition to label on screen
        /// Output file is not allow to have filepath shared with input
        /// </summary>
        private void SetOutputField()
        {
            // Resetting to black here clears the red "kept output" marker that SetInputField may
            // have set.
            txtblckOutput.Foreground = Brushes.Black;
            txtblckOutput.Text = "Output";
            if (_FileForOutputData != null && _FileForOutputData.LocalPath.Length > 0) 
            {
                txtblckOutput.Text = ArrangeFileName("Output: " + _FileForOutputData.LocalPath, 50);
                txtblckOutput.ToolTip = _FileForOutputData.LocalPath;
            }
        }

        /// <summary>
        /// Cut path in the middle (replace with ...) to visualisation on screen
        /// (limited space available)
        /// </summary>
        /// <param name="path">scource file name</param>
        /// <param name="maxchar">most char's allowed</param>
        /// <returns>mutated file name</returns>
        private string ArrangeFileName(string path, int maxchar)
        {
            // Shortens the text to at most maxchar characters while keeping the file name at the
            // end.
            if (path.Length <= maxchar)
            {
                return path;
            }

            // end starts at the last backslash, so it includes the separator. Without any
            // backslash the whole text counts as the end part.
            int slash = path.LastIndexOf("\\");
            string end = slash >= 0 ? path.Substring(slash) : path;
            if (end.Length > maxchar - 3)
            {
                // Keeps only the last maxchar - 3 characters so that there is room for the "...".
                end = end.Substring(end.Length - (maxchar - 3));
            }
            // The result always has exactly maxchar characters. For a 70-character path ending in
            // \file.txt (9 characters) with maxchar 50, it keeps the first 38 characters, then
            // "...", then \file.txt. If end had to be trimmed, the prefix is empty and the text
            // starts with "...".
            return path.Substring(0, maxchar - end.Length - 3) + "..." + end;
        }

        /// <summary>
        /// Action on click Hit button
        /// Start batch action (start compute)
        /// </summary>
        private void btnCompute_Click(object sender, RoutedEventArgs e)
        {
            // The Hit button does nothing unless a host has subscribed to StartCompute.
            if (StartCompute != null)
            {
                // inform user controler of base controler
                StartCompute(this, e);
            }                        
        }
        #endregion
        ///==========================================================
        #region Properties
        /// <summary>
        /// Flag if userinterface is editable
        /// if hit button is disabled within the subcontroller, the hit button is disabled and vica versa
        /// </summary>
        public bool ActivateComputeButton
        {
            // Reads and writes the button's IsEnabled directly, so there is no separate state to
            // keep in sync.
            set { btnCompute.IsEnabled = value; }
            get { return btnCompute.IsEnabled; }
        }

        /// <summary>
        /// Displayed action header
        /// Returns current action header, can be used for logging (direction of transformation)
        /// </summary>
        public string ActionHeader
        {
            set { txtblkActionHeader.Text = value; }
            get { return txtblkActionHeader.Text; }        
        }

        /// <summary>
        /// String with current ActionHeader with underscore replacing the blanks
        /// </summary>
        public string ActionHeaderWOB()
        {
            // Replaces spaces only; other characters stay as they are. For example, "A to B"
            // becomes "A_to_B".
            return ActionHeader.Replace(' ', '_');
        }

        /// <summary>
        /// Set to add user controls in 'from' panel
        /// </summary>
        public UserControl AddPanel1Control
        {
            // Write-only in practice: each assignment appends another control to the "from" panel
            // and the getter returns null. Panel 2 is the parameter panel and panel 3 is the "to"
            // panel.
            set { this.stkpnlFrom.Children.Add(value); }            
            get { return null; }            
        }

        /// <summary>
        /// Set to add user controls in 'to' panel
        /// </summary>
        public UserControl AddPanel3Control
        {
            set { this.stkpnlTo.Children.Add(value); }
            get { return null; }            
        }
     
        /// <summary>
        /// Set to add user controls in 'param' panel
        /// </summary>
        public UserControl AddPanel2Control
        {
            set { this.stkpnlParams.Children.Add(value); }
            get { return null; }
        }

        /// <summary>
        /// Clear user control from input 
        /// </summary>
        public void ClearPanel1()
        {
            stkpnlFrom.Children.Clear();
        }

        /// <summary>
        /// Clear user control from parameter 
        /// </summary>
        public void ClearPanel2()
        {
            stkpnlParams.Children.Clear();
        }

        /// <summary>
        /// Clear user control from output 
        /// </summary>
        public void ClearPanel3()
        {
            stkpnlTo.Children.Clear();
        }
        #endregion 
        ///==========================================================
        #region methods
        /// <summary>
        /// Copy or paste point
        /// </summary>
        public virtual void SetPointFromClipBoard(object PointFromCB) { }

        /// <summary>
        /// Generic catch of copy/paste event
        /// </summary>
        /// <param name="attrib"></param>
        public void CopyPastePoint(CBAttrib attrib)
        {
            // Forwards the clipboard request to the host, if one has subscribed, with the
            // attributes unchanged.
            if (CBAction != null)
            {
                CBAction(this, attrib);
            }             
        }

        /// <summary>
        /// Hook for subclasses; the base version ignores the datum id.
        /// </summary>
        public virtual void SetDatum(String datumID){}

        #region PoI
        /// <summary>
        /// Hook for subclasses to reload their POI list; the base version does nothing.
        /// </summary>
        public virtual void RefreshPOIList(String DBName, Boolean changed){}
        #endregion

        #endregion 
        ///==========================================================
        #region events

        /// <summary>
        /// wait for response
        /// </summary>
        /// <param name="wait"></param>
        public void Wait(bool wait)
        {
            // Changes only the WaitSens element's cursor; it does not block the UI thread.
            if (wait)
                WaitSens.Cursor = Cursors.Wait;
            else
                WaitSens.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Set input file browser
        /// </summary>
        public void SetInputFlatFile(object sender, EventArgs e)
        {
            // The sender is expected to be a MenuItem. Checking it opens the file browser, and
            // unchecking it clears the input file and the batch input name.
            if ((sender as MenuItem).IsChecked)
            {                            
                GeneralUserControls.FileExplorerSet set = new GeneralUserControls.FileExplorerSet();
                // Limits the browser to .dat and .txt flat files. The "IFF" tag is the value
                // SetBatchDataToCheck treats as a flat-file input.
                set.Mask = "dat;txt";
                set.FileModus = GeneralUserControls.FileExplorer.FileExplorerMode.FileSelectOK;
                set.FolderModus = GeneralUserControls.FileExplorer.FileExplorerMode.Folders;
                set.RootFolder = null;
                set.Tag = "IFF";

                StartFFBrowser(sender, set);

            }
            else
            {
                FileWithInputData = null;
                if (BatchData != null)
                {
                    // After the setter has run, FileWithInputData is null, so this clears the
                    // batch input name as well.
                    BatchData.filenameIn = FileWithInputData;
                }
            }
        }
        /// <summary>
        /// Set input file browser
        /// </summary>
        public void SetInputXmlFile(object sender, EventArgs e)
        {
            // Same flow as SetInputFlatFile, but for XML input files tagged "IXML".
            if ((sender as MenuItem).IsChecked)
            {
                GeneralUserControls.FileExplorerSet set = new GeneralUserControls.FileExplorerSet();
                set.Mask = "xml";
                set.FileModus = GeneralUserControls.FileExplorer.FileExplorerMode.FileSelectOK;
                set.FolderModus = GeneralUserControls.FileExplorer.FileExplorerMode.Folders;
                set.RootFolder = null;
                set.Tag = "IXML";

                StartFFBrowser(sender, set);

            }
            else
            {
                FileWithInputData = null;

                if (BatchData != null)
                {
                    BatchData.filenameIn = FileWithInputData;
                }
            }
        }

        /// <summary>
        /// Set output file browser
        /// </summary>
        public void SetOutputFile(object sender, EventArgs e)
        {
            // The create modes let the user name a new file or folder. The "out" tag makes
            // SetBatchDataToCheck store the choice as the batch output.
            if ((sender as MenuItem).IsChecked)
            {
                GeneralUserControls.FileExplorerSet set = new GeneralUserControls.FileExplorerSet();
                set.Mask = "";
                set.FileModus = GeneralUserControls.FileExplorer.FileExplorerMode.CreateFileSelectOK;
                set.FolderModus = GeneralUserControls.FileExplorer.FileExplorerMode.CreateFolder;
                set.RootFolder = null;
                set.Tag = "out";

                StartFFBrowser(sender, set);
            }
            else
            {
                FileForOutputData = null;

                if (BatchData != null)
                {
                    BatchData.filenameOut = FileForOutputData;
                }
            }
        }

        
        /// <summary>
        /// Chooses a POI export file. The "exp" tag makes SetBatchDataToCheck build an XML schema
        /// and set ExportPoi, and unchecking the item undoes both the output and ExportPoi.
        /// </summary>
        public void SetExportPOIfile(object sender, EventArgs e)
        {
            if ((sender as MenuItem).IsChecked)
            {
                GeneralUserControls.FileExplorerSet set = new GeneralUserControls.FileExplorerSet();
                set.Mask = "";
                set.FileModus = GeneralUserControls.FileExplorer.FileExplorerMode.CreateFileSelectOK;
                set.FolderModus = GeneralUserControls.FileExplorer.FileExplorerMode.CreateFolder;
                set.RootFolder = null;
                set.Tag = "exp";

                StartFFBrowser(sender, set);
            }
            else
            {
                FileForOutputData = null;
                ExportPoi = false;
                if (BatchData != null)
                {
                    BatchData.filenameOut = FileForOutputData;
                }
            }
        }
        /// <summary>
        /// Start File explorer (for input and output file in batch)
        /// </summary>
        /// <param name="sender">origianl sender</param>
        /// <param name="fileExplorSet">File explorer settings</param>
        private void StartFFBrowser(object sender, GeneralUserControls.FileExplorerSet fileExplorSet)
        {
            // Passes the original sender on, so handlers see the menu item and not this control.
            // The FileExplorerSet is used as the event data.
            if (EHFileBrowserPage != null)
            {
                EHFileBrowserPage(sender, fileExplorSet);
            }
        }

        /// <summary>
        /// Event handling of invoking batch for GPScom
        /// </summary>
        /// <param name="BatchP1">Action initialisation</param>
        /// <param name="UserDataFormat">chosen data format</param>
        public void InvokeBatch(XElement BatchP1, PCXLibrary.DataFormat UserDataFormat)
        {
            // A real run, not a check, so any later schema request asks for the cleaned schema
            // instead of the template.
            this.checkMode = false;

            // Without a Batch subscriber nothing is built, and BatchData is kept for a later
            // attempt.
            if (Batch != null)
            {
                string Response = this.DoBatching(BatchP1, UserDataFormat);

                // Wraps the full request XML string together with the value 1 into the log that
                // the host receives.
                PCXDataLayer.CalculationLog calculationLog = new PCXDataLayer.CalculationLog(Response, 1);
                Batch(this, calculationLog);
                // Clearing BatchData makes the next check start from a fresh DataCheck instead of
                // reusing this run's format and files.
                BatchData = null;   // left over from checkbatch        
            }
        }

        /// <summary>
        /// Check result 
        /// </summary>
        /// <param name="BatchResult">return of web service</param>
        /// <returns>elements of response</returns>
        public batchResult CheckBatchResult(string BatchResult)
        {
            //deserialize
            batchResult br = new batchResult(BatchResult);

            // Only wraps the raw service response in a batchResult; the parsing happens in that
            // constructor.
            return br;
        }

        /// <summary>
        /// Do batching
        /// </summary>
        /// <param name="BatchP1">batch start element</param>
        /// <param name="UserDataFormat">chosen data format</param>
        private string DoBatching(XElement BatchP1, PCXLibrary.DataFormat UserDataFormat)
        {
            // Without BatchData the request is returned unchanged. Otherwise BatchP1 must already
            // contain a "batch" child, as SetBatchInput builds, because the inputInformation
            // element is added to it.
            if (BatchData != null)
            {
                // Flat files need regular expressions and format flags for both directions; XML
                // input only needs the schema stored in matchline.
                if (BatchData.TypeOfData == FeatureXML.DataCheck.DataFormat.flatfile)
                {
                    XElement regexIn = new XElement("regexIn");
                    XElement dataformatIn = new XElement("dataFormatIn");
                    XElement regexOut = new XElement("regexOut");
                    XElement dataformatOut = new XElement("dataFormatOut");
                    String comment = string.Empty;
                    int match = 0;

                    EnumFormatOfData ffdata = new EnumFormatOfData();
                    // FindEnums chooses which of the four format fields apply to the current
                    // settings tab. Input fields fill the "In" elements and the comment and match
                    // data using GetRegex(true), and output fields fill the "Out" elements using
                    // GetRegex(false). If both a Cart and a Geo field appear for one direction,
                    // the later one wins.
                    foreach (EnumFormatOfData.FormatOfData field in ffdata.FindEnums(SettingsTabToUse))
                    {
                        switch (field)
                        {
                            case EnumFormatOfData.FormatOfData.CartOut:
                                regexOut.Value = UserDataFormat.OutCart.GetRegex(false);
                                dataformatOut.Value = UserDataFormat.OutCart.GetMetaFlags().ToString();
                                break;
                            case EnumFormatOfData.FormatOfData.CartIn:
                                regexIn.Value = UserDataFormat.InCart.GetRegex(true);
                                comment = UserDataFormat.InCart.comment_char;
                                match = UserDataFormat.InCart.MatchGroups();
                                dataformatIn.Value = UserDataFormat.InCart.GetMetaFlags().ToString();
                                break;
                            case EnumFormatOfData.FormatOfData.GeoOut:
                                regexOut.Value = UserDataFormat.OutGeo.GetRegex(false);
                                dataformatOut.Value = UserDataFormat.OutGeo.GetMetaFlags().ToString();
                                break;
                            case EnumFormatOfData.FormatOfData.GeoIn:
                                regexIn.Value = UserDataFormat.InGeo.GetRegex(true);
                                comment = UserDataFormat.InGeo.comment_char;
                                match = UserDataFormat.InGeo.MatchGroups();
                                dataformatIn.Value = UserDataFormat.InGeo.GetMetaFlags().ToString();
                                break;
                            default:
                                break;
                        }
                    }
                                        
                    //create default output text
                    if (FileForOutputData == null)
                    {
                        string outputFile = string.Empty;
                        // Same "_exp" derivation as SetInputField. This branch relies on
                        // FileWithInputData being set, because it reads its LocalPath without a
                        // check.
                        int cp = FileWithInputData.LocalPath.Length - Path.GetExtension(FileWithInputData.LocalPath).Length;

                        if (cp > 0)
                        {
                            outputFile = FileWithInputData.LocalPath.Insert(cp, "_exp");
                        }
                        else
                        {
                            outputFile = FileWithInputData.LocalPath + "_exp";
                        }

                        // Assigning through the property also refreshes the output label.
                        FileForOutputData = new Uri(outputFile);

                    }

                    // Builds inputInformation from the batch type, comment character, match group
                    // count and both file Uris written as text, followed by the four regex and
                    // format elements. Any element whose field was not selected stays empty.
                    XElement elem = new XElement("inputInformation",
                    new XElement("batchType", BatchData.TypeOfData),
                    new XElement("commentChar", comment),
                    new XElement("nrMatchGroups", match),
                        new XElement("inputFile", FileWithInputData),
                        new XElement("outputFile", FileForOutputData)
                        );


                    elem.Add(regexIn);
                    elem.Add(dataformatIn);
                    elem.Add(regexOut);
                    elem.Add(dataformatOut);
                    // The information goes inside the existing "batch" element, next to trxID,
                    // action and the flags.
                    BatchP1.Element("batch").Add(elem);                    
            
                }
                else
                {
                    // For XML data an output name is derived only when an input exists; otherwise
                    // both file elements may be written empty.
                    if (FileForOutputData == null && FileWithInputData != null)
                    {
                        //create default output text
                        string outputFile = string.Empty;
                        int cp = FileWithInputData.LocalPath.Length - Path.GetExtension(FileWithInputData.LocalPath).Length;

                        if (cp > 0)
                        {
                            outputFile = FileWithInputData.LocalPath.Insert(cp, "_exp");
                        }
                        else
                        {
                            outputFile = FileWithInputData.LocalPath + "_exp";
                        }

                        FileForOutputData = new Uri(outputFile);
                    }

                    // XsdString carries the schema text that SetBatchXml placed in matchline.
                    XElement elem = new XElement("inputInformation",
                   new XElement("batchType", BatchData.TypeOfData),
                   new XElement("XsdString", BatchData.matchline),
                               new XElement("inputFile", FileWithInputData),
                               new XElement("outputFile", FileForOutputData));

                    BatchP1.Element("batch").Add(elem);
                }
            }

            // Returns the whole request, including anything added above, as XML text.
            return BatchP1.ToString();
        }

        /// <summary>
        /// Create DataCheck object, batch information and set file to check
        /// </summary>
        /// <param name="fileToCheck"></param>
        /// <param name="dataFormat"></param>
        public void SetBatchDataToCheck(Uri fileToCheck, String dataFormat)
        {
            // Marks check mode before any schema is built, so CreateFeatureSchema2 asks
            // GetModuleInputSchema for the template form.
            this.checkMode = true;

            // dataFormat is the FileExplorerSet tag. Any unknown value only sets checkMode. The
            // "IFF" path needs a GetIODataFormat override that returns a format for the fields
            // FindEnums reports, because the base version returns null.
            if (dataFormat.CompareTo("IFF") == 0)
            {
                //set batch information
                SetBatchFF(GetIODataFormat());

                //set file
                BatchData.filenameIn = fileToCheck;
            }
            else if (dataFormat.CompareTo("IXML") == 0)
            {
                // Builds the combined module schema and stores it as the XML batch description,
                // then records the chosen file as input.
                SetBatchXml(CreateFeatureSchema2());

                //set file
                BatchData.filenameIn = fileToCheck;
            }
            else if (dataFormat.CompareTo("out") == 0)
            {
                // Only the output name is recorded here; the data type and format are left as they
                // are.
                if (BatchData == null)
                {
                    BatchData = new FeatureXML.DataCheck();
                }

                BatchData.filenameOut = fileToCheck;
            }
            else if(dataFormat.CompareTo("exp") == 0)
            {
                // Like "IXML", but the chosen file becomes the output, and ExportPoi tells later
                // steps that a POI export is wanted.
                SetBatchXml(CreateFeatureSchema2());
                BatchData.filenameOut = fileToCheck;
                //Indicate exportfile
                ExportPoi = true;
            }

        }
            /// <summary>
            /// Set BatchData class (with syntax Info)
            /// </summary>
            /// <param name="UserDataFormat"></param>
            private void SetBatchFF(PCXLibrary.DataFormat UserDataFormat)
            {
                // Collects the input-side regex, match group count and comment character. Output
                // fields are visited but store nothing.
                String regex = String.Empty;
                String comment = String.Empty;
                int match = 0;

                EnumFormatOfData ffdata = new EnumFormatOfData();
                foreach (EnumFormatOfData.FormatOfData field in ffdata.FindEnums(SettingsTabToUse))
                {
                    switch (field)
                    {
                        case EnumFormatOfData.FormatOfData.CartOut:
                            UserDataFormat.OutCart.GetRegex(false);
                            break;
                        case EnumFormatOfData.FormatOfData.CartIn:
                            regex = UserDataFormat.InCart.GetRegex(true);
                            match = UserDataFormat.InCart.MatchGroups();
                            comment = UserDataFormat.InCart.comment_char;
                            break;
                        case EnumFormatOfData.FormatOfData.GeoOut:
                            UserDataFormat.OutGeo.GetRegex(false);
                            break;
                        case EnumFormatOfData.FormatOfData.GeoIn:
                            regex = UserDataFormat.InGeo.GetRegex(true);
                            match = UserDataFormat.InGeo.MatchGroups();
                            comment = UserDataFormat.InGeo.comment_char;
                            break;
                        default:
                            break;
                    }
                }

                // A DataCheck that already exists is reused, so file names set earlier survive
                // while the format details are overwritten.
                if (this.BatchData == null)
                {
                    this.BatchData = new FeatureXML.DataCheck();
                }

                BatchData.CommentChar = comment;
                BatchData.matchline = regex;
                BatchData.NrMatchGroups = match;
                // Marks the data as a flat file, which sends DoBatching into its regex branch.
                BatchData.TypeOfData = FeatureXML.DataCheck.DataFormat.flatfile;
            }

            /// <summary>
            /// Set BatchData class (with Template info)
            /// </summary>
            /// <param name="DataTemplate">created template from module</param>
            private void SetBatchXml(String DataTemplate)
            {
                // Reuses an existing DataCheck in the same way as SetBatchFF, overwriting only the
                // type and matchline.
                if (this.BatchData == null)
                {
                    this.BatchData = new FeatureXML.DataCheck();
                }

                BatchData.TypeOfData = FeatureXML.DataCheck.DataFormat.xml;
                BatchData.matchline = DataTemplate;               
            }
            #endregion
            #region check cartesian DB
            /// <summary>
            /// Convert input file to feature to store in the database
            /// </summary>
            public void StoreFeatureToDB(PcxFeature feature, String datum, String action, String source, String originator, String DBName = "")
            {
                // Method code 1, read by the PoiDBEvent handler as a store request.
                int method = 1;                    // STORE

                // make selected feature in the Xml format to save
                XElement PCXFeature = new XElement("PCXFeature");

                // The type is the feature's special part and type joined by an underscore, the
                // same form as FilterFeature's default "geo_POINT".
                string type = string.Format("{0}_{1}", feature.GetFeatureSpecial(), feature.GetFeatureType());

                PCXFeature.Add(new XElement("pcxType", type));
                PCXFeature.Add(new XElement("pcxDatum", datum));
                // The XML is PCXFeature containing pcxType, pcxDatum, pcxCartAcc and a featureset
                // that wraps the feature's own element.
                PCXFeature.Add(new XElement("pcxCartAcc", feature.CartesianXYZ));

                XElement featureSet = new XElement("featureset");

                featureSet.Add(feature.Feature());
                PCXFeature.Add(featureSet);

                // The POI meta and event are built only when a handler is listening; otherwise the
                // XML is thrown away.
                if (PoiDBEvent != null)
                {
                    
                    // Only the action (lower-cased), source and originator come from the caller;
                    // the remaining values are left null or set to "draft".
                    PCXLibrary.POI.PoiMeta poiMeta = new PCXLibrary.POI.PoiMeta(null, // use default poikey
                                                             null, // use default projectKey
                                                             action.ToLower(),              
                                                             source,
                                                             originator,
                                                             null, //use default status (draft);
                                                             null, //use default timestampt
                                                             null, //use default keycode
                                                             "draft"); // set locked to draft
                    
                    PCXLibrary.POI.PoiFeature poiFeature = new PCXLibrary.POI.PoiFeature(PCXFeature,poiMeta);                
                    
                    PCXLibrary.POI.DBEvent dbEvent = new PCXLibrary.POI.DBEvent(method, poiFeature, DBName,type);

                    PoiDBEvent(this, dbEvent);
                }
            }

            /// <summary>
            /// Builds the same PCXFeature XML as StoreFeatureToDB but sends a different method
            /// code.
            /// </summary>
            public void UpdateFeature(PcxFeature feature, string datum, string action, string source, string originator, string DBName = "")
            {
                
                int method = 4;                    // UPDATE
                // 4 plus 8 gives 12, which combines the update and history values in a single
                // code.
                method += 8;                       // make history

                XElement PCXFeature = new XElement("PCXFeature");
                string type = string.Format("{0}_{1}", feature.GetFeatureSpecial(), feature.GetFeatureType());

                PCXFeature.Add(new XElement("pcxType", type));
                PCXFeature.Add(new XElement("pcxDatum", datum));
                PCXFeature.Add(new XElement("pcxCartAcc", feature.CartesianXYZ));

                XElement featureSet = new XElement("featureset");
                featureSet.Add(feature.Feature());
                PCXFeature.Add(featureSet);


                if (PoiDBEvent != null)
                {

                    PCXLibrary.POI.PoiMeta poiMeta = new PCXLibrary.POI.PoiMeta(null, // use default poikey
                                                             null, // use default projectKey
                                                             action.ToLower(),
                                                             source,
                                                             originator,
                                                             null, //use default status (draft);
                                                             null, //use default timestampt
                                                             null, //use default keycode
                                                             "draft"); // set locked to draft

                    PCXLibrary.POI.PoiFeature poiFeature = new PCXLibrary.POI.PoiFeature(PCXFeature, poiMeta);

                    PCXLibrary.POI.DBEvent dbEvent = new PCXLibrary.POI.DBEvent(method, poiFeature, DBName,type);

                    PoiDBEvent(this, dbEvent);
                }
            }

            /// <summary>
            /// Set DBName to Filter, no poifeature involved
            /// </summary>
            /// <param name="DBName">Database name of search request</param>
            public void FilterFeature(String DBName, String FeatureType = "geo_POINT")
            {
                // Method code 2 with no feature, so the event carries only the database name and
                // feature type.
                int method = 2;                    // FILTER

                PCXLibrary.POI.DBEvent dbEvent = new PCXLibrary.POI.DBEvent(method, null, DBName, FeatureType);

                PoiDBEvent(this, dbEvent);
            }

            #region create Export file
            /// <summary>
            /// Dissolve selected POI-key to add to exp file
            /// </summary>
            public void CreateExportPoiSelection()
            {
                // Collects the selected POIs into a PCXFeatures/PCXModule tree named after the
                // ActionHeader. selectedPLCP1, KnownPOIDB, _FileForOutputData and PCTransDataLayer
                // must all be set before calling.
                XElement root = new XElement("PCXFeatures");
                XElement parentElem = new XElement("PCXModule", new XAttribute("name", ActionHeader));

                //get recordS based on selected POI key
                PCXLibrary.POI.PoiFeature poi;
                // Selected keycodes
                foreach (String selectedPl in selectedPLCP1)
                {
                    // Looks up each selected key with an empty second argument.
                    poi = KnownPOIDB.GetFeature(selectedPl, "");

                    // POIs whose geo feature gives no input feature are skipped.
                    if (poi.FeatureGeo.ToInputFeature() != null)
                    {
                        parentElem.Add(poi.FeatureGeo.ToInputFeature());
                    }
                }

                root.Add(parentElem);

                //Create export file based on POI input File, flag for Poi add so no existing POIpoint input file found check
                String FileWithPoi = _FileForOutputData.LocalPath;
                // Inserts "_POIf" before the output file's extension. For example,
                // C:\data\pts_exp.txt becomes C:\data\pts_exp_POIf.txt.
                int indexOfEx = FileWithPoi.Length - Path.GetExtension(FileWithPoi).Length;
                if (indexOfEx > 0)
                {
                    FileWithPoi = _FileForOutputData.LocalPath.Insert(indexOfEx, "_POIf");
                }
                else
                {
                    FileWithPoi = _FileForOutputData.LocalPath + "_POIf";
                }

                // The POI file becomes the new input. Because the backing field is written
                // directly, the input label is not updated and no default output is derived.
                _FileWithInputData = new Uri(FileWithPoi);

                String message = PCTransDataLayer.CreateFileForPoiData(_FileWithInputData, root);

                // The data layer reports failure inside the returned text, so the check looks for
                // the "<error>" substring.
                if (message.Contains("<error>"))
                {
                    notify(this.ActionHeader, message, "on create POI input file", GeneralUserControls.NotificationCentre.NotificationDisplay.severity.error);
                }
            }
            #endregion
        #endregion

            #region create XML element
            /// <summary>
            /// Builds a step element: "from" holds the source feature, "to" holds the target only
            /// if one is given, and "input" holds an embedded feature template when the rule below
            /// allows it.
            /// </summary>
            public XElement CreateStep(PcxFeature srcCRS,PcxFeature tgtCRS, XElement InputElement, int TemplateFiles)
            {
                //From
                XElement taskStep = new XElement("from");
                XElement PCXFeature = new XElement("PCXFeature");
                PCXFeature.Add(srcCRS.Feature());
                taskStep.Add(PCXFeature);

                //To 
                XElement toStep = null;
                if (tgtCRS != null)
                {
                    toStep = new XElement("to");
                    XElement toPCXFeature = new XElement("PCXFeature");
                    toPCXFeature.Add(tgtCRS.Feature());
                    toStep.Add(toPCXFeature);
                }

                //Input
                XElement inputStep = new XElement("input");
                if (InputElement != null)
                {
                    // Input is embedded when TemplateFiles is positive, or when it is zero and no
                    // input file has been chosen. A negative value never embeds input.
                    if (TemplateFiles > 0 || (TemplateFiles == 0 && this.FileWithInputData == null))
                    {
                        XElement template = new XElement("PCXFeatures");
                        // Uses the current tick count as a starting id, and each further feature
                        // in the loop takes the next number, giving ids such as FTX_n, FTX_n+1.
                        long key = DateTime.Now.Ticks;//start with unique number
                        XElement module = new XElement("PCXModule", new XAttribute("name", ActionHeader));

                        // A polygonfeatures element is split so that each featureset gets its own
                        // PCXFeature and id. Because those featuresets already have a parent, LINQ
                        // to XML adds copies of them.
                        if (InputElement.Name.ToString().CompareTo("polygonfeatures") == 0)
                        {
                            foreach (XElement pointTeller in InputElement.Elements("featureset"))
                            {
                                XElement featureL1 = new XElement("PCXFeature");
                                featureL1.Add(new XElement("featureID", string.Format("FTX_{0}", key)));
                                featureL1.Add(pointTeller);
                                module.Add(featureL1);

                                key++;
                            }
                        }
                        else
                        {
                            XElement featureL1 = new XElement("PCXFeature");
                            featureL1.Add(new XElement("featureID", string.Format("FTX_{0}", key)));
                            featureL1.Add(InputElement);
                            module.Add(featureL1);
                        }

                        template.Add(module);
                        inputStep.Add(template);
                    }
                }

                //Step
                XElement step = new XElement("step");
                step.Add(taskStep);

                if (toStep != null)
                {
                    step.Add(toStep);
                }

                step.Add(inputStep);

                return step;
            }

            /// <summary>
            /// Builds the PCTransAction root with a batch child holding a tick-based trxID, the
            /// action and the flags, followed by up to three steps. DoBatching later adds
            /// inputInformation to that batch child.
            /// </summary>
            public XElement SetBatchInput(XElement step1, XElement step2, XElement batchFlags, String action, XElement step3 = null)
            {
                XElement task = new XElement("PCTransAction");
                //Batch requirements
                XElement batch = new XElement("batch");
                batch.Add(new XElement("trxID", string.Format("TRX_{0}", DateTime.Now.Ticks)));
                batch.Add(new XElement("action", action));
                batch.Add(batchFlags);

                task.Add(batch);
                task.Add(step1);

                if (step2 != null)
                {
                    task.Add(step2);
                }

                if (step3 != null)
                {
                    task.Add(step3);
                }

                return task;

            }

            #endregion
            #region services
            /// <summary>
            /// make output to printer
            /// </summary>
            public void report()
            {
                // Prints this whole control as a visual, with an empty job description, only if
                // the user confirms the dialog.
                System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    printDialog.PrintVisual(this, "");
                }                
            }

            /// <summary>
            /// Make sure there is a valid point available based on the filled in input
            /// </summary>
            /// <param name="InputPoint">Input point</param>
            /// <returns>false: invalid point, true: valid point</returns>
            public bool IsValidPoint(double[] InputPoint)
            {
                // The array needs at least two elements. X and Y must not be NaN. An array of
                // exactly three values needs a third that is not NaN, and a longer array needs at
                // least one value from index 2 onward that is not NaN. For example, [1,2,NaN,5] is
                // valid, while [1,2,NaN] and [1,2] are not.
                bool validity = false;

                if (!Double.IsNaN(InputPoint[0]) && !Double.IsNaN(InputPoint[1]))
                {
                    if (InputPoint.Count() == 3 && !Double.IsNaN(InputPoint[2]))
                    {
                        validity = true;
                    }
                    else if (InputPoint.Count() > 3)
                    {
                        for (int i = 2; i < InputPoint.Count(); i++)
                        {
                            if (!Double.IsNaN(InputPoint[i]))
                            {
                                validity = true;
                            }
                        }
                    }
                }

                return validity;
            }

            /// <summary>
            /// convert datum file to get axis and flattening
            /// </summary>
            /// <param name="DatumInXmlstring">datum as xmlstring</param>
            /// <returns>split up seperate axis and flattening,</returns>
            public AxisAndFlattening GetAxisFlat(String DatumInXmlstring)
            {
                AxisAndFlattening axisFlatten = new AxisAndFlattening();

                // A fixed "." decimal separator makes values such as 6378137.0 parse the same way
                // under any culture.
                NumberFormatInfo provider = new NumberFormatInfo();
                provider.NumberDecimalSeparator = ".";

                //convert string to xelement
                try
                {
                    XElement Datum = XElement.Parse(DatumInXmlstring);

                    // Expects a root element with a datum/ellipsoide child holding name, axis_a
                    // and flattening. Without a datum child the object is returned with its
                    // default values.
                    if (Datum.Elements("datum").Count() > 0)
                    {
                        XElement ellipsoide = Datum.Element("datum").Element("ellipsoide");

                        axisFlatten.Ellips = ellipsoide.Element("name").Value;
                        axisFlatten.Axis = Convert.ToDouble(ellipsoide.Element("axis_a").Value, provider);
                        axisFlatten.Flattening = Convert.ToDouble(ellipsoide.Element("flattening").Value, provider);
                    }
                }
                catch (Exception)
                {
                    // Any parse or lookup failure marks both numbers as NaN; Ellips keeps whatever
                    // value it had already been given.
                    axisFlatten.Axis = Double.NaN;
                    axisFlatten.Flattening = Double.NaN;
                }


                return axisFlatten;
            }

            #endregion

            /// <summary>
            /// Clicking the documentation image asks the host to open the documentation view.
            /// </summary>
            private void imgDocu_MouseUp(object sender, MouseButtonEventArgs e)
            {
                if (StartDocView != null)
                    StartDocView(this, new EventArgs());
            }

            /// <summary>
            /// Create feature schema in which the schemas of all the steps in the modules are combined. It also inserts columns with the used syntax in the input file.
            /// </summary>
            private String CreateFeatureSchema2()
            {
                // GetModuleInputSchema must fill InputSchema before the FeatureSchema is built.
                // Emptying it afterwards stops a later call from reusing a stale schema.
                GetModuleInputSchema(checkMode);
                FeatureXML.FeatureSchema f2 = new FeatureXML.FeatureSchema(InputSchema);
                InputSchema = string.Empty;

                return f2.ToString();
            }

            #region virtual methods
            /// <summary>
            /// Hooks for subclasses that do nothing in the base control.
            /// </summary>
            public virtual void SetIODataFormat(PCXLibrary.DataFormat DF) { }

            public virtual void SetBatchResult(String batchResult) { }

            public virtual void GetViewDataObject() { }

            //Create batch files
            public virtual void CreateBatchFiles(int FileCreateOption) { }

            /// <summary>
            /// Hook for subclasses; the base version ignores both Uris.
            /// </summary>
            public virtual void SetFilesToHash(Uri dataFile, Uri hashFile) { }

            /// <summary>
            /// Implement returning the selected right IO dataformats
            /// </summary>
            public virtual PCXLibrary.DataFormat GetIODataFormat() { return null; }

            /// <summary>
            /// Module-specific method to create a module schema
            /// </summary>
            public virtual String CreateFeatureSchema()
            {
                // The base version returns only "True" or "False" from checkMode, not an actual
                // schema.
                return this.checkMode.ToString();
            }

            /// <param name="template">true: returns template False: returns cleaned schema</param>
            public virtual void GetModuleInputSchema(Boolean template) { }


            #endregion

        }
    }
