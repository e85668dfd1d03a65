namespace Proj4TransformationLibrary
{
    /// <summary>
    /// Transforms a coordinate from one CRS into another.
    /// </summary>
    public interface ICoordinateTransform
    {
        Coordinate Transform(Coordinate src, Coordinate tgt);
    }

    /// <summary>
    /// Creates the transformation between two CRSs.
    /// </summary>
    public class CoordinateTransformFactory
    {
        public ICoordinateTransform CreateTransform(CoordinateReferenceSystem src, CoordinateReferenceSystem tgt)
        {
            return null;
        }
    }
}
