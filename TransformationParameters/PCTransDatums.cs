/*
 * Flattens the PCTrans datum repository by loading three XML files (datums, ellipsoids,
 * realizations) into static fields. Each datum is joined by id with its ellipsoid and with each of
 * its realizations, giving one self-contained datum XML string per datum and realization pair. The
 * helpers read the static fields, so getDatumsPCTrans must load them before any helper runs.
 * Element names in the source are matched case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Globalization;

namespace TransformationParameters
{
	public class PCTransDatums
	{
		private static XElement Ellips;
		private static XElement Reals;
		private static XElement Datums;
		/// <summary>
		/// Stays DateTime.MaxValue unless the datum set carries attributes; in that case its
		/// version attribute is parsed with the Dutch date format.
		/// </summary>
		private static DateTime _repositoryVersion= DateTime.MaxValue;
		/// <param name="path">Locatie van het PCtrans datums XML bestand</param>
		/// <returns>Array met xml documenten, elk document een datum</returns>
		public static string[] getDatumsPCTrans(Uri path)
		{
			CultureInfo C = new CultureInfo("nl-NL");
			List<string> rv = new List<string>();
			string p = path.LocalPath;
			string separator = Path.DirectorySeparatorChar.ToString();
			int sepindex = p.LastIndexOf(separator);
			if ((p.Length - sepindex) == 1)
			{
				separator = "";
			}
			string sFullEllipsFileName = string.Format("{0}{1}Ellipsoides.xml",	p, separator);
			string sFullRealFileName = string.Format("{0}{1}Realizations.xml", p, separator);
			string sFullNormFileName = string.Format("{0}{1}Norm.xml",			p, separator);
			
			// All three files must exist; if any is missing, nothing is loaded and the result is
			// an empty array.
			if (File.Exists(sFullEllipsFileName))
			{
				if (File.Exists(sFullRealFileName))
				{
					if (File.Exists(sFullNormFileName))
					{
						Ellips =	XDocument.Load(sFullEllipsFileName).Element("Ellipsoides");
						Reals =		XDocument.Load(sFullRealFileName).Element("Realizations");
						Datums =	XDocument.Load(sFullNormFileName).Element("DatumsDataSet");
						if (Datums.HasAttributes)
						{
							_repositoryVersion = Convert.ToDateTime(Datums.Attribute("version").Value,C);
						}
						foreach (XElement normDatum in Datums.Elements("datum"))
						{
							rv.AddRange(DoOneNormDatum(normDatum));
						}
					}
				}
			}
			return rv.ToArray();
		}
		
		/// <summary>
		/// Builds one datum element holding the name and ellipsoid. For each realization it adds
		/// that realization, snapshots the whole element as a string and removes it again, so a
		/// datum with three realizations gives three strings sharing name and ellipsoid. Name and
		/// ellipsoid only appear in the snapshots if they precede the realizations in the source,
		/// and a datum without realizations gives nothing.
		/// </summary>
		private static List<string> DoOneNormDatum(XElement datum)
		{
			List<string> rv = new List<string>();
			XElement datum_norm = new XElement("datum");
			foreach (XElement itemData in datum.Elements())
			{
				string itemdataString = itemData.Name.ToString().ToUpper();
				switch (itemdataString) {
					case "NAME":
						datum_norm.Add(itemData);
					break;
					case "ELLIPSOID":
						datum_norm.Add(DoEllipsNormData(itemData.Value));
					break;
					case "REALIZATIONS":
						foreach (XElement realisatie in itemData.Elements())
						{
							XNode rv_item = DoRealizationNormData(realisatie);
							datum_norm.Add(rv_item);
							rv.Add(datum_norm.ToString());
							rv_item.Remove();
						}
					break;
				}
			}
			return rv;
		}
		
		/// <summary>
		/// Finds the ellipsoid whose eID equals the given text and copies its name (also as
		/// acronym), its axis_a followed by a placeholder axis_b of 0.0, and its flattening. An
		/// unknown id yields an empty ellipsoide element.
		/// </summary>
		private static XElement DoEllipsNormData(string xmldata)
		{
			XElement rv = new XElement("ellipsoide");
			
			var q1 = (from node_elli in Ellips.Elements("ellipsoide")
			          where node_elli.Element("eID").Value.CompareTo(xmldata) == 0
			          select node_elli);
			XElement naam_tmp = new XElement( "axis_b","0.0") ;
			if (q1.Count() > 0)
			{
				foreach(XElement item in q1.ElementAt(0).Elements())
				{
					string itemString = item.Name.ToString().ToUpper();
					
					switch (itemString)
					{
						case "NAME" : {
							XElement acronym = new XElement("acronym", item.Value);
							rv.Add(acronym);
							rv.Add(item);
							break;
						}
						case "AXIS_A": {
							rv.Add(item);
							rv.Add(naam_tmp);
							break;}
						case "FLATTENING": {rv.Add(item); break;}
					}
				}
			}
			return rv;
		}
		
		/// <summary>
		/// Region and status are remembered as they are read, so they must come before the
		/// realisatie child to be included. Without a realisatie child the result is null.
		/// </summary>
		private static XElement DoRealizationNormData(XElement realisatie)
		{
			XElement rv = null;
			XElement naam_Regio = null;
			XElement status_Regio = null;
			foreach (XElement itemData in realisatie.Elements())
			{
				string itemdataString = itemData.Name.ToString().ToUpper();
				switch (itemdataString)
				{
					case "REGION": {
						naam_Regio = itemData;
						break;
					}
					case "STATUS": {
						status_Regio = itemData;
						break;
					}
					case "REALISATIE": {
						rv = DoParameterSetNorm(naam_Regio, status_Regio, itemData.Value);
						break;
					}
				}
			}
			return rv;
		}
		
		private static XElement DoParameterSetNorm(XElement regio, XElement status, string realisatieID)
		{
			XElement rv = new XElement("realization");
			rv.Add(regio);
			rv.Add(status);
			var q1 = (from node_pset in Reals.Elements("realization")
			          where node_pset.Element("rID").Value.CompareTo(realisatieID) == 0
			          select node_pset);
			if (q1.Count() > 0)
			{
				foreach (XElement pSet in q1.ElementAt(0).Elements())
				{
					string pSetString = pSet.Name.ToString().ToUpper();
					switch (pSetString)
					{
						case "DATE" :			{rv.Add(pSet); break;}
						case "ACRONYM" :		{rv.Add(pSet); break;}
						case "DESCRIPTION" :	{rv.Add(pSet); break;}
						case "SOURCE" :			{rv.Add(pSet); break;}
						case "PARAMETERS" :		{rv.Add(DoParameters(pSet)); break;}
					}
				}
			}
			return rv;
		}
		
		private static XElement DoParameters(XElement parameterdata)
		{
			XElement rv = new XElement("parameters");
			foreach (XElement subItem in parameterdata.Elements())
			{
				rv.Add(subItem);
			}
			return rv;
		}
	}
}
