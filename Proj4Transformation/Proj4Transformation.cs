using System;
using Microsoft.Win32;
using Proj4TransformationLibrary;
using Proj4TransformationLibrary.Xecef;
using System.Collections.Generic;
using TransformationParameters;
using System.Xml.Linq;
using System.Linq;


namespace Proj4Transformation
{
	/// <summary>
	/// Proj4Transformation.
	/// </summary>

	public class Proj4Transformation : IProj4Transformation
	{
		/// <summary>
		/// Transform from src to tgt.
		/// </summary>
		/// <param name = "src" > source refrence system Proj4 XML spec.</param>
		/// <param name = "point" > double array with 3 dimansional coordinates to transform.</param>
		///<param name = "tgt" > target refrence system Proj4 XML spec.</param>
		/// <returns> double array with transformd coordinates in dimension 0,1,2.</returns>
		public double[] Transform(string src, double[] point, string tgt)
		{
			// An empty array is returned when either CRS XML cannot be read or the point length is
			// not a multiple of three.
			double[] output = new double[0];
			CoordinateTransformFactory ctFactory = new CoordinateTransformFactory();
			CoordinateReferenceSystemFactory crsFactory = new CoordinateReferenceSystemFactory();
			if (ctFactory != null && crsFactory != null)
			{
				CoordinateReferenceSystem fromCRS = crsFactory.CreateFromXml(src);
				CoordinateReferenceSystem toCRS = crsFactory.CreateFromXml(tgt);
				// The points form a flat array of x, y, z triples. For example, six values are two
				// points.
				if (fromCRS != null && toCRS != null && point.Length % 3 == 0)
				{
					int nCoords = point.Length;
					output = new double[nCoords];
					ICoordinateTransform trans = ctFactory.CreateTransform(fromCRS, toCRS);
					for (int c = 0; c < nCoords; c = c + 3)
					{
						output[c] = 0;
						output[c + 1] = 0;
						output[c + 2] = 0;
						Coordinate from_c = new Coordinate(point[c], point[c + 1], point[c + 2]);
						Coordinate to_c = new Coordinate();
						// Writes into to_c. A point that fails to transform comes back as NaN,
						// NaN, NaN, and the loop carries on.
						trans.Transform(from_c, to_c);
						output[c] = to_c.X;
						output[c + 1] = to_c.Y;
						output[c + 2] = to_c.Z;
					}
				}
			}
			return output;
		}


		/// <summary>
		/// Transform from src to tgt ECEF.
		/// </summary>
		/// <param name = "src" > source refrence system Proj4 XML spec.</param>
		/// <param name = "point" > double array with 3 dimansional coordinates to transform.</param>
		///<param name = "tgt" > target refrence system Proj4 XML spec.</param>
		/// <returns> double array with transformd coordinates in dimension 0,1,2.</returns>
		public double[] TransformECEF(string src, double[] point, string tgt)
		{
			// The parameter rows are parsed again on every call. Rows named "table" fill the EUREF
			// tables, rows named "frame" fill the equation forms, and any other row is ignored.
			double[] output = null;
			TransformationParameters.TransformationParameters transParms = new TransformationParameters.TransformationParameters();
			Proj4TransformationLibrary.Xecef.EurefTables eurefTables = new Proj4TransformationLibrary.Xecef.EurefTables();
			EquationForms eqForms = new EquationForms();
			IEnumerable<string> parmrows = transParms.Euref2018TRSParameters().ToList();
			foreach (string oneparm in parmrows)
			{
				XElement olrow = XElement.Parse(oneparm);
				if (olrow.Name.LocalName.Equals("table"))
				{
					eurefTables.AddEurefTable(olrow);
				}
				else if(olrow.Name.LocalName.Equals("frame"))
				{
					eqForms.AddEquationForms(olrow);
				}
			}
			TheSteps transSteps = new TheSteps(eqForms, eurefTables);
			XElement orgXML = XElement.Parse(src);
			XElement dstXML = XElement.Parse(tgt);
			// Epoch and frame are taken from the source and target XML and must be set before the
			// steps run.
			transSteps.SetEpochAndFrame(orgXML, dstXML);
			bool rototr = false;
			List<OutputData> outputs = transSteps.DoTheSteps(point, ref rototr);
			// When DoTheSteps sets rototr, the result is C3 followed by C4 of the last step;
			// otherwise it is only C4. Last throws if DoTheSteps returns no steps.
			if (rototr)
			{
				OutputData ho = outputs.Last<OutputData>();
				output = ho.C3.Concat(ho.C4).ToArray();
			}
			else
			{
				output = outputs.Last<OutputData>().C4;
			}
			return output;
		}
	}
}
