using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PCTransGeodetic;

namespace PCXDataLayer
{
    /// <summary>
    /// Class for the DataLayer. In this class all the functions related
    /// to the creation of the digest of datafiles are stored.
    /// </summary>
    public class Digest
    {
        /// <summary>
        /// Enumerated value for the algorithms to be used
        /// </summary>
        public enum HashAlgorithm { MD5, SHA1, SHA256, SHA384, SHA512, NN, ALL }

        /// <summary>
        /// The algorithm currently in use
        /// </summary>
        private HashAlgorithm _InUse;

        /// <summary>
        /// The hash value to compare with when no hash file is given
        /// </summary>
        public String HashString { get; set; }

        /// <summary>
        /// The algorithm in use has to be determine at the creation of the instance
        /// </summary>
        /// <param name="haInUse">The incoming value is a HashAlgorithm value
        /// such as; HashAlgorithm.MD5</param>
        public Digest(HashAlgorithm haInUse)
        {
            _InUse = haInUse;
        }

        /// <summary>
        /// The algorithm in use has to be determine at the creation of the instance
        /// </summary>
        /// <param name="Algorithm">The incoming value is a string with the name of the
        /// Algorithm. The corresponding HashAlgorithm value is determined inside the
        /// function.
        /// </param>
        public Digest(String Algorithm)
        {
            // An unmatched name sets nothing, so _InUse keeps its default, MD5, which is the enum
            // member with value 0. A null name throws before the switch is reached.
            switch (Algorithm.ToUpper())
            {
                case ("MD5"):
                    _InUse = HashAlgorithm.MD5;
                    break;

                case ("SHA1"):
                    _InUse = HashAlgorithm.SHA1;
                    break;

                case ("SHA256"):
                    _InUse = HashAlgorithm.SHA256;
                    break;

                case ("SHA384"):
                    _InUse = HashAlgorithm.SHA384;
                    break;

                case ("SHA512"):
                    _InUse = HashAlgorithm.SHA512;
                    break;

                case ("NN"):
                    _InUse = HashAlgorithm.NN;
                    break;

                case ("ALL"):
                    _InUse = HashAlgorithm.ALL;
                    break;
            }
        }

        /// <summary>
        /// When the digest algorithm is executed it will calculate a digest of the file.
        /// This function compares it with the digest stored in a separated file or in the
        /// propertie of the instance. If they are the same it is likely that the files
        /// are the same and the return value says so, Otherwise it will say that there
        /// might be a fault.
        /// </summary>
        /// <param name="dataFilePath">This is the full path of the file to be hashed</param>
        /// <param name="hashFilePath">This is the full path of the file with the digest</param>
        /// <returns>The return value is an XML string</returns>
        public String CheckFileHash(Uri dataFilePath, Uri hashFilePath)
        {
            String xmlWithWork = String.Empty;

            // The enum name, such as "SHA256", is passed as the algorithm. The result is an XML
            // string that holds either the hash or a root element named error.
            String ResultFromDigest = new PCTransGeodetic.PCTransGeodetic().Digest(dataFilePath, _InUse.ToString());
            //The result of the digest result is stripped to get the digest
            String hash = String.Empty;
            if (GetResultHashFromDigest(ResultFromDigest, out hash)) //No error
            {
                // This is the expected hex length of the hash. ALL gives -1, so for ALL the length
                // test below never matches.
                int size = VVAlgorithmAndBytes(_InUse, null); //returns the number of bytes of the given algorithm
                try
                {
                    String toBeChecked = String.Empty;
                    //The complete script has to be compared with the contents of the txt file
                    if (hashFilePath != null) //There is a file given
                    {
                        // Only the first line of the hash file is compared. An empty file yields
                        // null, the Length test then throws, and the exception message is returned
                        // instead of XML.
                        using (StreamReader sr = File.OpenText(hashFilePath.LocalPath))
                        {
                            toBeChecked = sr.ReadLine();
                        }
                    }
                    else
                        toBeChecked = HashString;

                    xmlWithWork = "<hashCheck>";
                    // The length is tested first so that a value from another algorithm is
                    // reported apart from a plain mismatch. For example, a 40-character SHA1 value
                    // against SHA256, which expects 64, gives the does_not_comply result.
                    if (size == toBeChecked.Length)
                    {
                        // The comparison is ordinal and ignores case, so upper- and lowercase hex
                        // digits match.
                        StringComparer scVariableName = StringComparer.OrdinalIgnoreCase;
                        if (scVariableName.Compare(hash, toBeChecked) == 0)
                        {
                            xmlWithWork = xmlWithWork + "<check>OK</check>";
                        }
                        else
                        {
                            xmlWithWork = xmlWithWork + "<check>Fault</check>";
                        }
                    }
                    else
                        xmlWithWork = xmlWithWork + "<check>Hashstring_and_HashAlgorithm_does_not_comply</check>";

                    xmlWithWork = xmlWithWork + "</hashCheck>";
                }
                catch (Exception e)
                {
                    // Callers get a plain message here, not the hashCheck XML.
                    xmlWithWork = e.Message;
                }
            }
            else //result with error
            {
                // The digest result is passed on unchanged, whether it is error XML or text that
                // could not be parsed.
                xmlWithWork = ResultFromDigest; //It is an error message
            }
            return xmlWithWork;
        }

        /// <summary>
        /// The digest function returns just the hash value of the file. This
        /// function saves the hash value in a file if CreateFile is true.
        /// In name of the file it adds the digest algorithm used plus the time and
        /// date. If more than a file is used it also saves the hash value of the
        /// second file.
        /// </summary>
        /// <param name="dataFilePath">Full path of the data file to be hashed</param>
        /// <param name="CreateFile">true the file will be created. False noThe string
        /// returned contains the digest</param>
        /// <returns>In success the filename if not the Url of the documentation</returns>
        public String FileHash(Uri dataFilePath, bool CreateFile)
        {
            String hashStructure = String.Empty;

            String ResultFromDigest = new PCTransGeodetic.PCTransGeodetic().Digest(dataFilePath, _InUse.ToString());

            String sourceFile = dataFilePath.LocalPath;

            if (CreateFile) //If true a file will be made for the data value of the result
            {
                try
                {
                    // Each child element of the digest result becomes one file, with the element
                    // name as its extension.
                    XElement xHashFileDigest = XElement.Parse(ResultFromDigest);
                    foreach (XElement xElement in xHashFileDigest.Elements())
                    {
                        String hashFileExt = String.Format(".{0}", xElement.Name.ToString());
                        String hashFileName = String.Empty;
                        // For example, C:\d\a.txt has 10 characters and the extension .txt has 4,
                        // so pos is 6 and a child named SHA256 gives C:\d\a.SHA256. Without an
                        // extension pos is the full length, and the new extension is only
                        // appended.
                        int pos = sourceFile.Length - Path.GetExtension(sourceFile).Length; //possible first
                        if (pos > 0)    //There is an extension
                        {
                            hashFileName = sourceFile.Substring(0, pos) + hashFileExt;
                        }
                        else
                            hashFileName = sourceFile + hashFileExt;

                        // This is overwritten on each pass, so only the last file's result decides
                        // what is returned.
                        hashStructure = CreateHashFile(hashFileName, xElement.Value);
                    }

                    // Empty means the last file was written or there was no child element. The
                    // digest XML is then returned.
                    if (hashStructure.Length == 0)
                        hashStructure = ResultFromDigest;
                }
                catch (Exception f)
                {
                    // A result that is not XML, such as plain error text, ends here with no file
                    // written.
                    return f.Message;
                }
            }
            else //False: no file has to be made and the hash has to be return as an XML string.
            {
                hashStructure = ResultFromDigest;
            }
            return hashStructure;
        }

        /// <summary>
        /// This function will create a file with the digest attached
        /// </summary>
        /// <param name="FileName">The filename created along the rules of this function</param>
        /// <param name="hash">The generated digest of for the datafile</param>
        /// <returns>If succesfull an empty string</returns>
        private String CreateHashFile(String FileName, String hash)
        {
            String _result = String.Empty;
            try
            {
                // File.Create replaces an existing hash file of the same name.
                using (FileStream fs = File.Create(FileName))
                {
                    // GetBytes writes no byte order mark, whatever the constructor flag, so the
                    // file holds only the hash text.
                    Byte[] info = new UTF8Encoding(true).GetBytes(hash);
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
            }
            catch (Exception e)
            {
                // An empty string means success; any other value is the exception message.
                _result = (e.Message);
            }
            return _result;
        }

        /// <summary>
        /// In this function checks the Algorithm or the length Of the HashString and return the explected length
        /// </summary>
        /// <param name="algorithm">The Used algoritm</param>
        /// <param name="HashString">The hashstring itself</param>
        /// <returns>The number of expected characters</returns>
        private int VVAlgorithmAndBytes(HashAlgorithm algorithm, String HashString)
        {
            // -1 is returned for NN, for ALL and for any value not listed.
            int size = -1;
            if (algorithm != HashAlgorithm.NN)
            {
                switch (algorithm)
                {
                    case (HashAlgorithm.MD5):
                        // The number of hex characters is twice the digest bytes. MD5 has 16 bytes
                        // and gives 32, SHA1 20 gives 40, SHA256 32 gives 64, SHA384 48 gives 96,
                        // and SHA512 64 gives 128.
                        size = 32;
                        break;

                    case (HashAlgorithm.SHA1):
                        size = 40;
                        break;

                    case (HashAlgorithm.SHA256):
                        size = 64;
                        break;

                    case (HashAlgorithm.SHA384):
                        size = 96;
                        break;

                    case (HashAlgorithm.SHA512):
                        size = 128;
                        break;

                    default:
                        break;
                }
            }
            else  //If NN (Not indicated) then the Hash Checks if the value fit with some standard algorithms
            {
                // For NN the length picks the algorithm and changes _InUse for later calls on this
                // instance, but the returned size stays -1. Lengths not listed leave _InUse as NN.
                if (HashString.Length > 0 && algorithm == HashAlgorithm.NN)
                {
                    switch (HashString.Length)
                    {
                        case (32): _InUse = HashAlgorithm.MD5;
                            break;

                        case (40): _InUse = HashAlgorithm.SHA1;
                            break;

                        case (64): _InUse = HashAlgorithm.SHA256;
                            break;

                        case (96): _InUse = HashAlgorithm.SHA384;
                            break;

                        case (128): _InUse = HashAlgorithm.SHA512;
                            break;
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// This function returns the hash value from the normal resulr produced. It checks
        /// also whether it is an error type of the XML or a hash value
        /// </summary>
        /// <param name="resultfromdigest">The XML string with either the error or hash value</param>
        /// <param name="hash">The hash value if no error is produced</param>
        /// <returns>true if a hash value was found, otherwise false</returns>
        private bool GetResultHashFromDigest(String resultfromdigest, out String hash)
        {
            bool retVal = false;
            hash = String.Empty;
            try
            {
                XElement xHashFileDigest = XElement.Parse(resultfromdigest);
                // A root named error marks a failed digest. This comparison is case-sensitive.
                if (xHashFileDigest.Name.ToString().CompareTo("error") == 0)
                {
                    return retVal;
                }
                else
                {
                    // The hash is the text of the first child. If that node is not an element,
                    // xHash is null, and the exception lands in the catch, which gives false.
                    XElement xHash = xHashFileDigest.FirstNode as XElement;
                    hash = xHash.Value;
                    retVal = true;
                }
            }
            catch
            {
                // Input that cannot be parsed is reported as no hash, not as an exception.
                return retVal;
            }
            return retVal;
        }
    }
}
