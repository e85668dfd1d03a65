namespace GeneralUserControls.Branding
{
    /// <summary>
    /// class that is used for all texts in the control
    /// </summary>
    public class LogonMeta
    {
        public string Title { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Uname and Upwd also name the fields in validation messages.
        /// </summary>
        public string Uname { get; set; }
        public string Upwd { get; set; }
        public string BtnContent { get; set; }
    }
}
