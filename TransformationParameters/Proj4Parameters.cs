/*
 * Reads a proj4-style epsg definitions file plus an ellipsoid XML file from one directory and
 * turns every entry into a projection XML string. getParameters loads the ellipsoids into the
 * static field first, because vToXml resolves ellps names against it while ReadFile tokenizes the
 * entries. AddParam normalizes each entry's key/value list, and vToXml converts it into the same
 * projection/datum/ellipsoide/realization layout the PCTrans datums use, with placeholders where
 * proj4 gives no value.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RTools.Util;

namespace TransformationParameters
{
	/// <summary>
	/// Beschrijving van ProjParameters.
	/// </summary>
	public class Proj4Parameters
	{
		public static XElement ellipsoide;

		/// <param name="path">De locatie van de proj4 parameterenbestanden</param>
		/// <returns>Array met elementen die parameters voor 1 CRS bevat</returns>
		public static string[] getParameters(Uri path)
		{
			List<string> rv = new List<string>();
			// The path is concatenated without a separator, so the configured location must end
			// with one. A missing or unreadable ellipsoid file throws an IOException even when no
			// epsg file exists.
			ellipsoide = ReadEllpsFile(path.LocalPath +"ellipsoid.xml");
			string filename = path.LocalPath +"epsg";
			if (File.Exists(filename)) {
				using (MemoryStream file = GetFile(filename))
				{
					using (StreamReader reader = new StreamReader(file))
					{
						rv = ReadFile(reader);
					}
				}
			}			

			return rv.ToArray();
		}
		
		private static XElement ReadEllpsFile(string filenaam) 
		{
			try {
				return XDocument.Load(filenaam).Element("ellipsoides");
			}
			catch (Exception error) 
			{
		        throw new IOException("Read ellipsoide file errore: " + error.Message); 
	        }
		}
		
		/// <summary>
		/// Reads the whole file into a memory stream that the caller disposes.
		/// </summary>
		private static MemoryStream GetFile(string filename)
		{
			FileStream fs = new FileStream(filename,FileMode.Open);
			using (BinaryReader reader = new BinaryReader(fs))
			{
				return new MemoryStream(reader.ReadBytes((int)fs.Length));
			}
		}

		
		/// <summary>
		/// Expects entries of the form "&lt;name&gt; key[=value] ... &lt;&gt;"; for example,
		/// "&lt;4326&gt; +proj=longlat +datum=WGS84 &lt;&gt;" gives name 4326 and the list
		/// "+proj=longlat", "+datum=WGS84". Comment lines before an entry become its comment, and a
		/// malformed entry throws an IOException carrying the line number.
		/// </summary>
		private static List<string> ReadFile(TextReader reader)
		{
			Token token = null;
			StreamTokenizer st = CreateTokenizer(reader);
			List<string> paramsetlist = new List<string>();
			string comment = "";
			string name = "";
			List<string> v = null;
			while (st.NextToken(ref token))
			{
				while (token is CommentToken)
				{
					// Consecutive comment tokens are joined by newlines, each losing its first two
					// characters; the leading newline is cut off below.
					comment = comment + '\n' + ((token is CommentToken) ?((token.StringValue.Length > 1)? token.StringValue.Substring(2) : ""):"");
					if (!st.NextToken(ref token))
						break;
				}
				if (comment.Length > 1) {comment = comment.Substring(1);}
				if (token.Equals('<'))
				{
					st.NextToken(ref token);
					if (!(token is WordToken))
						throw new IOException(token.LineNumber + ": Word expected after '<'");
					name = token.StringValue;
					st.NextToken(ref token);
					if (!token.Equals('>'))
						throw new IOException(token.LineNumber + ": '>' expected");

					st.NextToken(ref token);
					v = new List<string>();
					// Reads key or key=value pairs up to the '<' that starts the closing "<>".
					while (!token.Equals('<'))
					{
						// Sometimes a '+' is used, sometimes not
						if (token.Equals('+'))
							st.NextToken(ref token);
						if (!(token is WordToken))
							throw new IOException(token.LineNumber + ": Word expected after '+'");
						string key = token.StringValue;
						st.NextToken(ref token);
						if (token.Equals('='))
						{
							st.NextToken(ref token);
							string value = token.StringValue;
							st.NextToken(ref token);
							AddParam(v, key, value);
						}
						else
						{
							AddParam(v, key, null);
						}
					}
					st.NextToken(ref token);
					if (!token.Equals('>'))
						throw new IOException(token.LineNumber + ": '<>' expected");

					paramsetlist.Add(vToXml(v, comment, name));
					// The comment is cleared only after an entry, so comments followed by anything
					// other than an entry carry over to the next one.
					comment = "";
				}
			}
			return paramsetlist;
		}
		
		/// <summary>
		/// Digits, '.', '-', '+', ',', quotes, '_' and '@' are made word characters so that numbers
		/// and comma lists such as towgs84 values are read as single word tokens. '#' starts a
		/// comment that is returned as a token.
		/// </summary>
		private static StreamTokenizer CreateTokenizer(TextReader reader)
		{
			StreamTokenizer st = new StreamTokenizer(reader);
			st.Settings.CommentChar('#');
			st.Settings.OrdinaryChars('0', '9');
			st.Settings.OrdinaryChars('.', '.');
			st.Settings.OrdinaryChars('-', '-');
			st.Settings.OrdinaryChars('+', '+');
			st.Settings.WordChars('0', '9');
            st.Settings.WordChars('\'','\'');
            st.Settings.WordChars('\"','\"');
			st.Settings.WordChars('_','_');
			st.Settings.WordChars('.', '.');
			st.Settings.WordChars('-', '-');
			st.Settings.WordChars('+', '+');
			st.Settings.WordChars(',', ',');
			st.Settings.WordChars('@', '@');

			st.Settings.GrabComments = true;
			return st;
		}
		
		/// <summary>
		/// Ensures every stored entry starts with '+': key "proj" with value "utm" becomes
		/// "+proj=utm", and a key without a value such as "no_defs" becomes "+no_defs".
		/// </summary>
		private static void AddParam(ICollection<string> v, string key, string value)
		{
			string proj4key = key;
			if (!key.StartsWith("+"))
			{
				proj4key = "+" + key;
			}
			if (value != null)
			{
				v.Add(proj4key + "=" + value);
			}
			else
			{
				v.Add(proj4key);
			}
		}
		/// <summary>
		/// Sorts each entry by key: flags become empty elements in Proj4params, ellps copies the
		/// matching ellipsoid constants, proj sets the type, towgs84 fills the parameters, a and b
		/// become axis values, and datum sets the datum name. Any other key goes into Proj4params
		/// under its own name. Keys are compared in lower case, but the stored element name keeps
		/// the original case.
		/// </summary>
		private static string vToXml(ICollection<string> v, string comment, string name)
		{
			XElement xmlProj4EPSGname = new XElement("Proj4EpsgCode", name);
			XElement xmlProj4Comment = new XElement("Proj4Comment", comment);
			XElement xmlProj4type = new XElement("Proj4type");
			XElement xmlProj4params = new XElement("Proj4params");
			XElement xmlDatum = new XElement("datum");
			XElement xmlDatum_name = new XElement("name","unknown");
			XElement xmlEllpsConstants = new XElement("ellipsoide");
			XElement xmlRealization = new XElement("realization");
			XElement xmlParamValues = new XElement("parameters");
			char[] cTrimPlus = { '+' };
			foreach (string keyValue in v)
			{
				var kv = keyValue.Split(new char[] { '=' });
				if (kv.Length == 1)
				{
					XElement xmlParam = new XElement(kv[0].Trim(cTrimPlus));
					xmlProj4params.Add(xmlParam);
				}
				else
				{
					string key = kv[0].Trim(cTrimPlus).ToLower();
					switch(key)
					{
						case "ellps":{
							findellips(xmlEllpsConstants,kv[1]);
							break;
						}
						case "proj":{
							xmlProj4type.SetValue(kv[1]);
							break;
						}
						case "towgs84":{
							string[] values = kv[1].Split(new char[] {','});
							// Values are mapped by position to DX, DY, DZ, RX, RY, RZ and
							// ScaleFactor; "1,2,3" gives only the three shifts, and values past
							// the seventh are ignored.
							for(int i = 0; i < values.Length; i++)
							{
								switch (i)
								{
									case 0 :{
										XElement xmlParam = new XElement("DX", values[i]);
										xmlParamValues.Add(xmlParam);
										break;
									}
									case 1 :{
										XElement xmlParam = new XElement("DY", values[i]);
										xmlParamValues.Add(xmlParam);
										break;
									}
									case 2 :{
										XElement xmlParam = new XElement("DZ", values[i]);
										xmlParamValues.Add(xmlParam);
										break;
									}
									case 3 :{
										XElement xmlParam = new XElement("RX", values[i]);
										xmlParamValues.Add(xmlParam);
										break;
									}
									case 4 :{
										XElement xmlParam = new XElement("RY", values[i]);
										xmlParamValues.Add(xmlParam);
										break;
									}
									case 5 :{
										XElement xmlParam = new XElement("RZ", values[i]);
										xmlParamValues.Add(xmlParam);
										break;
									}
									case 6 :{
										XElement xmlParam = new XElement("ScaleFactor", values[i]);
										xmlParamValues.Add(xmlParam);
										break;
									}
								}
							}
							break;
						}
						case "a":{
							XElement xmlParam_axis_a = new XElement("axis_a", kv[1]);
							xmlEllpsConstants.Add(xmlParam_axis_a);
							break;
						}
						case "b":{
							XElement xmlParam_axis_b = new XElement("axis_b", kv[1]);
							xmlEllpsConstants.Add(xmlParam_axis_b);
							break;
						}
						case "datum" :{
							xmlDatum_name.SetValue(kv[1]);
							break;
						}
						default: {
							XElement xmlParam = new XElement(kv[0].Trim(cTrimPlus), kv[1]);
							xmlProj4params.Add(xmlParam);
							break;
						}
					}
				}
			}
			
			XElement rv = new XElement("projection");
			rv.Add(xmlProj4EPSGname);
			rv.Add(xmlProj4Comment);
			rv.Add(xmlProj4type);
			rv.Add(xmlProj4params);
			
			xmlDatum.Add(xmlDatum_name);
			
			var q1 = xmlEllpsConstants.Elements();
			// With exactly two constants, such as from +a and +b alone, the ellipsoid is completed
			// with an unknown name and acronym and a flattening of 0.0.
			if (q1.Count() == 2)
			{
				xmlEllpsConstants = new XElement("ellipsoide",
				                                 new XElement("name","unknown"),
				                                 new XElement("acronym","unknown"),
				                                 q1.ElementAt(0),
				                                 q1.ElementAt(1),
				                                 new XElement("flattening","0.0"));
			}
			xmlDatum.Add(xmlEllpsConstants);
			
			// Proj4 entries carry no realization metadata, so fixed placeholders fill the fields
			// that PCTrans realizations provide.
			XElement xmlregion = new XElement("region","unknown");
			XElement xmlstatus = new XElement("status","active");
			XElement xmldate = new XElement("date");
			XElement xmlacronym = new XElement("acronym","unknown");
			XElement xmldescription = new XElement("description");
			XElement xmlsource = new XElement("source","proj4");
			
			xmlRealization.Add(xmlregion);
			xmlRealization.Add(xmlstatus);
			xmlRealization.Add(xmldate);
			xmlRealization.Add(xmlacronym);
			xmlRealization.Add(xmldescription);
			xmlRealization.Add(xmlsource);
			xmlRealization.Add(xmlParamValues);
			xmlDatum.Add(xmlRealization);
			rv.Add(xmlDatum);
			return rv.ToString();
		}
		
		/// <summary>
		/// Appends copies of the children of every ellipsoid whose acronym equals the name. An
		/// unknown name leaves the parent untouched.
		/// </summary>
		private static void findellips(XElement parent, string ellpsname)
		{
			  var q1 = (from node in ellipsoide.Elements("ellipsoide")
			          where node.Element("acronym").Value.CompareTo(ellpsname) == 0
			          select node);
			if (q1.Count() > 0)
			{
				foreach(XElement item in q1.Elements())
				{
					parent.Add(item);
				}
			}
		}
}
}
