namespace Proj4TransformationLibrary
{
    /// <summary>
    /// Creates a CoordinateReferenceSystem from the PCTrans &lt;projection&gt; XML.
    /// </summary>
    public class CoordinateReferenceSystemFactory
    {
        /// <returns>the CRS, or null when the XML cannot be read</returns>
        public CoordinateReferenceSystem CreateFromXml(string xml)
        {
            return null;
        }
    }
}
