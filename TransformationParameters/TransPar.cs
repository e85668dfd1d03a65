using System.Linq;
namespace TransformationParameters
{
	/// <summary>
	/// Each reader returns one string per element, such as one XML document or one parameter set.
	/// CRSPCTrans builds a projected CRS string from a PCTrans datum plus a proj4-style projection
	/// type and parameters.
	/// </summary>
	public interface ITransformationParameters
	{
		/// <summary>
		/// Read all parameters from the PCTransDatums set
		/// </summary>
		/// <returns>One dimensional string array with a lot of XML documents, 
		/// </returns>
		string[] PCTransDatumParameters();
		
		/// <summary>
		/// reads all proj4transform parameters
		/// </summary>
		/// <returns>array with one parameterset for one CRS</returns>
		string[] Proj4TransformParameters();

		/// <summary>
		/// Read the parameter set containing the tables
		/// </summary>
		/// <returns>One dimensional string array with a lot of XML documents, 
		/// each element with one table, or kadasterdriehoek.
		/// </returns>
		string[] Euref2018TRSParameters();
		
		///<summary>
		/// convert pctrans parameters to a projectedCRS
		/// </summary>
		/// <param name="DatumID">The datum of a PCTrans parameterset</param>
		/// <param name="projType">same as proj4 conversion</param>
		/// <param name="projParameters">same as proj4 projection parameters</param>
		string CRSPCTrans(string DatumID, string projType, string[] projParameters);
	}
}
