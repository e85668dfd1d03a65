/*
 * Runs batch jobs described in XML and checks whether a data file fits a match rule.
 * CheckBatchProcess parses a rule into DataCheck, then either scans the first lines of a flat file
 * against a line rule or compares element names of an XML file's feature schema with a rule
 * schema. BatchProcessPCTrans parses the batch through GetBatchInfo, which fills InfoOfBatch and
 * InfoOfData, then either writes batch and feature files or runs DoTheBatch. DoTheBatch dispatches
 * by data type to a single module run, a flat file run or an XML file run; the file runs read
 * input in blocks and hand each block to TheModules. Results and failures come back as XML
 * strings, with failures as error elements rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Text.RegularExpressions;
using XMLBatchFeature;
using FeatureXML;
using ModulesCode;

namespace BatchProcessControl
{
    /// <summary>
    /// Fields below are shared between the public methods and their helpers and keep their values
    /// across calls, so calls on one instance are not independent of each other.
    /// </summary>
    public class BatchProcessControl : IBatchProcessControl
    {
        /// <summary>
        /// Set by GetBatchInfo when the batch root has a BATCH child; BatchProcessPCTrans takes
        /// null to mean no batch settings were found.
        /// </summary>
        BatchInfo InfoOfBatch;
        /// <summary>
        /// Replaced on each GetBatchInfo call and holding the step nodes; the file runs also set
        /// its InputNode before every block is passed to TheModules.
        /// </summary>
        DataInfo InfoOfData;
        /// <summary>
        /// Parsed match rule; CheckTheMatch and CheckTheXml store counts, status and lines that did
        /// not match in it, and DCToXml turns it into the returned XML.
        /// </summary>
        DataCheck DC;
        /// <summary>
        /// Running total of features parsed by MatchedFeatures; it only grows, so its value marks
        /// block boundaries and a value above zero tells the next block that it continues a module.
        /// </summary>
        int xmlFeatureCounter;
        /// <summary>
        /// Raised by the schema validation handler; MatchedFeatures drops the feature it is
        /// building when it sees the flag.
        /// </summary>
        Boolean mismatchDetected;
        /// <summary>
        /// This method is not per session id
        /// </summary>
        /// <returns></returns>
        public String CheckBatchProcess(String FileMatchRuleElement)
        {
            String returnMessage = String.Empty;
            try
            {
                // A malformed rule element fails here and lands in the outer catch; failures while
                // checking land in the inner one, and both return the bare exception message
                // instead of XML.
                DC = new DataCheck(XElement.Parse(FileMatchRuleElement));
                try {
                    // When TypeOfData is neither flatfile nor xml, nothing is checked and an empty
                    // string is returned.
                    if (DC.TypeOfData == DataCheck.DataFormat.flatfile)
                    {
                        returnMessage = CheckTheMatch();
                    }else if (DC.TypeOfData == DataCheck.DataFormat.xml)
                    {
                        returnMessage = CheckTheXml();
                    }
                }catch(Exception ex) {
                    returnMessage = ex.Message;
                }
            }
            catch (Exception ex)
            {
                returnMessage = ex.Message;
            }
            return returnMessage;
        }

        public String BatchProcessPCTrans(Guid SessionID, Uri LogDirectory, String BatchData)
        {
            String returnMessage = string.Empty;
            // No file URI is given, so BatchData is parsed as XML text; on a parse failure the
            // result is an error element, which DoTheBatch returns unchanged.
            XElement BatchInput = GetBatchInfo(null, BatchData); //<=batchfile is null
            // With no batch settings, DoTheBatch still runs so it can return either the parse
            // error or its "Corrupt batch file" error.
            if (InfoOfBatch != null)
            {
                // A positive FilesToCreate only writes files from the batch; the batch itself is
                // not run in that case.
                if (InfoOfBatch.FilesToCreate > 0)
                    returnMessage = CreateBatchFiles(InfoOfBatch.FilesToCreate, LogDirectory, BatchInput);
                else
                {
                    String tobelogged = DoTheBatch(BatchInput);
                    // Logging happens only when the directory has a path; the string LogPCXAction
                    // returns is ignored, so a logging error does not change the batch result.
                    if (LogDirectory.AbsolutePath.Length >0)
                        LogPCXAction(SessionID, LogDirectory, tobelogged);
                    returnMessage = tobelogged;
                }

            }
            else
                returnMessage = DoTheBatch(BatchInput);
            return returnMessage;
        }

        /// <summary>
        /// FilesToCreate is decoded by CreateBatchOptions.OptionBools into the flags read below;
        /// the result is a PCTransAction element holding error elements and at most one output
        /// element.
        /// </summary>
        private String CreateBatchFiles(int FilesToCreate, Uri LogDirectory, XElement BatchData)
        {
            XElement returnMessage = new XElement("PCTransAction");
            
            CreateBatchOptions.OptionBools CBO = new CreateBatchOptions.OptionBools(FilesToCreate);
            if (CBO.BatchFile)
            {
                String createBatchFile = CreateBatchFile(LogDirectory, BatchData, CBO.EmptyInput);
                // CreateBatchFile returns either a path or an error string; a contained error tag
                // is what tells them apart, and the error text is parsed back into an element.
                if (createBatchFile.Contains("<error>"))
                    returnMessage.Add(XElement.Parse(createBatchFile));
                else
                    returnMessage.Add(new XElement("output", new XElement("BatchFile", createBatchFile ) ) ) ;
            }
            // The feature file entry goes first in any existing output element; when both succeed
            // the result is PCTransAction/output with FeatureFile followed by BatchFile.
            if (CBO.FeatureFile)
            {
                String createFeatureFile = CreateFeatureFile(LogDirectory, BatchData);
                if (createFeatureFile.Contains("<error>"))
                    returnMessage.Add(XElement.Parse(createFeatureFile));
                else if(returnMessage.Elements("output").Count() >0)
                    returnMessage.Element("output").AddFirst( 
                            new XElement("FeatureFile",createFeatureFile ) ) ;
                else
                    returnMessage.Add(new XElement("output",
                                new XElement("FeatureFile", createFeatureFile)));
            }

            return returnMessage.ToString();
        }

        /// <summary>
        /// One log file per local calendar day, named Sessions_ plus the date as yyyyMMdd, in the
        /// given directory.
        /// </summary>
        private String LogPCXAction(Guid SessionID, Uri DirectoryName, String logData)
        {
            //Log to a file named Sessions_"yyyyMMdd".xml
            String logfile;
            String logdatestring;
            DateTime Now = DateTime.Now.Date;

            logdatestring = Now.ToString("yyyyMMdd");
            logfile = Path.Combine(DirectoryName.LocalPath, String.Format("Sessions_{0}.xml", logdatestring));

            // A new file gets an empty Sessions root so that AddToLogFile can load it and find
            // that root.
            if (!File.Exists(logfile))
            {
                //Create logfile!
                try
                {
                    XElement PCTransLog = new XElement("Sessions");
                    XDocument logDocument = new XDocument();
                    logDocument.Add(PCTransLog);
                    logDocument.Save(logfile);
                    System.Threading.Thread.Sleep(1000);
                }
                catch (Exception ex)
                {
                    // Failures are returned as an error string, the same form AddToLogFile uses.
                    return String.Format("<error>{0}</error>", ex.Message);
                }
            }
            return AddToLogFile(SessionID, logfile, logData);
        }

        /// <summary>
        /// Appends the log XML to the session element whose ID equals SessionID, creating that
        /// session first when absent, and saves the whole file again.
        /// </summary>
        private String AddToLogFile(Guid SessionID, String logfile, String logdata)
        {
            // Parsing happens before the try, so log text that is not XML throws to the caller
            // instead of becoming an error string.
            XElement LogTest = XElement.Parse(logdata);
            try
            {
                XElement logDocument = XDocument.Load(logfile).Element("Sessions");
                XElement sessionElement = null;

                // IDs are compared as text with the GUID's default string form, which is the same
                // form used when this method writes an ID.
                IEnumerable<XElement> smatch = from node in logDocument.Elements("session")
                                               where (node.Element("ID").Value.ToString().CompareTo(SessionID.ToString()) == 0)
                                               select node;
                // With several matching sessions only the first one receives the entry.
                if (smatch.Count() > 0)
                    sessionElement = smatch.ElementAt(0);
                else
                {
                    sessionElement = new XElement("session");
                    sessionElement.Add(new XElement("ID", SessionID));
                    // The session date is stored in UTC, while the file name uses the local date.
                    sessionElement.Add(new XElement("date", DateTime.UtcNow));
                    logDocument.Add(sessionElement);
                }

                sessionElement.Add(LogTest);
                logDocument.Save(logfile);
                System.Threading.Thread.Sleep(1000);
                // An empty string means the entry was saved.
                return string.Empty;
            }
            catch (Exception ex)
            {
                return String.Format("<error>{0}</error>", ex.Message);
            }
        }

        /// <summary>
        /// Get the information about the batch
        /// </summary>
        /// <param name="BatchInputFile"></param>
        /// <returns></returns>
        private XElement GetBatchInfo(Uri BatchInputFile, String BatchData)
        {
            // Returns either the parsed batch root or an element named "error"; callers tell them
            // apart by the element name.
            XElement XmlError = null;
            XElement XmlBatchData = null;
            //Read the Batch File
            if (BatchInputFile != null)
            {
                try
                {
                    // FirstNode is null when it is not an element, for example a leading comment;
                    // the loop below then throws and returns the "#batchInfo." error.
                    XmlBatchData = XDocument.Load(BatchInputFile.LocalPath).FirstNode as XElement;
                }
                catch (Exception ex)
                {
                    XmlError = new XElement("error", ex.Message);
                    return XmlError;
                }
            }else{
                try
                {
                    XmlBatchData = XElement.Parse(BatchData);
                }
                catch (Exception ex)
                {
                    XmlError = new XElement("error", ex.Message);
                    return XmlError;
                }
            }
             //Now read the needed info
            try
            {
                // StepNodes stays null until the first STEP child is found.
                InfoOfData = new DataInfo();

                foreach (XElement el in XmlBatchData.Elements())
                {
                    // Child names are upper-cased, so BATCH and STEP match in any letter case;
                    // other children are ignored.
                    switch (el.Name.ToString().ToUpper())
                    {
                        case "BATCH":
                            // BatchInfo receives the root's first child node rather than el; the
                            // two are the same element when the batch element comes first.
                            InfoOfBatch = new BatchInfo(XmlBatchData.FirstNode as XElement);
                            break;
                        case "STEP":
                            if (InfoOfData.StepNodes == null) 
                                InfoOfData.StepNodes = new List<XElement>();
                            InfoOfData.StepNodes.Add(el);
                            break;
                    }
                }

                // On success the parsed root is returned through the variable named for errors.
                XmlError = XmlBatchData;
            }
            catch (Exception ex)
            {
                XmlError = new XElement("error", "#batchInfo. " + ex.Message); ;
                return XmlError;
            }
            return XmlError;
        }
        /// <summary>
        /// Steps in config file: chosen type of data, matchrule, comment line and nr of matchgroups
        /// Read the first lines of the file (up to max lines)
        /// (a) split into lines
        /// (b) check each line if it matches the match rule, skip comment lines
        /// (c) store the lines that do not match
        /// The file matches when enough of the checked lines match the rule
        /// </summary>
        /// <returns></returns>
        private String CheckTheMatch()
        {
            long length = 0;
            int linecounter = 0;
            int linecountermatch = 0;
            // CheckLines stops once the non-comment line count reaches a multiple of this value,
            // so at most 30 counted lines are checked.
            int maxLinesPerSplit = 30;//max lines in one loop session
            // Integer percentage a scan must reach; 29 of 30 lines gives 2900/30 = 96 and a match,
            // while 28 of 30 gives 93 and a mismatch.
            int testForOKmatchpercentage = 95; //for file passed the checkmatch rule
            InterpretInputData iid = null; FileStream inputFile = null;

            // With an empty input path no scan is done and DC is returned as it came in.
            if (DC.filenameIn.LocalPath.Length > 0)
            {
                inputFile = File.OpenRead(DC.filenameIn.LocalPath);
                length = inputFile.Length;
                iid = new InterpretInputData(DC.matchline, 0);
                Boolean NeedAnotherLoop = true;

                // CheckLines returns either at end of file or after 30 counted lines, and either
                // case ends this loop, so it makes one pass.
                while (NeedAnotherLoop)
                {
                    CheckLines(inputFile,iid, maxLinesPerSplit, DC, ref linecounter, ref linecountermatch);
                    if (inputFile.Position >= length)
                        NeedAnotherLoop = false;
                    if (linecounter >= maxLinesPerSplit)
                        NeedAnotherLoop = false;
                    int Percmatch = 0;
                    // With no counted lines, for example a file of only comment lines, the
                    // percentage stays 0 and the status becomes "mismatch".
                    if (linecounter > 0)
                        Percmatch = linecountermatch * 100 / linecounter;
                    DC.LinesCount = linecounter.ToString();
                    DC.LinesMatch = linecountermatch.ToString();
                    if (Percmatch >= testForOKmatchpercentage)
                        DC.statusMessage = "match";
                    else
                        DC.statusMessage = "mismatch";

                }
            }
            if (inputFile != null)
                inputFile.Close();
            return DC.DCToXml().ToString();
        }

        private String CheckTheXml()
        {
            if (DC.filenameIn.LocalPath.Length > 0)
            {
                //Read match rule
                try
                {
                    // For XML data the rule line is itself XML, a schema whose element names are
                    // compared below.
                    XElement matchRuleXML = XElement.Parse(DC.matchline);
                    XDocument InputXml = XDocument.Load(DC.filenameIn.LocalPath);

                    //Create xschema 
                    try
                    {                        
                        // A schema is built from the featureset of the first PCXFeature in the
                        // first PCXModule; when any of these is missing, the
                        // NullReferenceException is caught below as a mismatch.
                        XElement inputFeatureSet = XElement.Parse(  new FeatureSchema(InputXml.Element("PCXFeatures").
                                                                                Element("PCXModule").
                                                                                Element("PCXFeature").
                                                                                Element("featureset").ToString()).ToString() );

                        List<string> inputAttribs = attributes(inputFeatureSet);

                        List<string> matchruleAttribs = attributes(matchRuleXML);
                        
                        //Compare match rule with xschema
                        if (EqualAttribList(inputAttribs, matchruleAttribs))
                        {
                            DC.statusMessage = "match";
                            DC.LinesCount = "1";
                        }
                        else
                        {
                            DC.statusMessage = "mismatch";
                            DC.LinesCount = "0";
                        }

                    }
                    catch (Exception)
                    {
                        // Schema or comparison failures give a mismatch without fileError; only
                        // failures to parse the rule or load the file set fileError.
                        DC.statusMessage = "mismatch";
                        DC.LinesCount = "0";
                    }
                }
                catch (Exception ex)
                {
                    DC.statusMessage = "mismatch";
                    DC.LinesCount = "0";
                    DC.fileError = ex.Message;
                }
            }
            return DC.DCToXml().ToString();        
        }

        /// <summary>
        /// Collects the name attribute of every descendant whose local name is "element", in
        /// document order and ignoring its namespace; for example elements named a then b give
        /// ["a","b"].
        /// </summary>
        private List<string> attributes(XElement starter)
        {
            List<string> ret = new List<string>();
            var listodes = starter.Descendants();
            foreach (XElement curnode in listodes)
            {
                if (curnode.Name.LocalName.Equals("element"))
                {
                    // An element without a name attribute throws here.
                    ret.Add(curnode.Attribute("name").Value);
                }
            }
            return ret;
        }

        /// <summary>
        /// True only when both lists have the same length and every position holds an equal string;
        /// two empty lists compare equal.
        /// </summary>
        private bool EqualAttribList(List<string> list1, List<string> list2)
        {
            if (list1.Count != list2.Count)
                return false;

            int matchcounter = 0;
            for (int i = 0; i < list1.Count; i++)
            {
                // A mismatch resets the counter, so any differing position keeps the final count
                // below Count; for example ["a","b"] against ["a","c"] gives 1 and then 0.
                if (list1.ElementAt(i).CompareTo(list2.ElementAt(i)) == 0)
                    matchcounter++;
                else
                    matchcounter = 0;
            }
            return matchcounter == list1.Count;
        }


        private String DoTheBatch(XElement BatchInput)
        {
            String createOut = string.Empty;
            // An error element from GetBatchInfo is passed straight back.
            if (BatchInput.Name.ToString().CompareTo("error") == 0)
                return BatchInput.ToString();
            if (InfoOfBatch == null || InfoOfData == null)
                return "<error>Corrupt batch file</error>";

            // Step 0 is selected before dispatch; the file runs select it again for every block.
            InfoOfData.SetStep(0); 

            // Nofile runs the modules once, flatfile reads lines, and any other data type is
            // handled as an XML feature file.
            if (InfoOfBatch.dataType == DataCheck.DataFormat.Nofile)
                createOut = DoLogAction(BatchInput);
            else if (InfoOfBatch.dataType == DataCheck.DataFormat.flatfile)
                createOut = DoFlatFileBatch(BatchInput);
            else
                createOut = DoXMLFileBatch(BatchInput);

            return createOut;
        }

        /// <summary>
        /// Runs the modules once with no file input; a module error element is returned alone,
        /// otherwise the module output is appended to the batch input.
        /// </summary>
        private String DoLogAction(XElement BatchInput)
        {
            String createOut = string.Empty;
            TheModules tm = new TheModules(InfoOfBatch, InfoOfData);
            XElement moduleOut = tm.DoModule();
            if (moduleOut != null && moduleOut.Name.ToString().CompareTo("error") == 0)
                return moduleOut.ToString();

            createOut = Merge(moduleOut, BatchInput).ToString();

            return createOut;
        }

        /// <summary>
        /// Reads the input file in blocks of up to 500 counted lines, turns each block's matching
        /// lines into features and runs the modules on them, writing each result to the output file
        /// through InterpretOutputData.
        /// </summary>
        private String DoFlatFileBatch(XElement BatchInput)
        {
            String createOut = string.Empty;
            long length = 0;
            int linecounter = 0;
            int linecountermatch = 0;
            int maxLinesPerSplit = 500;//max lines in one loop session
            InterpretInputData iid = null; InterpretOutputData iod = null;
            FileStream inputFile = null; FileStream outputFile = null;
            Int64 GeneratedNummers=0;
            String moduleName;
            Boolean NeedAnotherLoop;
            {
                try
                {
                    // The output file is deleted first because OpenWrite does not truncate, and
                    // bytes left from a longer earlier file would remain after the new data.
                    inputFile = File.OpenRead(InfoOfBatch.InputFileData.LocalPath);
                    if(File.Exists(InfoOfBatch.OutputFileData.LocalPath))
                        File.Delete(InfoOfBatch.OutputFileData.LocalPath);  
                    outputFile = File.OpenWrite(InfoOfBatch.OutputFileData.LocalPath);
                }
                catch(Exception ex){ return string.Format("<error>{0}</error>",ex.Message); }

                length = inputFile.Length;
                iid = new InterpretInputData (InfoOfBatch.RegexIn, InfoOfBatch.dataFormIn);
                iod = new InterpretOutputData (outputFile, InfoOfBatch.RegexOut, InfoOfBatch.dataFormOut);

                // Numbering starts from the current tick count and is passed by reference into
                // every block, so numbers keep advancing across blocks.
                if (iod.OutputDataWithNumbers())
                    GeneratedNummers = DateTime.Now.Ticks;

                // Module name is the action name of the batch
                moduleName = InfoOfBatch.ActionName.Replace(' ', '_');
                // The flag is inverted here: false means keep reading, and it becomes true when
                // the input position reaches the end of the file.
                NeedAnotherLoop = false;

                try
                {
                    while (!NeedAnotherLoop)
                    {
                        // The counters are passed by reference and carry their totals across
                        // blocks.
                        List<System.Text.RegularExpressions.Match> Matches = ReadLines(inputFile, iid, maxLinesPerSplit, ref linecounter, ref linecountermatch);
                        if (inputFile.Position >= length)
                            NeedAnotherLoop = true;

                        InfoOfData.SetStep(0);
                        InfoOfData.InputNode = MatchToFeatures(Matches, iid, moduleName, ref GeneratedNummers);
                        TheModules tm = new TheModules(InfoOfBatch, InfoOfData);
                        XElement moduleOut = tm.DoModule();
                        if (moduleOut != null)
                        {
                            if (outputFile == null)
                            {
                                createOut = Merge(moduleOut, BatchInput).ToString();
                            }
                            else
                            {
                                iod.writeData(moduleOut);
                                // Only after the last block is the summary built, holding output
                                // name, lines matched, input name and lines read; it replaces the
                                // step input through Merge.
                                if (NeedAnotherLoop)
                                {
                                    moduleOut = new XElement("PCXFeatures", new XElement("PCXFeature",
                                        new XElement("FileOutput", new XElement("FileName", InfoOfBatch.OutputFileData.LocalPath),
                                            new XElement("LinesMatched", linecountermatch))));

                                    XElement FInput = new XElement("PCXFeature", new XElement("FileInput", new XElement("FileName", InfoOfBatch.InputFileData.LocalPath),
                                        new XElement("LinesRead", linecounter)));
                                    createOut = Merge(moduleOut, BatchInput, FInput).ToString();
                                }
                            }
                        }
                    }
                    if (inputFile != null)
                        inputFile.Close();
                    if (outputFile != null)
                        outputFile.Close();
                }
                catch(Exception ex)
                {
                    // Both streams are closed before the error text is returned.
                    if (inputFile != null)
                        inputFile.Close();
                    if (outputFile != null)
                        outputFile.Close();
                    createOut = string.Format("<error>{0}</error>",ex.Message);
                }
            }
            return createOut;
        }

        /// <summary>
        /// Reads the input XML with schema validation, collects its features in blocks of 500 and
        /// runs the modules on each block, streaming every block's features into one output
        /// document.
        /// </summary>
        private String DoXMLFileBatch(XElement BatchInput)
        {
            String createOut = string.Empty;
            int linecounter = 0, countByte=0;
            int linecountermatch = 0;
            int maxLinesPerSplit = 500;//max lines in one loop session
            FileStream outputFile = null;
            XmlWriter output = null; // one document: the first block's PCXFeatures/PCXModule, every block's features in it
            XmlTextReader schemainput;
            XmlReaderSettings settings;
            XmlReader reader;
            {
                try
                {
                    if(File.Exists(InfoOfBatch.OutputFileData.LocalPath))
                        File.Delete(InfoOfBatch.OutputFileData.LocalPath);  
                    outputFile = File.OpenWrite(InfoOfBatch.OutputFileData.LocalPath);
                }
                catch(Exception ex){ return String.Format("<error>{0}</error>",ex.Message); }

                 // The XSD comes from the batch settings; with a null XmlResolver no external
                 // references in it are resolved.
                 schemainput = new XmlTextReader(new StringReader(InfoOfBatch.XSDString));
                 schemainput.XmlResolver = null;
                 settings = new XmlReaderSettings();
                settings.Schemas.Add("PCTrans.PCXFeatures", schemainput);
                settings.ValidationType = ValidationType.Schema;
                // Validation problems go to the handler instead of throwing, which makes
                // MatchedFeatures drop the affected feature.
                settings.ValidationEventHandler += 
                     new ValidationEventHandler(Feature_ValidationEventHandler);
                  reader = XmlReader.Create(InfoOfBatch.InputFileData.LocalPath, settings);


                Boolean NeedAnotherLoop = false;
                // The declaration is written as raw bytes once, before the first block, because
                // the writer below omits its own.
                String firstLine="<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
                while (!NeedAnotherLoop)
                {
                    InfoOfData.SetStep(0);
                    InfoOfData.InputNode = MatchedFeatures(reader, maxLinesPerSplit, ref linecounter, ref linecountermatch);
                    // The reader is at EOF after the block that consumes the last node, so that
                    // block is the last one.
                    if (reader.EOF)
                        NeedAnotherLoop = true;
                    TheModules tm = new TheModules(InfoOfBatch, InfoOfData);
                    XElement moduleOut = tm.DoModule();
                    if (moduleOut != null)
                    {
                        if (outputFile == null)
                        {
                            createOut = Merge(moduleOut, BatchInput).ToString();
                            NeedAnotherLoop = true;
                        }
                        else
                        {
                            // The first module output opens the document: start tags for its root
                            // and its first child, with the child's attributes copied under their
                            // local names.
                            if (!String.IsNullOrEmpty(firstLine))
                            {
                                outputFile.Write(Encoding.UTF8.GetBytes(firstLine), 0,
                                                 Encoding.UTF8.GetByteCount(firstLine));
                                firstLine= "";
                                // UTF-8 without a byte order mark, matching the declaration
                                // already written to the stream.
                                output = XmlWriter.Create(outputFile, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, Encoding = new UTF8Encoding(false) });
                                output.WriteStartElement(moduleOut.Name.LocalName);
                                output.WriteStartElement(moduleOut.Elements().First().Name.LocalName);
                                foreach (XAttribute att in moduleOut.Elements().First().Attributes())
                                    output.WriteAttributeString(att.Name.LocalName, att.Value);
                            }
                            // Every block, the first included, writes only the children of its
                            // first child element; the start tags stay open until the writer is
                            // closed.
                            foreach (XElement feature in moduleOut.Elements().First().Elements())
                                feature.WriteTo(output);
                            String thelog = moduleOut.ToString();
                            countByte += thelog.Length;
                            // After the last block a summary of file names and counts replaces the
                            // step input through Merge.
                            if (NeedAnotherLoop)
                            {
                                moduleOut = new XElement("PCXFeatures", new XElement("PCXFeature",
                                    new XElement("FileOutput", new XElement("FileName", InfoOfBatch.OutputFileData.LocalPath),
                                        new XElement("LinesMatched", linecountermatch))));

                                XElement FInput = new XElement("PCXFeature", new XElement("FileInput", new XElement("FileName", InfoOfBatch.InputFileData.LocalPath),
                                    new XElement("LinesRead", linecounter)));
                                createOut = Merge(moduleOut, BatchInput, FInput).ToString();
                            }
                        }
                    }
                }
                if (schemainput != null)
                    schemainput.Close();
                if (reader != null)
                    reader.Close();
                // The writer is closed before the stream so that its buffered output and closing
                // tags reach the file.
                if (output != null)
                    output.Close(); // closes the PCXModule and PCXFeatures left open
                if (outputFile != null)
                    outputFile.Close();
            }
            return createOut;
        }


        /// <summary>
        /// Reads bytes one at a time and treats LF or CR as a line end; each non-comment line is
        /// matched, with counts going to the ref counters and the text of non-matching lines to
        /// fmr.fileLines.
        /// </summary>
        private void CheckLines(FileStream inputFile, InterpretInputData iid, int MaxLines, DataCheck fmr, 
                                       ref int linecounter, ref int linecountermatch)
        {
            long length = inputFile.Length;
            int byteInLine = 0;
            // The buffer doubles whenever fewer than three slots remain, which leaves room for a
            // CR and the byte after it, and for the extra terminator written after the loop.
            byte[] checkbytes = new byte[120];

            while (inputFile.Position < length)
            {
                if (byteInLine + 2 >= checkbytes.Length)
                    Array.Resize(ref checkbytes, checkbytes.Length * 2);
                checkbytes[byteInLine] = (byte)inputFile.ReadByte();
                if ((checkbytes[byteInLine] == 0x0a) || (checkbytes[byteInLine] == 0x0d))
                {//New "text" line read
                    linecounter++;
                    // After a CR the next byte is read into the same line, so a CRLF pair ends one
                    // line only.
                    if (checkbytes[byteInLine] == 0x0d)
                    {//windows text line
                        byteInLine++;
                        checkbytes[byteInLine] = (byte)inputFile.ReadByte();
                    }
                    // Only the first byte is compared with CommentChar; a comment line undoes the
                    // increment above, so linecounter counts non-comment lines.
                    if (Convert.ToChar(checkbytes[0]).ToString().CompareTo(fmr.CommentChar) != 0)
                    {
                        // The line is passed with the index of its last terminator byte.
                        LineMatchedOrNot LMORN = iid.MatchTheLine(checkbytes, byteInLine, fmr.NrMatchGroups);
                        if (LMORN.matched)
                            linecountermatch++; //increase nr of lines in the output
                        else
                            fmr.fileLines += (string.Format("{0}\r\n",LMORN.theLine));                            
                        
                        // Breaking here leaves the stream just after this line; the caller stops
                        // at the first multiple of MaxLines.
                        if (linecounter % MaxLines == 0) //enough lines in one run
                        {
                            byteInLine = -1; //should put next line at index 0
                            break;
                        }
                    }
                    else
                        linecounter--;
                    // Set to -1 because the increment below moves it to 0 for the next line.
                    byteInLine = -1; //should put next line at index 0
                }
                byteInLine++;
            }

            // Bytes after the last line end are checked only when more than 10 of them remain; a
            // shorter final line without a terminator, such as "abc", is not counted.
            if (byteInLine > 10)
            { //What if not enough lines in end of file..
                linecounter++;
                byteInLine++;
                // A CR is appended as the line end that MatchTheLine expects.
                checkbytes[byteInLine] = 0x0d;

                if (Convert.ToChar(checkbytes[0]).ToString().CompareTo(fmr.CommentChar) != 0)
                {
                    LineMatchedOrNot LMORN = iid.MatchTheLine(checkbytes, byteInLine, fmr.NrMatchGroups);
                    if (LMORN.matched)
                         linecountermatch++; //increase nr of lines in the output
                    else
                        fmr.fileLines +=  (string.Format("{0}\r\n",LMORN.theLine) );
                }
                else
                    linecounter--;
                byteInLine = 0;
            }
        }

        /// <summary>
        /// Same byte scan as CheckLines, but it uses the batch's comment character and group count
        /// and returns the Match objects of matching lines; non-matching lines are dropped.
        /// </summary>
        private List<System.Text.RegularExpressions.Match> ReadLines(FileStream inputFile, InterpretInputData iid, int MaxLines,
                                                                       ref int linecounter, ref int linecountermatch)
        {
            List<System.Text.RegularExpressions.Match> Matches = new List<System.Text.RegularExpressions.Match>();
            long length = inputFile.Length;
            int byteInLine = 0;
            byte[] checkbytes = new byte[120];

            while (inputFile.Position < length)
            {
                if (byteInLine + 2 >= checkbytes.Length)
                    Array.Resize(ref checkbytes, checkbytes.Length * 2);
                checkbytes[byteInLine] = (byte)inputFile.ReadByte();
                if ((checkbytes[byteInLine] == 0x0a) || (checkbytes[byteInLine] == 0x0d))
                {//New "text" line read
                    linecounter++;
                    if (checkbytes[byteInLine] == 0x0d)
                    {//windows text line
                        byteInLine++;
                        checkbytes[byteInLine] = (byte)inputFile.ReadByte();
                    }

                    if (Convert.ToChar(checkbytes[0]).ToString().CompareTo(InfoOfBatch.CommentChar) != 0)
                    {
                        LineMatchedOrNot LMORN = iid.MatchTheLine(checkbytes, byteInLine, InfoOfBatch.NrMatchGroups);
                        if (LMORN.matched)
                        {
                            Matches.Add(LMORN.theMatch);
                            linecountermatch++; //increase nr of lines in the output
                        }

                        // Returning here keeps the stream positioned for the next block's call.
                        if (linecounter % MaxLines == 0) //enough lines in one run
                        {
                            byteInLine = -1; //should put next line at index 0
                            break;
                        }
                    }
                    else
                        linecounter--;
                    byteInLine = -1; //should put next line at index 0
                }
                byteInLine++;
            }

            // As in CheckLines, a final line without a terminator is processed only when it is
            // longer than 10 bytes.
            if (byteInLine > 10)
            { //What if not enough lines in end of file..
                linecounter++;
                byteInLine++;
                checkbytes[byteInLine] = 0x0d;

                if (Convert.ToChar(checkbytes[0]).ToString().CompareTo(InfoOfBatch.CommentChar) != 0)
                {
                    LineMatchedOrNot LMORN = iid.MatchTheLine(checkbytes, byteInLine, InfoOfBatch.NrMatchGroups);
                    if (LMORN.matched)
                    {
                        Matches.Add(LMORN.theMatch);
                        linecountermatch++; //increase nr of lines in the output
                    }
                }
                else
                    linecounter--;
                byteInLine = 0;
            }
            return Matches;
        }

        /// <summary>
        /// Wraps the block as input/PCXFeatures/PCXModule named after the action, with one feature
        /// per match; an empty list gives a module with no features.
        /// </summary>
        private XElement MatchToFeatures(List<System.Text.RegularExpressions.Match> MatchedLines,
                                        InterpretInputData iid, String ModuleName, ref Int64 ToGenerateNummers)
         {
            XElement ret = null;
            ret = new XElement("input", 
                        new XElement("PCXFeatures", new XElement("PCXModule", new XAttribute("name",ModuleName))));
            foreach (System.Text.RegularExpressions.Match GrMatch in MatchedLines)
                ret.Element("PCXFeatures").Element("PCXModule").
                        Add(iid.ToFeature(GrMatch, ref ToGenerateNummers));
            return ret;
        }

        /// <summary>
        /// Rebuilds each PCXFeature as text from the reader's nodes, parses it and adds it to the
        /// current module; it stops after every MaxFeaturesInOneRun-th feature overall, leaving the
        /// reader where the next call continues.
        /// </summary>
        private XElement MatchedFeatures(XmlReader inputFeatureFile, int MaxFeaturesInOneRun,
                                         ref int linecounter, ref int linecountermatch)
        {
             XElement ret = new XElement("input", new XElement("PCXFeatures"));
            // A block that is not the first starts inside a module, so a new PCXModule without the
            // original attributes holds its features.
            XElement tempPCXModule = xmlFeatureCounter > 0 ? new XElement("PCXModule") : null; //vervolg van de module van de vorige run
            String tempPCXFeature = string.Empty;

            while (inputFeatureFile.Read())
            {
                // After a validation problem the partial feature is discarded and the current node
                // is skipped.
                if (mismatchDetected)
                {
                    tempPCXFeature = string.Empty; 
                    mismatchDetected = false;
                }
                else
                {

                    // Text is collected only inside a feature; whitespace is skipped and node
                    // types other than element, text and end element are left out.
                    if (tempPCXFeature.Length != 0 && inputFeatureFile.NodeType != XmlNodeType.Whitespace)
                    {

                        // The PCXFeature end tag is appended here, before the check below parses
                        // the text, so this order yields a complete element.
                        if (inputFeatureFile.NodeType == XmlNodeType.Element)
                            tempPCXFeature += StartTag(inputFeatureFile);
                        else if (inputFeatureFile.NodeType == XmlNodeType.Text)
                            tempPCXFeature += String.Format("{0}", System.Security.SecurityElement.Escape(inputFeatureFile.Value));
                        else if (inputFeatureFile.NodeType == XmlNodeType.EndElement)
                            tempPCXFeature += String.Format("</{0}>", inputFeatureFile.Name);
                    }

                    if (inputFeatureFile.Name.CompareTo("PCXModule") == 0)
                    {
                        if (inputFeatureFile.NodeType == XmlNodeType.EndElement)
                        {
                            try
                            {
                                // Reaching the end of a module closes it into the result; a new
                                // module starts at the next PCXModule start tag.
                                ret.Element("PCXFeatures").Add(tempPCXModule);
                                tempPCXModule = null;
                            }
                            catch { tempPCXModule = null; }
                        }
                        else
                        {
                            tempPCXModule = new XElement("PCXModule");
                        }
                    }
                    if (inputFeatureFile.Name.CompareTo("PCXFeature") == 0)
                    {
                        if (inputFeatureFile.NodeType == XmlNodeType.EndElement)
                        {
                            try
                            {
                                // A feature that fails to parse, or that arrives with no module
                                // open, is dropped in the catch.
                                tempPCXModule.Add(XElement.Parse(tempPCXFeature));
                                tempPCXFeature = string.Empty;
                                xmlFeatureCounter++;
                                // With 500 per run the breaks come after features 500, 1000 and so
                                // on, because the counter is never reset.
                                if (xmlFeatureCounter % MaxFeaturesInOneRun == 0)
                                {
                                    ret.Element("PCXFeatures").Add(tempPCXModule);
                                    break;
                                }
                            }
                            catch { tempPCXFeature = string.Empty; }
                        }
                        else
                        {
                            // linecounter counts every PCXFeature start tag, including features
                            // later dropped.
                            linecounter++;
                            tempPCXFeature = StartTag(inputFeatureFile);
                        }
                    }
                }
            }
            // The matched count is the total of features parsed over all calls, not only this
            // block.
            linecountermatch = xmlFeatureCounter;
            return ret;
        }

        /// <summary>
        /// Rebuilds an element's start tag with its unprefixed attributes and escaped values;
        /// attributes with a namespace URI, xmlns declarations included, are left out.
        /// </summary>
        private static String StartTag(XmlReader reader)
        {
            StringBuilder tag = new StringBuilder("<" + reader.Name);
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    if (reader.NamespaceURI.Length == 0)
                        tag.AppendFormat(" {0}=\"{1}\"", reader.Name, System.Security.SecurityElement.Escape(reader.Value));
                } while (reader.MoveToNextAttribute());
                // Returning to the element lets the caller's later Name and NodeType checks see
                // the element rather than its last attribute.
                reader.MoveToElement();
            }
            return tag.Append(">").ToString();
        }

              // Mark validation warnings and errors as a mismatch.
         private void Feature_ValidationEventHandler(object sender, ValidationEventArgs e)
         {
             // Both severities set the flag, so warnings also discard the feature being read.
             if ((e.Severity == XmlSeverityType.Warning) || (e.Severity == XmlSeverityType.Error))
             {
                 mismatchDetected = true;
             } 
         }

        private String CreateBatchFile(Uri DataPath,  XElement BatchData, bool CleanInput)
        {
            //Save to a file named Batch_"number".xml
            String numberString =  DateTime.Now.Ticks.ToString();
            // The name uses the current tick count, and the file goes in the given directory.
            String batchfile = Path.Combine(DataPath.LocalPath, string.Format("Batch_{0}.xml", numberString));
            try
            {
                XDocument batchDocument = new XDocument();
                //adapt batchdata for needs
                XElement tempBatchData = new XElement(BatchData); 

                // The copy made above from BatchData is a deep copy, so the edits below leave
                // BatchData untouched for CreateFeatureFile, which reads its step input later.
                if(!CleanInput)
                    CleanInput = CheckInputFilesInBatch(tempBatchData);

                // In the copy, batch/batchflags/createFiles is set to "0" when that path exists.
                ResetCreateFiles(tempBatchData);
                if (CleanInput)
                    CleanInputElement(tempBatchData);
                batchDocument.Add(tempBatchData);
                batchDocument.Save(batchfile);
            }
            catch (Exception)
            {
                // The exception detail is dropped and a fixed error text is returned.
                batchfile = string.Format("<error>{0}</error>", "Batchfile create error.");
            }
            return batchfile;
        }

        /// <summary>
        /// Saves the PCXFeatures under the first step's input as the root of FeatureData_ plus tick
        /// count .xml in the given directory, or returns an error string.
        /// </summary>
        private String CreateFeatureFile(Uri DataPath, XElement BatchData)
        {
            //Save to a file named FeatureData_"number".xml
            String numberString = DateTime.Now.Ticks.ToString();
            String batchfile = Path.Combine(DataPath.LocalPath, string.Format("FeatureData_{0}.xml", numberString));
            try
            {
                XElement tempBatchData = BatchData;
                if (tempBatchData.HasElements &&
                    (tempBatchData.Elements("step").Count() > 0) &&
                    (tempBatchData.Element("step").Elements("input").Count() > 0))
                {
                    if (tempBatchData.Element("step").Element("input").HasElements)
                    {
                        XDocument batchDocument = new XDocument();
                        // Adding an element that already has a parent makes LINQ to XML add a
                        // copy, so BatchData keeps its input.
                        batchDocument.Add(tempBatchData.Element("step").Element("input").Element("PCXFeatures"));
                        batchDocument.Save(batchfile);
                    }
                    else
                        batchfile = String.Format("<error>{0}</error>",
                                            "Batchfile contains no input feature!");
                }
            }
            catch (Exception)
            {
                batchfile = string.Format("<error>{0}</error>", "Batchfile create error.");
            }
            return batchfile;
        }

        /// <summary>
        /// Replaces the first step's input element with an empty one when that input exists.
        /// </summary>
        private void CleanInputElement(XElement BatchData)
        {
            if ((BatchData.Elements("step").Count() > 0) &&
                (BatchData.Element("step").Elements("input").Count() > 0)) {
                XElement emptyInput = new XElement("input");
                BatchData.Element("step").Element("input").ReplaceWith(emptyInput);

            }
        }

        /// <summary>
        /// Sets the first batch/batchflags/createFiles element to "0"; when any of them is missing,
        /// nothing changes.
        /// </summary>
        private void ResetCreateFiles(XElement BatchData)
        {
            if (BatchData.Elements("batch").Count() > 0)
            {
                XElement batchElm = BatchData.Element("batch");
                if (batchElm.Elements("batchflags").Count() > 0)
                {
                    batchElm = batchElm.Element("batchflags");

                    if (batchElm.Elements("createFiles").Count() > 0)
                    {
                        batchElm = batchElm.Element("createFiles");
                        batchElm.Value = "0";
                    }
                }
            }
        }
        /// <summary>
        /// True when the batch element has an inputInformation child.
        /// </summary>
        private Boolean CheckInputFilesInBatch(XElement BatchData)
        {
            Boolean output = false;
            if (BatchData.Elements("batch").Count() > 0)
            {
                if (BatchData.Element("batch").Elements("inputInformation").Count() > 0)
                    output = true;
            }
            return output;
        }

        /// <summary>
        /// Puts the result inside an output element and appends it to the batch root passed in,
        /// changing that element in place and returning it.
        /// </summary>
        private XElement Merge(XElement output, XElement input, XElement FilebatchInput=null)
        {
            XElement outputOfAction = new XElement("output");
            outputOfAction.Add(output);
            // For file runs the step input is replaced by a PCXFeatures element with the file
            // summary, so the returned batch shows the input file and lines read instead of the
            // features.
            if ((input.Element("step").Elements("input").Count() > 0) && (FilebatchInput != null))
            {
                XElement originalInput = new XElement("input", new XElement("PCXFeatures",
                    FilebatchInput));
                input.Element("step").Element("input").ReplaceWith(originalInput);
            }
            input.Add(outputOfAction);
            return input;
        }
    }
}
