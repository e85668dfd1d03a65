/*
 * Provides a WPF control that browses folders or files in a TreeView and lets the user pick one or
 * create a new folder or file. LoadTreeView is the entry point: it resolves a path into
 * SelectedPath and SelectedFile. It then builds either a drive-to-folder tree or a flat list of
 * the files in one folder that match MaskForFiles. ExplorerMode decides which of these is built
 * and which buttons show, and reloads the tree when it changes. Across all items, ToolTip holds
 * the full path and Tag "D" marks a folder, and the selection handlers read both to update
 * SelectedPath, PathForFiles and SelectedFile and to raise PathUpdated and FileSelectionChanged.
 * The create buttons open an input panel whose OK handler creates the entry under SelectedPath and
 * adds it beneath the last selected item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using GeneralControls;
using System.IO;
using System.Text.RegularExpressions;


namespace GeneralUserControls
{
    /// <summary>
    /// Interaction logic for FileExplorer.xaml
    /// </summary>
    public partial class FileExplorer : UserControl
    {
        /// <summary>
        /// Values 0–3 are folder modes and 4–7 are file modes; FolderMode and folder_Selected
        /// compare the integer value with 4, so reordering or inserting entries changes which modes
        /// count as folder modes.
        /// </summary>
        public enum FileExplorerMode { Folders, FoldersSelectOK, CreateFolder, CreateFolderSelectOK, Files, FileSelectOK, CreateFile, CreateFileSelectOK };

        /// <summary>
        /// Raised by the select button after SelectedFile has been settled; in folder modes it then
        /// holds the selected folder path.
        /// </summary>
        public event EventHandler FileSelected;
        public event EventHandler PathUpdated;
        /// <summary>
        /// Raised on every assignment to SelectedFile, even when the value is unchanged or cleared
        /// to empty.
        /// </summary>
        public event EventHandler FileSelectionChanged;

        /// <summary>
        /// Last item selected in the tree; btnOKNF_Click adds newly created folders and files
        /// beneath it.
        /// </summary>
        TreeViewItem actual;
        /// <summary>
        /// One brush reused by SetHeader, which changes its color instead of creating a new brush.
        /// </summary>
        SolidColorBrush txtBlkBG = new SolidColorBrush();
        string dummyNode = String.Empty;

        private FileExplorerMode _ExplorerMode;
        /// <summary>
        /// Becomes a file path when a file item is selected, because
        /// tvDirectory_SelectedItemChanged copies the tooltip of any selected item.
        /// </summary>
        public string SelectedPath { get; private set; }
        string _selectedFile;
        /// <summary>
        /// Set by whichever create button opened the input panel and read by btnOKNF_Click to
        /// choose between folder and file.
        /// </summary>
        bool CreateFolderAction;
        
        /// <summary>
        /// Set only in folder_Selected, from the tooltip of the selected folder item.
        /// </summary>
        public string PathForFiles { get; private set; }

        /// <summary>
        /// Either "*.*" or a semicolon-separated list of bare extensions such as "txt;log";
        /// getFiles turns the list into a regular expression.
        /// </summary>
        public string MaskForFiles { get; set; }
        

        public FileExplorer()
        {
            InitializeComponent();
            lblDriveBox.Content = "Folders on drive:";
            // Wired in code rather than markup so LoadTreeView can detach it while it syncs the
            // drive box.
            cmbxDriveBox.SelectionChanged += new SelectionChangedEventHandler(cmbxDrives_ChangeSelection);
        }
        
        /// <summary>
        /// With no Root it uses the drive box selection or C:\; otherwise "%20" becomes a space and
        /// Root must parse as an absolute Uri, or the method returns with the tree left empty.
        /// </summary>
        public void LoadTreeView(string Root)
        {
            tvDirectory.Items.Clear();
            if (String.IsNullOrEmpty(Root))
            {
                if (cmbxDriveBox.Items.Count > 0) { Root = cmbxDriveBox.SelectedValue.ToString(); }
                else Root = "C:\\";
            }
            else
            {
                Root = Root.Replace("%20", " ");
                if (IsInputUnc(Root))
                {
                    // Detached while the drive box is synced to the path; otherwise the
                    // SelectedValue change would call cmbxDrives_ChangeSelection and start a
                    // nested load of the drive root.
                    cmbxDriveBox.SelectionChanged -= new SelectionChangedEventHandler(cmbxDrives_ChangeSelection);
                    Uri turi = new Uri(Root);
                    // A UNC path such as "\\server\share\dir" selects "\\server\share" via
                    // ShareName; a local path selects its drive name, such as "C:\".
                    if (turi.IsUnc) cmbxDriveBox.SelectedValue = ShareName(turi.LocalPath);
                    else if (turi.IsFile) { DriveInfo drv = new DriveInfo(turi.LocalPath); cmbxDriveBox.SelectedValue = drv.Name; }
                    cmbxDriveBox.SelectionChanged += new SelectionChangedEventHandler(cmbxDrives_ChangeSelection);
                }
                else return;
            }

            string filename = string.Empty;
            // GetRoot reports failure by wrapping the message in <error>...</error> instead of
            // throwing.
            SelectedPath = GetRoot(Root, out filename);
            SelectedFile = filename;
           
            if (!SelectedPath.Contains("<error>"))
            {
                if (Directory.Exists(SelectedPath))
                {
                    SetHeader(string.Empty);

                    if (FolderMode())
                    {
                        tvDirectory.Items.Add(LoadFolders());
                        // Expands the drive-level root so the chain of items down to the selected
                        // folder is visible.
                        if (tvDirectory.HasItems) (tvDirectory.Items[0] as TreeViewItem).IsExpanded = true;
                    }
                    else
                    {
                        if (SelectedPath.Remove(0, (SelectedPath.LastIndexOf("\\")) + 1).Length == 0) SelectedPath.Remove(SelectedPath.Length - 1);
                        // File modes show one folder item whose children are the matching files.
                        tvDirectory.Items.Add(LoadFiles());
                    }
                }
                else SetHeader("Directory " + SelectedPath + " does not exist!", true);
            }
            else
            {
                // Strips the 7-character "<error>" and the 8-character "</error>", so
                // "<error>Access denied</error>" leaves "Access denied".
                string error = SelectedPath.Remove(0, 7);
                error = error.Remove(error.Length - 8);
                SetHeader(Root + " Error: " + error, true);
            }
        }

        public FileExplorerMode ExplorerMode
        {
            get { return _ExplorerMode; }
            set
            {
                _ExplorerMode = value;
                btnSelect.Content = (FolderMode()) ? "Use selected folder" : "Use selected file";
                // Everything is hidden first and each case shows only what it needs; Files matches
                // no case, so all stay hidden and the drive box is not filled.
                btnCreateFolder.Visibility = btnSelect.Visibility = lblDriveBox.Visibility = cmbxDriveBox.Visibility = btnCreateFile.Visibility = Visibility.Hidden;
                
                switch (_ExplorerMode)
                {
                    case FileExplorerMode.Folders:
                        {
                            // Setting SelectedIndex to 0 raises SelectionChanged when the
                            // selection changes, which loads the tree for the first drive.
                            cmbxDriveBox.ItemsSource = GetLogicalDrives();
                            cmbxDriveBox.SelectedIndex = 0;
                            cmbxDriveBox.Visibility = Visibility.Visible;
                            break;
                        }
                    case FileExplorerMode.FoldersSelectOK:
                        {
                            cmbxDriveBox.ItemsSource = GetLogicalDrives();
                            cmbxDriveBox.SelectedIndex = 0;
                            cmbxDriveBox.Visibility = Visibility.Visible;
                            btnSelect.Visibility = Visibility.Visible;
                            break;
                        }
                    case FileExplorerMode.CreateFolder:
                        {
                            cmbxDriveBox.ItemsSource = GetLogicalDrives();
                            cmbxDriveBox.SelectedIndex = 0;
                            cmbxDriveBox.Visibility = Visibility.Visible;
                            btnCreateFolder.Visibility = Visibility.Visible;
                            break;
                        }
                    case FileExplorerMode.CreateFolderSelectOK:
                        {
                            cmbxDriveBox.ItemsSource = GetLogicalDrives();
                            cmbxDriveBox.SelectedIndex = 0;
                            cmbxDriveBox.Visibility = Visibility.Visible;
                            btnCreateFolder.Visibility = Visibility.Visible;
                            btnSelect.Visibility = Visibility.Visible;
                            break;
                        }
                    case FileExplorerMode.CreateFile:
                        {
                            btnCreateFile.Visibility = Visibility.Visible;
                            break;
                        }
                    case FileExplorerMode.FileSelectOK:
                        {
                            btnSelect.Visibility = Visibility.Visible;
                            break;
                        }
                    case FileExplorerMode.CreateFileSelectOK:
                        {
                            btnCreateFile.Visibility = Visibility.Visible;
                            btnSelect.Visibility = Visibility.Visible;
                            break;
                        }
                }

                // Reloads the current path so the tree fits the new mode; skipped before anything
                // has been loaded.
                if (!String.IsNullOrEmpty(SelectedPath)) LoadTreeView(SelectedPath);
            }
        }

        /// <summary>
        /// "C:\Data" as a directory is returned as is with an empty filename; "C:\Data\a.txt" gives
        /// root "C:\Data" and filename "a.txt"; any exception, including a missing path, gives
        /// "&lt;error&gt;message&lt;/error&gt;".
        /// </summary>
        private string GetRoot(string Path, out string filename)
        {
            string root = Path;
            filename = string.Empty;
            try
            {
                FileAttributes attr = File.GetAttributes(Path);
                if (attr.HasFlag(FileAttributes.Directory)) return root;
                int lst = Path.LastIndexOf("\\");
                root = Path.Substring(0, lst);
                filename = Path.Substring(lst + 1);
            }
            catch (Exception err) { root = "<error>" + err.Message + "</error>"; }
            return root;
        }
        public string SelectedFile
        {
            get
            {
                return _selectedFile;
            }
            private set
            {
                _selectedFile = value;
                if (FileSelectionChanged != null)
                {
                    FileSelectionChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Looks only at the direct children of the first tree item, the file list built by
        /// LoadFiles, and selects the first whose header equals FileName exactly, which runs
        /// file_Selected; with no match nothing changes.
        /// </summary>
        public void PasteSelectedFile(string FileName)
        {
            foreach (TreeViewItem item in (tvDirectory.Items[0] as TreeViewItem).Items)
            {
                if (item.Header.ToString().Equals(FileName))
                {
                    item.IsSelected = true;
                    return;
                }
            }
        }

        #region Methods TreeView
        /// <summary>
        /// Walks the Uri segments of SelectedPath: for "C:\Data\Sub" they are "/", "C:/", "Data/",
        /// "Sub"; the first is skipped, the second makes the root item filled with subfolders, and
        /// each later one is looked up among the parent's children, filled and expanded. For UNC
        /// the root starts as "\\host\" and the second segment is the share. Returns null for a
        /// non-file Uri.
        /// </summary>
        private TreeViewItem LoadFolders()
        {
            TreeViewItem selected = null;
            TreeViewItem parent = null;

            Uri rooturi = new Uri(SelectedPath);

            if (rooturi.IsFile)
            {
                string root = string.Empty;
                if (rooturi.IsUnc) root = string.Format(@"\\{0}\", rooturi.Host);
                int tm = 0;
                foreach (string segment in rooturi.Segments)
                {
                    string match = segment.Replace("%20", " ");
                    match = match.Replace('/', '\\');
                    if (tm == 1)
                    {
                        root += match;
                        selected = createTvFolderItem(root);
                        if (rooturi.IsUnc) selected.Header = (match.IndexOf("\\") > 0) ? match.Remove(match.IndexOf("\\")) : match;
                        selected.Items.Clear();
                        FillItems(selected, root);
                        parent = selected;
                    }
                    else if (tm > 1)
                    {
                        root += match;
                        // The segment is uppercased to match findTreeViewItem's uppercased
                        // headers; a segment not found leaves parent unchanged while later
                        // segments are still appended to root.
                        TreeViewItem test = findTreeViewItem(ItemHeader(match.ToUpper()), parent);
                        if (test != null)
                        {
                            FillItems(test, root);
                            test.IsExpanded = true;
                            parent = test;
                        }
                    }
                    tm++;
                    if (tm == rooturi.Segments.Count())
                    {
                        // After the last segment, the deepest item found is selected and its
                        // null-header placeholder removed so only real subfolders remain.
                        parent.IsSelected = true; //selecteert wortel (laatste item)
                        IEnumerable<TreeViewItem> valueFound = parent.Items.OfType<TreeViewItem>().Where((itemnode) => { return itemnode.Header == null; });
                        if (valueFound.Count() > 0) parent.Items.Remove(valueFound.ElementAt(0));
                    }
                }
            }
            return selected;
        }


        /// <summary>
        /// The root item is tagged "D", so selecting it in file_Selected clears SelectedFile; the
        /// select button stays disabled until a file is picked.
        /// </summary>
        private TreeViewItem LoadFiles()
        {
            btnSelect.IsEnabled = false;
            TreeViewItem thisone = createTvFileItem(SelectedPath);
            thisone.Items.Clear();
            thisone.Tag = "D";
            if (String.IsNullOrEmpty(MaskForFiles)) MaskForFiles = "*.*"; //incase property MaskForFiles is not set
           
            List<string> lst = getFiles(SelectedPath, MaskForFiles);
            foreach (string file in lst)
            {
                try
                {
                    // A file that fails to become an item is skipped and the listing continues.
                    thisone.Items.Add(createTvFileItem(file));
                }
                catch (Exception) { }
            }
            thisone.IsExpanded = true;
            thisone.IsSelected = true;

            // Example: 0 files gives "No files found", 1 gives "1 file found", 3 gives "3 files
            // found".
            string no = lst.Count > 0 ? lst.Count.ToString() : "No";
            string s = lst.Count == 1 ? "" : "s";
            txtblkFiles.Text = no + " file" + s + " found (" + MaskForFiles + ") on folder \"" + thisone.Header.ToString() + "\"";
            return thisone;
        }
        List<string> getFiles(string path, string mask)
        {      
            // Only the exact string "*.*" goes to Directory.GetFiles as a pattern; any other mask
            // is read as an extension list.
            if (mask.CompareTo("*.*") == 0) return Directory.GetFiles(path, mask).ToList();
     
            string[] masks = mask.Split(';');
            string targetmasks = string.Empty;
            string plusone = "|";
            for (int tm = 0; tm < masks.Length; tm++) 
            {
                if (tm == masks.Count()-1) plusone = "";
                targetmasks += masks[tm] + plusone;
            }        
            
           
            // "txt;log" becomes "txt|log" and then "$(?<=\.(txt|log))", matching the end of a full
            // path preceded by ".txt" or ".log", ignoring case.
            string regexp = String.Format(@"$(?<=\.({0}))", targetmasks);
            Regex searchPattern = new Regex(regexp, RegexOptions.IgnoreCase);
           
            List<string> ret =  Directory.GetFiles(path).Where(f => searchPattern.IsMatch(f)).ToList();
            
            return ret;
        }

        /// <summary>
        /// Header is the last path part, tooltip the full path, Tag "D"; returns null if listing
        /// subfolders throws, for example without access.
        /// </summary>
        private TreeViewItem createTvFolderItem(string path)
        {
            try
            {
                int subitems = Directory.GetDirectories(path).Length;

                TreeViewItem item = new TreeViewItem();
                item.Header = ItemHeader(path);
                item.ToolTip = path;
                if (path != "" && subitems > 0)
                {
                    // A placeholder child with a null header gives the expander arrow, and
                    // folder_Expanded loads the real children; handlers are attached only here, so
                    // a folder item without subfolders has no Expanded or Selected handler.
                    item.Items.Add(new TreeViewItem());
                    item.Expanded += new RoutedEventHandler(folder_Expanded);
                    item.Selected += new RoutedEventHandler(folder_Selected);
                }
                item.Tag = "D";
                return item;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Adds one item per subfolder that createTvFolderItem could build; an exception while
        /// listing leaves mother with what it already had.
        /// </summary>
        private void FillItems(TreeViewItem mother, string Folder)
        {
            try
            {
                string[] subfolders = Directory.GetDirectories(Folder);
                foreach (string subfolder in subfolders)
                {
                    TreeViewItem item = createTvFolderItem(subfolder);
                    if (item != null)
                    {
                        mother.Items.Add(item);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// "C:\Data\Sub" gives "Sub"; "C:\" is empty after the last backslash, so the trailing
        /// backslash is dropped, giving "C:".
        /// </summary>
        private string ItemHeader(string path)
        {
            string itemheader = path.Remove(0, (path.LastIndexOf("\\")) + 1);
            if (itemheader.Length == 0) itemheader = path.Remove(path.Length - 1);
            return itemheader;
        }

        /// <summary>
        /// Copies characters up to but excluding the fourth backslash: "\\server\share\dir" gives
        /// "\\server\share".
        /// </summary>
        private string ShareName(string uri)
        {
            string result = string.Empty;
            int count = 0;
            for (int t = 0; t < uri.Length; t++)
            {
                char s = uri[t];
                if (s.Equals('\\')) count++;
                if (count == 4) break;
                result += uri[t].ToString();
            }
            return result;
        }

        /// <summary>
        /// Compares uppercased headers with path, so callers pass path already uppercased; returns
        /// the last matching child or null, and removes one null-header placeholder from Tree so
        /// FillItems can add real children afterwards.
        /// </summary>
        private TreeViewItem findTreeViewItem(string path, TreeViewItem Tree)
        {
            object tvItem = null;
            object empty = null;
            foreach (TreeViewItem item in Tree.Items)
            {
                if (item.Header == null) empty = item;
                else if (item.Header.ToString().ToUpper().CompareTo(path) == 0) tvItem = item;
            }
            if (empty != null) Tree.Items.Remove(empty);
            return (TreeViewItem)tvItem;
        }

        /// <summary>
        /// Uses the same header rule as ItemHeader; no Tag is set, so CheckOnFolder treats the item
        /// as a file unless the caller sets one, as LoadFiles does.
        /// </summary>
        private TreeViewItem createTvFileItem(string path)
        {
            TreeViewItem item = new TreeViewItem();
            string header = path.Remove(0, (path.LastIndexOf("\\")) + 1);
            if (header.Length == 0) header = path.Remove(path.Length - 1);
            item.Header = header;
            item.ToolTip = path;
            item.Selected += new RoutedEventHandler(file_Selected);
            return item;
        }
        #endregion

        /// <summary>
        /// Network drives are entered as the path given by UNCPath.GetUNCPath; other drives only
        /// when ready.
        /// </summary>
        private List<string> GetLogicalDrives()
        {
            List<string> ltd = new List<string>();
            foreach (DriveInfo drv in DriveInfo.GetDrives())
            {
                if (drv.DriveType == DriveType.Network)
                {
                    UNCPath unc = new UNCPath(drv.RootDirectory.FullName);
                    ltd.Add(unc.GetUNCPath());
                }
                else if (drv.IsReady) ltd.Add(drv.Name);
            }
            return ltd;
        }

        private void SetHeader(string tekst, bool error = false)
        {
            txtBlkBG.Color = (error) ? Color.FromArgb(225, 225, 112, 00) : //Red-orange
                                       Color.FromArgb(255, 255, 255, 255);  //white
            txtblkFiles.Text = tekst;
            txtblkFiles.Background = txtBlkBG;
        }
        
        /// <summary>
        /// True for the four enum values below 4, the folder modes.
        /// </summary>
        private bool FolderMode()
        {
            bool folderm = false;
            if ((int)_ExplorerMode < 4) folderm = true;
            return folderm;
        }

        /// <summary>
        /// True whenever the string parses as an absolute Uri, so local paths such as "C:\Data"
        /// pass as well as "\\server\share".
        /// </summary>
        private bool IsInputUnc(string path)
        {
            bool result = true;
            try { new Uri(path); }
            catch { result = false; }
            return result;
        }


        //Events
        #region TreeView Events
        private void folder_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem thisone = e.OriginalSource as TreeViewItem;
            // One child or none counts as not yet loaded: the children are cleared and replaced by
            // the subfolders of the tooltip path.
            if (thisone.Items.Count <= 1 && thisone.IsExpanded)
            {
                thisone.Items.Clear();
                string[] folders = Directory.GetDirectories(thisone.ToolTip.ToString());
                for (int t = 0; t < folders.Length; t++)
                {
                    try
                    {
                        thisone.Items.Add(createTvFolderItem(folders[t]));
                    }
                    catch (Exception) { }
                }
            }
           
            // Marking the event handled stops it bubbling to ancestor items, whose handlers would
            // otherwise act again on the same OriginalSource.
            e.Handled = true;
        }

        private void folder_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem thisone = e.OriginalSource as TreeViewItem;
            PathForFiles = thisone.ToolTip.ToString();
            if (PathUpdated != null) PathUpdated(this, e);
            thisone.IsExpanded = true;
            
            // Uses the same threshold as FolderMode, so selecting a folder enables the select
            // button only in folder modes.
            if ( (int)_ExplorerMode <4)
                btnSelect.IsEnabled = true;
            else btnSelect.IsEnabled = false;

            e.Handled = true;
        }
        private void file_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem thisone = e.OriginalSource as TreeViewItem;
            // Items tagged "D" clear SelectedFile, others set it to their tooltip path; both raise
            // FileSelectionChanged.
            SelectedFile = (CheckOnFolder(thisone.Tag)) ? "" : thisone.ToolTip.ToString();
            if (!String.IsNullOrEmpty(SelectedFile)) btnSelect.IsEnabled = true;
            e.Handled = true;
        }
        #endregion
        /// <summary>
        /// True only for the tag string "D"; null or any other tag, including "F", counts as a
        /// file.
        /// </summary>
        private bool CheckOnFolder(object Tag)
        {
            string testtag = string.Empty;
            if (Tag != null) testtag = Tag.ToString();
            if (testtag.CompareTo("D") != 0) return false;
            return true;
        }

        /// <summary>
        /// Does nothing without subscribers; in folder modes, or with an empty file, the selection
        /// becomes PathForFiles through the field, so FileSelectionChanged is not raised for that
        /// change.
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            if (FileSelected != null && SelectedFile != null)
            {
                if (FolderMode() || SelectedFile.Length == 0) _selectedFile = PathForFiles;
                FileSelected(this, e);
            }
        }



        private void btnCreateFolder_Click(object sender, RoutedEventArgs e)
        {
            lblNewFiFo.Content = "Enter Folder name: ";
            CreateFolderAction = true;
            stkpnlNewFileOrFolder.Visibility = Visibility.Visible;
            txtboxNF.Focus();
        }

        private void tvDirectory_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // With no selection, reading the tooltip throws and the catch disables both create
                // buttons.
                actual = (TreeViewItem)tvDirectory.SelectedItem;
                SelectedPath = actual.ToolTip.ToString();
                if (CheckOnFolder(actual.Tag))
                {
                    actual.IsExpanded = true;
                    btnCreateFolder.IsEnabled = true;
                    btnCreateFile.IsEnabled = true;
                }
                else
                {
                    btnCreateFolder.IsEnabled = false;
                    btnCreateFile.IsEnabled = false;
                }
            }
            catch (Exception) { btnCreateFolder.IsEnabled = false; btnCreateFile.IsEnabled = false; }
            e.Handled = true;
        }

        /// <summary>
        /// Creates the entry under SelectedPath; on success the new item goes under actual, while
        /// on failure the create method has shown the error and returned empty, so nothing is
        /// added. The new item has no expand or select handlers.
        /// </summary>
        private void btnOKNF_Click(object sender, RoutedEventArgs e)
        {
            stkpnlNewFileOrFolder.Visibility = Visibility.Hidden;
            TreeViewItem item = new TreeViewItem();
            item.Header = txtboxNF.Text;
            item.ToolTip = string.Empty;


            if (CreateFolderAction)
            {
                item.Tag = "D";
                item.ToolTip = CreateNewFolder(SelectedPath, txtboxNF.Text);
            }
            else
            {
                item.Tag = "F";
                item.ToolTip = CreateNewFile(SelectedPath, txtboxNF.Text);
            }

            if (!String.IsNullOrEmpty((string)item.ToolTip))
            {
                actual.Items.Add(item);
                item.Focus();
            }
        }

        private void btnCancelNF_Click(object sender, RoutedEventArgs e)
        {
            stkpnlNewFileOrFolder.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// An empty path falls back to C:\Temp\ and a missing backslash is added: "C:\Data" and
        /// "New" give "C:\Data\New"; an existing folder counts as success.
        /// </summary>
        private string CreateNewFolder(string path, string FolderName)
        {
            if (path == "") path = @"C:\Temp\";
            if (!path.EndsWith("\\")) path += "\\";
            path += FolderName;
            try
            {
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            }
            catch (Exception err)
            {
                SetHeader(err.Message, true);
                path = string.Empty;
            }
            return path;
        }

        private string CreateNewFile(string path, string FileName)
        {
            if (path == "") path = @"C:\Temp\";
            if (!path.EndsWith("\\")) path += "\\";
            path += FileName;
            try
            {
                // Close releases the handle from File.Create so the new file is not held open.
                if (!File.Exists(path)) File.Create(path).Close();
            }
            catch (Exception err)
            {
                SetHeader(err.Message, true);
                path = string.Empty;
            }
            return path;
        }

       
       

        // Events
        private void cmbxDrives_ChangeSelection(object sender, EventArgs e)
        {
            SelectionChangedEventArgs ev = (SelectionChangedEventArgs)e;
            if (ev.AddedItems.Count > 0)
            {
                // The first newly selected entry is a drive name or UNC path from
                // GetLogicalDrives.
                string Unc = ev.AddedItems[0] as string;
                LoadTreeView(Unc);
            }
        }

        private void btnCreateFile_Click(object sender, RoutedEventArgs e)
        {
            lblNewFiFo.Content = "Enter File name: ";
            CreateFolderAction = false;
            stkpnlNewFileOrFolder.Visibility = Visibility.Visible;
            txtboxNF.Focus();
        }
        
    }
}
