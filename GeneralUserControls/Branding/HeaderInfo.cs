namespace GeneralUserControls.Branding
{
    /// <summary>
    /// The texts shown in the header
    /// </summary>
    public class HeaderInfo
    {
        /// <summary>
        /// Plain properties without change notification; fill them before passing the object to
        /// SetHeaderInfo.
        /// </summary>
        public string AppInfo { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
    }
}
