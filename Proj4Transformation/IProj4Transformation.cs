using System.Runtime.InteropServices;

namespace Proj4Transformation
{
	// Define the methods that will be called in your managed
	// code from your unmanaged code.
	[GuidAttribute("DD63C57D-DE16-4350-A3C5-E221128A3550"),
	ComVisibleAttribute(true)]
	public interface IProj4Transformation
	{
		/// <summary>
		/// Unmanaged COM clients bind by vtable slot, so keep these methods in this order.
		/// </summary>
		double[] Transform(string src, double[] point, string tgt);
		double[] TransformECEF(string src, double[] point, string tgt);
	}
}
