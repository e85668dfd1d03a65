namespace IHydro.Models
{
    /// <summary>
    /// One step of the bread crumb trail; Tag is the option id up to and including this step.
    /// </summary>
    public class Crumb
    {
        public string Name { get; set; }
        /// <summary>
        /// Typed object like Option.Id; BreadCrumbs stores a string prefix here.
        /// </summary>
        public object Tag { get; set; }
        public bool Clickable { get; set; }
    }
}
