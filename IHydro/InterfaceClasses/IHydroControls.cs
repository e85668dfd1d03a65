namespace IHydro.InterfaceClasses
{
    /// <summary>
    /// Every IHydro control view model is known to the host by its name.
    /// </summary>
    public interface IHydroControls
    {
        /// <summary>
        /// Only a getter is required, so an implementer may fix the name at construction.
        /// </summary>
        string Name { get; }
    }
}
