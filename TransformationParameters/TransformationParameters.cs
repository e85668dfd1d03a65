/*
 * Implements the parameter interface by loading each repository on its first request from a path
 * read from application configuration, then caching the resulting string array on the instance.
 * CRSPCTrans also builds a projected CRS document from a cached PCTrans datum and caller-supplied
 * projection settings, loading the PCTrans repository first if needed.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using GeneralControls.ConfigurationControl;

namespace TransformationParameters
{    
	/// <summary>
	/// Klasse die alle methods implementeerd
	/// </summary>
	public class TransformationParameters : ITransformationParameters
	{
		private string[] _PCTransRepository = null;
		private string[] _Proj4Repository = null;
		private string[] _EurefRepository = null;
		public string CRSPCTrans(string DatumID, string projType, string[] projParameters)
		{
			string CRS = null;
			if (_PCTransRepository == null)
			{
				this.PCTransDatumParameters();
			}
			// DatumChecker keeps the parsed element of the last matching datum in static state, so
			// CheckedID must be read right after the CheckDatum call that returned true, as this
			// query does for each element.
			var q1 = from node in _PCTransRepository where DatumChecker.CheckDatum(node,DatumID) select DatumChecker.CheckedID();
			// Without a matching datum the result is null; otherwise the first match is used.
			if (q1.Count() > 0)
			{
				XElement xmlProjection = new XElement("projection");
				XElement xmlProj4EPSGname = new XElement("Proj4EpsgCode", "0000");
				xmlProjection.Add(xmlProj4EPSGname);
				XElement xmlProj4Comment = new XElement("Proj4Comment", "PCX conversion");
				xmlProjection.Add(xmlProj4Comment);
				XElement xmlProj4type = new XElement("Proj4type", projType);
				xmlProjection.Add(xmlProj4type);
				XElement xmlProj4params = createProjParams(projParameters);
				xmlProjection.Add(xmlProj4params);
				xmlProjection.Add(q1.ElementAt(0));
				CRS = xmlProjection.ToString();
				
			}
			return CRS;
		}
		/// <summary>
		/// Turns each "key,value" string into an element inserted before the trailing no_defs
		/// element. For example, {"lat_0,52", "no_defs", "k,1"} gives lat_0 and no_defs but drops
		/// k, because a bare no_defs ends processing. Other strings are ignored.
		/// </summary>
		private XElement createProjParams(string[] Projparams)
		{
			XElement rv = new XElement("Proj4params", new XElement("no_defs"));
			if (Projparams != null && Projparams.Length > 0)
			{
				foreach (string param in Projparams)
				{
					if (param != null)
					{
						if (param.Contains(','))
						{
							string[] keyvalue = param.Split(new char[] {','});
							if (keyvalue.Length ==2)
							{
								rv.Element("no_defs").AddBeforeSelf(new XElement(keyvalue[0], keyvalue[1]));
							}
						}
						else if (param.CompareTo("no_defs") == 0)
						{
							break;
						}
					}
				}
			}
			return rv;
		}

		public string[] PCTransDatumParameters()
		{
			if (_PCTransRepository == null)
			{
				_PCTransRepository = PCTransFetchDatums();
			}
			
			return _PCTransRepository;
		}
		public string[] Euref2018TRSParameters()
		{
			double version = 2018;
			if (_EurefRepository == null)
			{
				_EurefRepository = EurefFetchTables(version);
			}
			return _EurefRepository;
		}

		private string[] PCTransFetchDatums()
		{
			// The configured setting is parsed as a URI and forced to the file scheme so that its
			// local path can be used.
			Uri uri = new UriBuilder(new Uri(new AppConfigControl(this).GetAbsoluteSetting("PCTransDatums"))) {Scheme="file"}.Uri;
			return PCTransDatums.getDatumsPCTrans(uri);
		}

		private string[] EurefFetchTables(double version)
		{
			// Version 2018 gives the setting key "EurefTables_2018".
			string keystring = "EurefTables_" + version.ToString();
			Uri uri = new UriBuilder(new Uri(new AppConfigControl(this).GetAbsoluteSetting(keystring))) {Scheme="file"}.Uri;
			return EurefTables.getEurefTables(uri);
		}
		
		public string[] Proj4TransformParameters()
		{
			if (_Proj4Repository == null)
			{
				_Proj4Repository = Proj4FetchParameters();
			}
			
			return _Proj4Repository;
		}

		private string[] Proj4FetchParameters()
		{
			Uri uri = new UriBuilder(new Uri(new AppConfigControl(this).GetAbsoluteSetting("Proj4Datums"))) {Scheme="file"}.Uri;
			return Proj4Parameters.getParameters(uri);
		}
		protected static class DatumChecker
		{
			static private XElement _CheckedId;
			/// <summary>
			/// DatumID is split on ';' into acronym, name and region, and with four parts the first
			/// is skipped. A datum matches when these equal its realization acronym, its name and
			/// its realization region. Too few parts or unparsable XML give false.
			/// </summary>
			static public bool CheckDatum(string XMLDatum, string DatumID)
			{
				bool rv = false;
				try
				{
					_CheckedId = XElement.Parse(XMLDatum);
					string[] elemets = DatumID.Split(new char[]{';'});
					int i = 0;
					if (elemets.Length == 4) {i = 1;}
					if (_CheckedId.Element("realization").Element("acronym").Value.CompareTo(elemets[i]) == 0
					    && _CheckedId.Element("name").Value.CompareTo(elemets[i+1])==0
					    && _CheckedId.Element("realization").Element("region").Value.CompareTo(elemets[i+2])==0
					   )
					{
						rv = true;
					}
					else
					{
						_CheckedId = null;
					}
				}
				catch (Exception)
				{
					_CheckedId = null;
				}
				return rv;
			}
			
			static public XElement CheckedID()
			{
				return _CheckedId;
			}
		}
	}
}
