/*
 * Declares one call that converts a point between named coordinate systems for an area.
 */
namespace AntillesTransformation
{
    public interface IAntilles
    {
        double[] Transform(string CRSsrc, double[] point, string CRSdst, string AreaCode);
    }
}
