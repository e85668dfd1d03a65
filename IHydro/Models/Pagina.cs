namespace IHydro.Models
{
    /// <summary>
    /// The page the host must show: the Action of the chosen option.
    /// </summary>
    public class Pagina
    {
        /// <summary>
        /// Plain settable holder; nothing here checks the name.
        /// </summary>
        public string ControlName { get; set; }
    }
}
