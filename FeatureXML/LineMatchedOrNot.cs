using System.Text.RegularExpressions;

/*
Hier wordt bepaald of een regel voldoet aan het opgegeven formaat en dataformaat.
*/

namespace FeatureXML
{
    /// <summary>
    /// Turns one raw input line into text and matches it. The line counts as matched only when the
    /// match has exactly nrMatchGroups groups plus group 0.
    /// </summary>
    public class LineMatchedOrNot
    {
        public readonly bool matched;
        public readonly string theLine;
        public readonly Match theMatch;

        public LineMatchedOrNot(byte[] inputline, int nrBytes, string regexString, int nrMatchGroups)
        {
            var pureString = string.Empty;
            var lineEnd = (nrBytes > 0 && inputline[nrBytes] == 0x0a && inputline[nrBytes - 1] != 0x0d) ? nrBytes : nrBytes - 1; //regel met alleen LF: geen CR over te slaan
            for (var count = 0; count < lineEnd; count++)
            {
                // Each byte becomes one char with the same code, so a multi-byte UTF-8 character
                // becomes several characters.
                pureString += System.Convert.ToChar(inputline[count]);
            }

            theLine = pureString.Trim();
            theMatch = Regex.Match(theLine, regexString);
            matched = ((theMatch.Groups.Count == nrMatchGroups + 1) ? true : false); //exact, same as input

            // Fallback: "(\d{2}[.]\d+)" is retried as "(\d{2})", with the same group check.
            var patern =  "}[.]\\d+";
            var replace = "}";
            if (!matched && regexString.Contains(patern))
            {
                //ondersteuning voor decimale nrs MOET hier. Makkelijkste is om de {n} weg te laten.

                var regxTemp = regexString.Replace(patern, replace);
                theMatch = Regex.Match(theLine, regxTemp);
                matched = ((theMatch.Groups.Count == nrMatchGroups + 1) ? true : false); //exact, same as input
            }
        }
    }
}
