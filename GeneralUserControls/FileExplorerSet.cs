/*
 * Holds settings for a FileExplorer: root folder, file mask, folder and file modes, a folders-only
 * flag and a tag, carried as event arguments.
 */
using System;

namespace GeneralUserControls
{
    public class FileExplorerSet : EventArgs
    {
        public string RootFolder { get; set; }
        public string Mask { get; set; }
        public FileExplorer.FileExplorerMode FolderModus { get; set; }
        public FileExplorer.FileExplorerMode FileModus { get; set; }
        public bool ViewFoldersOnly { get; set; }
        
        public string Tag { get; set; }

        public FileExplorerSet() { }
    }
}
