/*
 * Collects table and equation definitions from two XML files in one directory. Each child element
 * becomes its own serialized XML string, with the tables first. A missing file contributes
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
namespace TransformationParameters
{
	public class EurefTables
	{
		/// <param name="path">De locatie van het bestand</param>
		/// <returns>string[] met xml document voor elke eureftabel of kadasterdriehoek</returns>
		public static string[] getEurefTables(Uri path)
		{
			List<string> rv = new List<string>();
			
			string p = path.LocalPath;
			string separator = Path.DirectorySeparatorChar.ToString();
			int sepindex = p.LastIndexOf(separator);
			// When the local path already ends with a separator, none is added, so "C:\data\" and
			// "C:\data" both give "C:\data\ItrsEtrs_tables.xml".
			if ((p.Length - sepindex) == 1)
			{
				separator = "";
			}
			string sFullFileName = string.Format("{0}{1}ItrsEtrs_tables.xml",p,separator);
			if (File.Exists(sFullFileName))
			{
				XElement xeTables = XDocument.Load(sFullFileName).Root.Element("tables");
				foreach (XElement t in xeTables.Elements())
				{
					rv.Add(t.ToString());
				}
			}
			string sFullFileName2 = string.Format("{0}{1}EquationDefinitions.xml",p,separator);
			if (File.Exists(sFullFileName2))
			{
				XElement xeEquationDef = XDocument.Load(sFullFileName2).Root;
				foreach (XElement t in xeEquationDef.Elements())
				{
					rv.Add(t.ToString());
				}
			}
			return rv.ToArray();
		}
	}
}
