/*
 * Event arguments that name which kind of value changed, along which axis or dimension, plus an
 * optional new list entry; IsLongitudeDegrees classifies that pair.
 */
using System;

namespace GeneralControls
{
	//
	// definition of event queue for updated values
	//
	public class ChangedDataType : EventArgs
	{
		public enum cdt { deg, min, sec, hem, datum, num, ad, list }
		public enum dim { xVector, yVector, zVector, PI2, dis, disUnit, areaUnit }

		public cdt type { get; set; }
		public dim Vector { get; set; }
		public string NewListItem { get; set; }

		public ChangedDataType()
		{
			type = cdt.hem;
			Vector = dim.PI2;
			NewListItem = string.Empty;
		}

		public ChangedDataType(cdt changeType,dim dimension)
		{
			type = changeType;
			Vector = dimension;
			NewListItem = string.Empty;
		}

		/// <summary>
		/// True only for deg or hem changes on xVector, so the default constructor's hem with PI2
		/// gives false.
		/// </summary>
		public bool IsLongitudeDegrees()
		{
			bool Result = false;

			if ((type == cdt.deg) || (type == cdt.hem))
				if (Vector == dim.xVector)
					Result = true;

			return Result;
		}
	}
}
