/*
 * Builds a hashing form in code from an algorithm combobox, file fields, a digest text field and a
 * checkbox. The constructor flag picks one of two layouts. Check mode shows the data file, the
 * digest file, an "or" divider, the digest text and the algorithm. Create mode shows the
 * algorithm, the data file and a "Create Digest file" checkbox, and adds an "All" option. Clicking
 * a file label raises FileBrowser with a FileExplorerSet. The panel gets no result back from that
 * event; the FileWithData and FileWithDigest setters store a Uri and show its local path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GeneralUserControls;

namespace PCXUserControls
{
    /// <summary>
    /// This Panel gives the possibility to calculate
    /// the Hash Digest of a file or to compare a file's
    /// digest with a given hash digest.
    /// </summary>
    public partial class HashingPanel : UserControl
    {
        public event EventHandler<FileExplorerSet> FileBrowser;
        public event EventHandler<GeneralControls.ChangedDataType> DataChanged;

        /// <summary>
        /// These controls are created in InitializeFields instead of XAML, and only the ones that
        /// SetFields adds to stkpnlLeden appear on screen.
        /// </summary>
        private BaseSingleVink CreateHashFile;
        private StringBase DataFile;
        private StringBase DigestFile;
        private StringBase DigestString;
        private ComboxBase HashAlgorithm;
        private BaseDivider Divider;
        /// <summary>
        /// Stays null until the FileWithData setter runs; the getter does not read the text field.
        /// </summary>
        private Uri _FileWithData;
        private Uri _FileWithDigest;

        public HashingPanel(Boolean CheckDigestMode)
        {
            InitializeComponent();
            InitializeFields(CheckDigestMode);
            
        }
        
        /// <summary>
        /// Turns the checkbox, both file fields and the algorithm combobox on or off; the digest
        /// text field and the divider are not changed.
        /// </summary>
        public void Activate(Boolean InterActive)
        {

            if (InterActive)
            {
                CreateHashFile.IsEnabled = true;
                DataFile.IsEnabled = true;
                DigestFile.IsEnabled = true;
                HashAlgorithm.IsEnabled = true;
            }
            else
            {
                CreateHashFile.IsEnabled = false;
                DataFile.IsEnabled = false;
                DigestFile.IsEnabled = false;
                HashAlgorithm.IsEnabled = false;
            }
        }

        public Uri FileWithData
        {
            get
            {
                return _FileWithData;
            }
            // LocalPath needs an absolute Uri, and a null value throws here before the text field
            // is updated.
            set
            {
                _FileWithData = value;
                DataFile.SetString(_FileWithData.LocalPath, false);
            }
        }

        public Uri FileWithDigest
        {
            get
            {
                return _FileWithDigest;
            }
            set
            {
                _FileWithDigest = value;
                DigestFile.SetString(_FileWithDigest.LocalPath, false);
            }
        }

        public String DigestStringToCheck
        {
            get
            {
                return DigestString.GetString();
            }
            set
            {
                DigestString.SetString(value, false);
            }
        }

        /// <summary>
        /// Returns the checkbox state, which only has meaning in create mode, where the checkbox is
        /// shown.
        /// </summary>
        public Boolean VinkStatus()
        {
            return CreateHashFile.VinkStatus;
        }
        
        /// <summary>
        /// Removes hyphens so the names match the file types in getHashFile: "SHA-256" becomes
        /// "SHA256", while "MD5" and "All" stay the same.
        /// </summary>
        public String DigestAlgorithm()
        {
            return HashAlgorithm.GetComboxOption().Replace("-", "");
        }

        private void InitializeFields(Boolean CheckDigest)
        {
            HashAlgorithm = new ComboxBase();

            List<String> ops = new List<string>();
            ops.Add("MD5"); ops.Add("SHA-1"); ops.Add("SHA-256"); ops.Add("SHA-384"); ops.Add("SHA-512");
            // "All" is only offered when creating digests, because checking a digest needs exactly
            // one algorithm.
            if (!CheckDigest) { ops.Add("All"); }
            HashAlgorithm.SetComboxOptions(ops);
            // Index 0 makes MD5 the default selection.
            HashAlgorithm.SetComboxIndex(0);
            HashAlgorithm.ChangeSelection += new EventHandler<SelectionChangedEventArgs>(HashAlgorithm_ChangeSelection);
            HashAlgorithm.Margin = new Thickness(0, 5, 0, 0);

            DataFile = new StringBase();
            // The file paths are read-only and are set only through the properties; clicking the
            // label asks for a file instead.
            DataFile.txtFieldReadOnly(true); 
            DataFile.LabelClickable(true);                            
            DataFile.LabelClicked += new EventHandler(getDataFile);
            DataFile.setSize(100, 200, 26);
            DataFile.SetLabel("File to digest... ");
            DataFile.Margin = new Thickness(0, 5, 0, 0);
            
            DigestFile = new StringBase();
            DigestFile.txtFieldReadOnly(true);
            DigestFile.LabelClickable(true);
            DigestFile.LabelClicked += new EventHandler(getHashFile);
            DigestFile.setSize(130, 200, 26);
            DigestFile.SetLabel("File with digest code... ");
            DigestFile.Margin = new Thickness(0, 5, 0, 0);
                        
            Divider = new BaseDivider();
            Divider.setsize(330, 30, 18, "or");

            DigestString = new StringBase();
            // The digest code is the only editable text, so users can paste a digest instead of
            // choosing a digest file.
            DigestString.txtFieldReadOnly(false);
            DigestString.LabelClickable(false);
            DigestString.setSize(130, 200, 126);
            DigestString.SetLabel("Digest code: ");
            DigestString.Margin = new Thickness(0, 5, 0, 0);
                                    
            CreateHashFile = new BaseSingleVink();
            CreateHashFile.SetLabelForCheckBox();
            CreateHashFile.labeltext = "Create Digest file";
            CreateHashFile.CheckBoxChanged += new EventHandler(CreateHashFile_CheckBoxChanged);
            CreateHashFile.Margin = new Thickness(0, 5, 0, 0);
            SetFields(CheckDigest);
        }

        /// <summary>
        /// Raises DataChanged with a ChangedDataType whose fields are all left at their defaults,
        /// so listeners cannot tell from it what changed.
        /// </summary>
        private void CreateHashFile_CheckBoxChanged(object sender, EventArgs e)
        {
            if (DataChanged != null)
            {   // should not be fired. General Produce will not know what to do with it!
                GeneralControls.ChangedDataType cd = new GeneralControls.ChangedDataType();
                DataChanged(sender, cd);
            }
        }

        /// <summary>
        /// Reports a change of type list and sets NewListItem to the text of the first added
        /// algorithm, such as "SHA-1" with its hyphen still in place.
        /// </summary>
        private void HashAlgorithm_ChangeSelection(object sender, EventArgs e)
        {
            if (DataChanged != null)
            {
                GeneralControls.ChangedDataType cd = new GeneralControls.ChangedDataType();
                cd.type = GeneralControls.ChangedDataType.cdt.list;
                SelectionChangedEventArgs args = e as SelectionChangedEventArgs;
                if (args.AddedItems.Count > 0) { cd.NewListItem = args.AddedItems[0].ToString(); }
                DataChanged(sender, cd);
            }
        }

        /// <summary>
        /// Children are cleared first, so a second call replaces the layout instead of adding the
        /// controls twice.
        /// </summary>
        private void SetFields(Boolean CheckDigest)
        {
            if (CheckDigest)
            {
                HashAlgorithm.SetLabel("Hash algorithm used:");
                this.stkpnlLeden.Children.Clear();
                this.stkpnlLeden.Children.Add(DataFile);
                this.stkpnlLeden.Children.Add(DigestFile);
                this.stkpnlLeden.Children.Add(Divider);
                this.stkpnlLeden.Children.Add(DigestString);
                this.stkpnlLeden.Children.Add(HashAlgorithm);
            }
            else
            {
                HashAlgorithm.SetLabel("Hash algorithm to use:");
                this.stkpnlLeden.Children.Clear();
                this.stkpnlLeden.Children.Add(HashAlgorithm);
                this.stkpnlLeden.Children.Add(DataFile);
                this.stkpnlLeden.Children.Add(CreateHashFile);
            }
        }

        /// <summary>
        /// The mask "*.*" allows any file as data to hash.
        /// </summary>
        private void getDataFile(object sender, EventArgs e)
        {
            FileExplorerSet fset = new FileExplorerSet();
            fset.Mask = "*.*";
            fset.FileModus = FileExplorer.FileExplorerMode.FileSelectOK;
            fset.FolderModus = FileExplorer.FileExplorerMode.Folders;
            fset.RootFolder = string.Empty;
            if (FileBrowser != null) { FileBrowser(this, fset); }
        }

        /// <summary>
        /// A semicolon-separated list of file types for digest files, covering one type per
        /// algorithm plus txt and dat.
        /// </summary>
        private void getHashFile(object sender, EventArgs e)
        {
            FileExplorerSet fset = new FileExplorerSet();
            fset.Mask = "MD5;SHA1;SHA256;SHA384;SHA512;txt;dat";
            fset.FileModus = FileExplorer.FileExplorerMode.FileSelectOK;
            fset.FolderModus = FileExplorer.FileExplorerMode.Folders;
            fset.RootFolder = string.Empty;
            if (FileBrowser != null) { FileBrowser(this, fset); }
        }
    }
}
