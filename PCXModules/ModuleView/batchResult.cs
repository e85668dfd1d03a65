/*
 * Parses the XML reply of a batch run and answers questions about it. The constructor keeps the
 * text of an error root in batchError. For a PCTransAction root it picks one output element into
 * resultOutput: PCXModule under PCXFeatures, else PCXFeatures, else output when it lists a
 * BatchFile or FeatureFile. Any other shape leaves resultOutput null. The query methods read
 * resultOutput, and the per-feature helpers work on elements taken from featureSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PCXModules.ModuleView
{
    public class batchResult
    {
        /// <summary>
        /// Null for an error reply or one with none of the expected output elements; every query
        /// checks this first.
        /// </summary>
        public readonly XElement resultOutput;
        private string batchFileName;
        private string featureFileName;
        private string batchError;

        public batchResult(string ResultInXMLString)
        {
            resultOutput = null;
            batchFileName = string.Empty;
            featureFileName = string.Empty;
            batchError = string.Empty;

            // XElement.Parse throws on malformed XML, so construction fails instead of producing
            // an empty result.
            XElement resultXML = XElement.Parse(ResultInXMLString);

            if (resultXML.Name.ToString().CompareTo("error") == 0)
            {  //error
                batchError = resultXML.Value;
            }
            else
            {
                if (resultXML.Name.ToString().CompareTo("PCTransAction") == 0)
                {  //normal
                    // Each level is checked before use because Element returns null for a missing
                    // child.
                    if ((resultXML.HasElements) && (resultXML.Elements("output").Count() > 0))
                    {
                        if (resultXML.Element("output").Elements("PCXFeatures").Count() > 0)
                        {
                            if (resultXML.Element("output").Element("PCXFeatures").Elements("PCXModule").Count() > 0)
                            {
                                resultOutput = resultXML.Element("output").Element("PCXFeatures").Element("PCXModule");
                            }
                            else
                            {
                                resultOutput = resultXML.Element("output").Element("PCXFeatures");
                            }
                        }
                        else
                        {
                            if (resultXML.Element("output").Elements("BatchFile").Count() > 0)
                            {
                                resultOutput = resultXML.Element("output");
                            }
                            // When both BatchFile and FeatureFile exist the output element is
                            // already chosen, so this second test matters only when there is no
                            // BatchFile.
                            if ((resultXML.Element("output").Elements("FeatureFile").Count() > 0) && (resultOutput == null))
                            {
                                resultOutput = resultXML.Element("output");
                            }
                        }
                    }
                }
            }
        }

        public bool IsFeature()
        {
            bool feature = false;
            if (resultOutput != null)
            {
                // True when resultOutput is either PCXFeatures or PCXModule; replies that only
                // report files give false.
                feature = (resultOutput.Name.ToString().CompareTo("PCXFeatures") == 0 || resultOutput.Name.ToString().CompareTo("PCXModule") == 0);
            }
            return feature;
        }

        public bool IsBatchFile()
        {
            bool bFile = false;
            if (resultOutput != null)
            {
                if (resultOutput.Elements("BatchFile").Count() > 0)
                {
                    bFile = true;
                    // Side effect: stores the name that BatchFile returns, which stays empty until
                    // this method has found one.
                    batchFileName = resultOutput.Element("BatchFile").Value;
                }
            }
            return bFile;
        }

        public bool IsError()
        {
            if (batchError.Length > 0)
                return true;
            else
                return false;
        }

        public string BatchError()
        {
            string info = string.Empty;
            if (IsError())
                info = batchError;
            return info;
        }

        public string BatchFile()
        {
            return batchFileName;
        }

        public bool IsFeatureFile()
        {
            bool bFile = false;
            if (resultOutput != null)
            {
                if (resultOutput.Elements("FeatureFile").Count() > 0)
                {
                    bFile = true;
                    // Side effect: stores the name that FeatureFile returns.
                    featureFileName = resultOutput.Element("FeatureFile").Value;
                }
            }
            return bFile;
        }

        public string FeatureFile()
        {
            return featureFileName;
        }

        public bool HasOneFeature()
        {
            // A single feature means a PCXFeature child without a FileOutput child; a feature that
            // was written to a file does not count.
            if (IsFeature() && resultOutput.Elements("PCXFeature").Count() > 0 && resultOutput.Element("PCXFeature").Elements("FileOutput").Count() == 0)
                return true;
            else
                return false;
        }

        public List<XElement> featureSet()
        {
            List<XElement> FS = new List<XElement>();
            if (HasOneFeature())
            { // single feature
                // Collects only the featureset children of the first PCXFeature; the list is empty
                // unless HasOneFeature holds.
                foreach (XElement setItem in resultOutput.Element("PCXFeature").Elements("featureset"))
                {
                    FS.Add(setItem);
                }
            }
            return FS;
        }

        public string special(XElement feat)
        {
            string spec = string.Empty;
            // Returns the specialize text under featuretype, or an empty string when featuretype
            // is absent.
            if (feat.Elements("featuretype").Count() > 0)
            {
                spec = feat.Element("featuretype").Element("specialize").Value;
            }
            return spec;
        }

        public string AreaSize(XElement feat)
        {
            string area = string.Empty;
            if (feat.Elements("AreaSize").Count() > 0)
            {
                area = feat.Element("AreaSize").Element("area").Value;
            }
            return area;
        }

        public XElement pointA(XElement feat)
        {
            XElement la = null;
            // Returns null when there is no pointa child; SetBatchResult passes that straight to
            // the point constructor.
            if (feat.Elements("pointa").Count() > 0)
            {
                la = feat.Element("pointa");
            }
            return la;
        }

        public XElement AziDis(XElement feat)
        {
            XElement aziDis = null;
            if (feat.Elements("AzimuthDistance").Count() > 0)
            {
                aziDis = feat.Element("AzimuthDistance");
            }
            return aziDis;
        }
    }
}
