/*
 * Combines a folder tree and a file list into one picker: a change of path in the folder tree
 * reloads the file list for that path, and a chosen file or folder is passed to subscribers
 * through EHfileSelected as a path string. The mask and visibility from UseExplorerSet or the
 * defaults take effect at once, but the two modes and the root folder are only stored in fields
 * and pushed to the browsers in the Loaded handler. UseExplorerSet must therefore run before the
 * control loads. Copy and Paste commands move the current path through the clipboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCTrans.Base
{
  public partial class FileFolderBrowser : UserControl
  {
    #region Events
    /// <summary>
    /// Raised with the selected file path, or with the folder path when a folder is selected, and
    /// never with an empty path.
    /// </summary>
    public event EventHandler<selectedFile> EHfileSelected;
    #endregion
    #region Properties
    private GeneralUserControls.FileExplorer.FileExplorerMode _foldermode;
    private GeneralUserControls.FileExplorer.FileExplorerMode _filemode;
    //returns the mode (default: all folders and files)
    public GeneralUserControls.FileExplorer.FileExplorerMode FolderMode
    {
      get { return _foldermode; }

      set { _foldermode = value; }

    }
    //returns the mode for the files(default: all files)
    public GeneralUserControls.FileExplorer.FileExplorerMode FileMode
    {
      get { return _filemode; }

      set { _filemode = value; }

    }
    #endregion
    #region Constructor
    /// <summary>
    /// The defaults are applied after InitializeComponent because they write to FileBrowser, which
    /// exists only once the XAML is loaded.
    /// </summary>
    public FileFolderBrowser()
    {
      InitializeComponent();
      FFBrowserDefaults();
      Loaded += FileFolderBrowser_Loaded;
    }

    #endregion
    #region Set file browser modes
    //Methode to use a set of filebrowser characteristics
    public void UseExplorerSet(GeneralUserControls.FileExplorerSet fes)
    {
      // A null set is ignored and the current settings stay; Hidden rather than Collapsed keeps
      // the file list's layout space when only folders are shown.
      if (fes != null)
      {
        FileBrowser.Visibility = fes.ViewFoldersOnly ? Visibility.Hidden : Visibility.Visible;
        // A null Mask or RootFolder keeps the earlier value, while both modes are always
        // overwritten from the set.
        if (fes.Mask != null)
          FileBrowser.MaskForFiles = fes.Mask;
        if (fes.RootFolder != null)
          _startPath = fes.RootFolder;
        FolderMode = fes.FolderModus;
        FileMode = fes.FileModus;
      }
    }
    #region Private routines
    /// <summary>
    /// Gives a usable picker without any explorer set: every file ("*.*") and a tree starting at
    /// the C: drive root.
    /// </summary>
    private void FFBrowserDefaults()
    {
      FileBrowser.Visibility = System.Windows.Visibility.Visible;
      FolderMode = GeneralUserControls.FileExplorer.FileExplorerMode.Folders;
      FileMode = GeneralUserControls.FileExplorer.FileExplorerMode.FileSelectOK;
      FileBrowser.MaskForFiles = "*.*";
      _startPath = "C:\\";
    }

    /// <summary>
    /// The stored modes are applied here rather than in the setters, so setting FolderMode or
    /// FileMode after the control has loaded has no effect on the browsers.
    /// </summary>
    private void FileFolderBrowser_Loaded(object sender, RoutedEventArgs e)
    {
      FolderBrowser.ExplorerMode = FolderMode;
      FileBrowser.ExplorerMode = FileMode;
      FolderBrowser.LoadTreeView(_startPath);

    }
    #endregion
    #region Private routines and methodes
    private string _startPath = string.Empty;
    #endregion
    #region Private routines
    private void FolderBrowser_PathUpdated(object sender, EventArgs e)
    {
      // The file list and the path text follow the folder tree's current path, and a file the
      // folder tree reports as selected is handed on to the file list.
      FileBrowser.LoadTreeView(FolderBrowser.PathForFiles);
      txtblkPath.Text = FolderBrowser.PathForFiles;
      if (!string.IsNullOrEmpty(FolderBrowser.SelectedFile))
        FileBrowser.PasteSelectedFile(FolderBrowser.SelectedFile);
    }

    private void FileBrowser_FileSelected(object sender, EventArgs e)
    {
      // Nothing is raised without subscribers or without a selected file.
      if (EHfileSelected != null && !string.IsNullOrEmpty(FileBrowser.SelectedFile))
      {
        selectedFile selectedinfo = new selectedFile();
        selectedinfo.FileName = FileBrowser.SelectedFile;
        EHfileSelected(this, selectedinfo);

      }
    }

    private void FolderBrowser_FolderSelected(object sender, EventArgs e)
    {
      if (EHfileSelected != null && !string.IsNullOrEmpty(FolderBrowser.SelectedPath))
      {
        selectedFile selectedinfo = new selectedFile();
        selectedinfo.FileName = FolderBrowser.SelectedPath;
        EHfileSelected(this, selectedinfo);

      }
    }
    #endregion

    #endregion
    #region clipboard functions
    /// <summary>
    /// Copy puts the selected file on the clipboard, or the folder path when no file is selected;
    /// Paste reloads the folder tree at whatever text the clipboard holds.
    /// </summary>
    private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      RoutedCommand selectedCommand = e.Command as RoutedCommand;
      switch (selectedCommand.Name)
      {
        //copy to clipboard
        case "Copy":
          Clipboard.SetText(string.IsNullOrEmpty(FileBrowser.SelectedFile) ? FolderBrowser.SelectedPath : FileBrowser.SelectedFile);
          break;
        //get stored dir/file from clipboard
        case "Paste":
          string clipboardtext = Clipboard.GetText();
          FolderBrowser.LoadTreeView(clipboardtext);
          break;
      }
    }
    #endregion
    #region Methods
    /// <summary>
    /// The path text shows the highlighted file until the next folder change overwrites it with the
    /// folder path.
    /// </summary>
    private void FileBrowser_FileSelectionChanged(object sender, EventArgs e)
    {
      txtblkPath.Text = FileBrowser.SelectedFile;
    }
    #endregion
  }
  #region selectedFileInfo
  /// <summary>
  /// Event data for EHfileSelected; FileName holds a file path or a folder path.
  /// </summary>
  public class selectedFile : EventArgs
  {
    public string FileName { get; set; }
    public selectedFile()
    {
    }
  }
  #endregion
}
