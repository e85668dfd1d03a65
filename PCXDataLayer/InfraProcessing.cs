using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using BatchProcessControl;
using FeatureXML;
using GeneralUserControls.NotificationCentre;
using PCTransGeodetic;
using PCTransInfrastructure;
using TransformationParameters;

namespace PCXDataLayer
{
    /// <summary>
    /// Each call builds a fresh PCTransInfrastructure, so this class keeps no state between calls
    /// besides InfraHomeDirectory and SessionID. Outcomes and errors reach the caller through
    /// return values and through the Notifying, DBupdated and BatchDone events, all raised on the
    /// calling thread.
    /// </summary>
    public class InfraProcessing
    {
        /// <summary>
        /// When changes to the database are done
        /// </summary>
        public event EventHandler DBupdated;

        /// <summary>
        /// When a batch is ready. The Filename has always to be set otherwise the result
        /// canot be retrieved.
        /// </summary>
        public event EventHandler<CalculationLog> BatchDone;

        /// <summary>
        /// Notification of the stati of the calculation
        /// </summary>
        public event EventHandler<Notification> Notifying;
        /// <summary>
        /// The current domain name
        /// </summary>
        public String _ldapDomainName { get; private set; }

        /// <summary>
        /// This is the root of the data structure. It stays null when the constructor's path check
        /// fails or the path does not convert, and the methods that build paths from it then fail.
        /// </summary>
        public Uri InfraHomeDirectory { get; private set; }

        public Uri AppStartupFolder { get; private set; }

        /// <summary>
        /// Identifying the current session
        /// </summary>
        public Guid SessionID { get; private set; }

        /// <summary>
        /// An description extra of actions taken.
        /// </summary>
        public String Status { get; private set; }

        /// <summary>
        /// SessionID and InfraHomeDirectory are set only when the path structure passes the check.
        /// Otherwise SessionID stays Guid.Empty, and StartBatch passes that value on.
        /// </summary>
        public InfraProcessing(String datarootdir, int VersionID)
        {
            if (CheckPathStructure(datarootdir, VersionID))
            {
                SessionID = Guid.NewGuid();
                // Notifying has no subscribers while the constructor runs, so a conversion error
                // here shows only as a null InfraHomeDirectory.
                InfraHomeDirectory = this.FromStringToUri(datarootdir);
            }
        }

        public bool CheckPathStructure(String FullPath, int VersionID)
        {
            PCTransInfrastructure.PCTransInfrastructure processing = new PCTransInfrastructure.PCTransInfrastructure();
            return processing.CheckPathStructure(FullPath, VersionID);
        }

        /// <summary>
        /// For the initializatie the information is retrieved from the registry
        ///     [HKEY_LOCAL_MACHINE\SOFTWARE\PCInfra]
        ///      "DataRootDir"="C:\Collect_All"
        /// The directory has to present or otherwise it will not function
        /// the directory can be created by running the infrastructure module
        /// in the GPS-Utils suite from PCTrans. The module is called PCInfrastructure
        /// </summary>
        public void Initialize(String adName, String adPass, String rootpath, int VersionId)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            // The structure is created and InfraHomeDirectory is set before SetAdministrator runs,
            // because SetAdministrator builds its Uri from that property.
            infra.CreateDataStructure(rootpath, VersionId.ToString());
            InfraHomeDirectory = FromStringToUri(rootpath);
            // The bool result is dropped, so a failure reaches the caller only through Notifying.
            SetAdministrator(adName, adPass, VersionId.ToString());
        }

        /// <summary>
        /// This routine Collects all user data from the source
        /// </summary>
        /// <param name="userName">The current user</param>
        /// <param name="anoymousGroup">true In case of Anonymous acces</param>
        /// <param name="IsManager">true if data related to manager</param>
        /// <returns>The complete required data string. It does not return a List to enable
        /// for more flexibility</returns>
        public String CollectPreferencesData(String userName, bool anoymousGroup, bool IsManager = false)
        {
            String retVal = String.Empty;
            String userForGroupMembership = String.Empty;
            // An empty user name gives an empty result and no lookup is made.
            if (userName.Length > 0)
            {
                PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
                // Only the exact name Anonymous, with this casing, takes this branch.
                if (userName.CompareTo("Anonymous") == 0)
                {
                    // The caller's flag is replaced here. It becomes true only when CheckAnonymous
                    // returns an empty string, and then the login name of the process is used for
                    // the membership lookup. Otherwise the lookup name stays empty.
                    anoymousGroup = infra.CheckAnonymous(this.InfraHomeDirectory, Environment.UserName).Length == 0;
                    if (anoymousGroup)
                        userForGroupMembership = Environment.UserName;
                }
                else
                    userForGroupMembership = userName;
                retVal = infra.CollectUserData(this.InfraHomeDirectory, userForGroupMembership, IsManager, anoymousGroup);
            }
            return retVal;
        }

        /// <summary>
        /// This routine Collects the Xml string with the menu data
        /// </summary>
        /// <param name="version"> Version 1 for the DRALEDEX-GPS-Utils; version 2 for the PCXTrans</param>
        /// <returns>An XML string conform the PCTransMenuOption.xsd</returns>
        public String CollectStandardMenuOptionData(int version)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            return infra.CollectVaM(version);
        }

        /// <summary>
        /// This routine Collects all menu data from the source
        /// </summary>
        /// <returns>The complete required data string. It does not return a List to enable
        /// for more flexibility</returns>
        public String CollectMenuOptionData(String MenuOptionFileName)
        {
            // A null or empty name gives null here, whereas CollectSectionsData returns an empty
            // string.
            String retVal = null;
            if (MenuOptionFileName != null && MenuOptionFileName.Length > 0)
            {
                PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
                // The name is joined to the home directory with the platform separator. The joined
                // text must form an absolute path, or the Uri constructor throws.
                UriBuilder builder = new UriBuilder(new Uri(this.InfraHomeDirectory.LocalPath + Path.DirectorySeparatorChar + MenuOptionFileName));
                builder.Scheme = "file";
                retVal = infra.CollectStandardData(builder.Uri);
            }
            return retVal;
        }

        /// <summary>
        /// This routine Collects all menu data from the source
        /// </summary>
        /// <returns>The complete required data string. It does not return a List to enable
        /// for more flexibility</returns>
        public String CollectSectionsData(String SectionFileName)
        {
            String retVal = String.Empty;
            if (SectionFileName != null && SectionFileName.Length > 0)
            {
                PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
                UriBuilder builder = new UriBuilder(new Uri(this.InfraHomeDirectory.LocalPath + Path.DirectorySeparatorChar + SectionFileName));
                builder.Scheme = "file";
                retVal = infra.CollectStandardData(builder.Uri);
            }
            return retVal;
        }

        /// <summary>
        /// This routine Collects the Region and District Filename from the administration
        /// </summary>
        /// <returns>The complete required data string. It does not return a List to enable
        /// for more flexibility</returns>
        public String CollectRegionDistrictData(String OptionsFileName)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            // OptionsFileName is not checked, so a null or empty name yields the home directory
            // itself.
            UriBuilder builder = new UriBuilder(new Uri(this.InfraHomeDirectory.LocalPath + Path.DirectorySeparatorChar + OptionsFileName));
            builder.Scheme = "file";
            return infra.CollectStandardData(builder.Uri);
        }

        /// <summary>
        /// This module will instatiate the transformation module and collect the parameters for
        /// the projections and for the datums.
        /// </summary>
        /// <param name="repositorySource">Proj4 or Datum</param>
        /// <returns>The xml string defining all projection parameters</returns>
        public XElement CollectRepository(String repositorySource)
        {
            XElement xResult = null;
            if (repositorySource != null)
            {
                TransformationParameters.TransformationParameters transPars = new TransformationParameters.TransformationParameters();
                // This test ignores case. Any other non-null value is treated as the datum
                // repository.
                if (repositorySource.ToUpper().CompareTo("PROJ4") == 0)
                {
                    // Each string must be one well-formed XML element, or XElement.Parse throws
                    // out of this method.
                    String[] parameters = transPars.Proj4TransformParameters();
                    xResult = new XElement("projections");
                    foreach (String par in parameters)
                        xResult.Add(XElement.Parse(par));
                }
                else
                {
                    String[] parameters = transPars.PCTransDatumParameters();
                    xResult = new XElement("datums");
                    foreach (String par in parameters)
                        xResult.Add(XElement.Parse(par));
                }
            }
            return xResult;
        }

        /// <summary>
        /// This routine Save data against the correct XML User File.
        /// If false an error has been encounterd and displayed
        /// </summary>
        /// <param name="user">Name of the current user</param>
        /// <param name="preferenceData">The preferencedata per tab separated</param>
        /// <returns>if false an error has occured</returns>
        public bool SavePreferencesData(String user, String preferenceData)
        {
            bool retVal = true;
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            bool anonymous = false;
            // The name Anonymous is replaced by the process login name, and the anonymous flag is
            // passed along with it.
            if (user.CompareTo("Anonymous") == 0)
            {
                anonymous = true; //In this case an IT person is adjusting the preferences
                user = Environment.UserName;
            }
            String errstr = infra.StorePreferenceData(InfraHomeDirectory.LocalPath, user, preferenceData, anonymous);
            // A non-empty return is an XML error element, and its text becomes the notification
            // message.
            if (errstr.Length > 0)
            {
                XElement xResult = XElement.Parse(errstr);
                Notification note = new Notification("Save preferencs data", NotificationDisplay.severity.fatal);
                note.Message = xResult.Value;
                NotifyMessage(note);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// This function returns the rootpath of the data structure
        /// </summary>
        /// <returns>The full path of the current datastructure.</returns>
        public Uri InfraRootDir()
        {
            return InfraHomeDirectory;
        }

        /// <summary>
        /// For an administration and maintance a Koppel list has to made.This list is
        /// made when ever there is not a koppel list present. Once the file GenInfo.xml exists
        /// this routine will not be executed and retrieves the koppel-list from the GenInfo.xml
        /// </summary>
        /// <returns>If successful the koppel list otherwise an error</returns>
        public String KOadministration()
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            return infra.CollectAdministration(this.InfraHomeDirectory);
        }

        /// <summary>
        /// This function checks the current user and status
        /// </summary>
        /// <param name="code">4 Hex-digits</param>
        /// <returns>true If it does match</returns>
        public bool CheckAdmin(String code)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            // The home directory is handed over as a file Uri. The other calls that pass a Uri
            // follow the same pattern.
            UriBuilder builder = new UriBuilder(this.InfraHomeDirectory);
            builder.Scheme = "file";

            return infra.CheckAdmin(builder.Uri, code);
        }

        /// <summary>
        /// This function checks the current user and status
        /// </summary>
        /// <param name="Name">Name of user</param>
        /// <param name="code">4 Hex-digits</param>
        /// <returns>true If it does match</returns>
        public bool CheckUser(String Name, String code)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            UriBuilder builder = new UriBuilder(this.InfraHomeDirectory);
            builder.Scheme = "file";

            return infra.CheckUser(builder.Uri, Name, code);
        }

        /// <summary>
        /// This Function will set the Administrator. In case of the Administrator
        /// exist already and the version id is different from the input and the
        /// entries is set by the user itself then there will be an update
        /// </summary>
        /// <param name="name">User name</param>
        /// <param name="code">4 hex-digits from user</param>
        /// <returns>If false an loggable has been shown</returns>
        public bool SetAdministrator(String name, String code, String versionID)
        {
            bool retVal = true;
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            UriBuilder builder = new UriBuilder(this.InfraHomeDirectory);
            builder.Scheme = "file";

            // An empty string means the administrator was stored.
            String error = infra.GenerateAdministrator(builder.Uri, name, code, versionID);
            if (error.Length > 0)
            {
                XElement xResult = XElement.Parse(error);
                Notification note = new Notification("Administrate User", NotificationDisplay.severity.fatal);
                note.Message = xResult.Value;
                NotifyMessage(note);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// This function switches the status in the GenInfo.xml whether true or false
        /// </summary>
        /// <param name="status">true or false to be set</param>
        /// <returns>false When an error occured</returns>
        public bool SaveStatus(bool status)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            UriBuilder builder = new UriBuilder(this.InfraHomeDirectory);
            builder.Scheme = "file";
            return infra.SaveStatus(builder.Uri, status);
        }

        /// <summary>
        /// This function starts the administration of new, modification of existing
        /// users
        /// </summary>
        /// <param name="username">user to be administrated</param>
        /// <param name="password">the password for the user</param>
        /// <returns></returns>
        public List<String> AdministrateUser(String username, String password)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            List<String> retResult = new List<String>();
            // A null or empty name or password returns an empty list without touching the store.
            if (!String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password))
            {
                // The user's folder structure must exist before AddUser runs. On an error the list
                // stays empty, and only Notifying tells why.
                String error = infra.CreateUserStructure(InfraHomeDirectory.LocalPath, username);
                if (error.Length > 0)
                {
                    XElement xResult = XElement.Parse(error);
                    Notification note = new Notification("Administrate User", NotificationDisplay.severity.fatal);
                    note.Message = xResult.Value;
                    NotifyMessage(note);
                }
                else
                    retResult = infra.AddUser(InfraHomeDirectory.LocalPath, username, password).ToList();
            }
            return retResult;
        }

        /// <summary>
        /// This function derives the Standard Menu option from an xml file. In essence an
        /// XML string will be returned to the function call.
        /// </summary>
        /// <returns>the XML string conform the MenuOption.xsd</returns>
        public void GenerateOptionFile(String optionFile, int MenuVersion)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            String fullpath = String.Format("{0}{1}{2}", InfraHomeDirectory.LocalPath, Path.DirectorySeparatorChar, optionFile);
            // One notification is always sent. On success it carries the path at information
            // level; on failure it is fatal and the error text replaces the path message.
            Notification note = new Notification("Create Option File", NotificationDisplay.severity.information);
            note.Message = "DataPath: " + fullpath;
            String error = infra.GenerateMenuOptionFile(fullpath, MenuVersion);
            if (error.Length > 0)
            {
                XElement xError = XElement.Parse(error);
                note.Message = xError.Value;
                note.Level = NotificationDisplay.severity.fatal;
            }
            NotifyMessage(note);
        }

        /// <summary>
        /// This function derives the sections from an txt file. In essence section names
        /// belonging to the country. Only the hmmer version can create this list
        /// </summary>
        /// <returns>the XML string conform the MenuOption.xsd</returns>
        public void GenerateSectionFile(String optionFile)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            String fullpath = String.Format("{0}{1}{2}", InfraHomeDirectory.LocalPath, Path.DirectorySeparatorChar, optionFile);
            // No notification is sent on success.
            String error = infra.GenerateSectionFile(fullpath, String.Empty);
            if (error.Length > 0)
            {
                XElement xResult = XElement.Parse(error);
                Notification note = new Notification("Create Section File", NotificationDisplay.severity.fatal);
                note.Message = xResult.Value;
                NotifyMessage(note);
            }
        }

        /// <summary>
        /// This function will provide an filename with the content of a Xml-string
        /// The xml presents typically the POi list
        /// </summary>
        /// <returns>The file created</returns>
        public String CreateFileForPoiData(Uri FullFileName, XElement content)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();

            UriBuilder builder = new UriBuilder(FullFileName);
            builder.Scheme = "file";
            // The content is passed as its serialized XML text.
            return infra.CreatePDFile(builder.Uri, content.ToString());
        }

        /// <summary>
        /// This function will create a database for storing POI data
        /// </summary>
        /// <param name="FullFileName"></param>
        /// <returns></returns>
        public String CreatePOIDB(String FullFileName, String UserName, String PoiStoreName)
        {
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            // FullFileName must be an absolute path, or the Uri constructor throws.
            UriBuilder builder = new UriBuilder(new Uri(FullFileName));
            builder.Scheme = "file";

            return infra.CreatePoiDB(builder.Uri, UserName, PoiStoreName);
        }

        /// <summary>
        /// This function returns the POI data in a string.
        /// </summary>
        /// <param name="poiDB">The database with the data</param>
        /// <returns>An xml string with the features and their attributes</returns>
        public String CollectPoiData(Uri poiDB)
        {
            String Xlist = String.Empty;
            // A null database returns an empty string rather than throwing.
            if (poiDB != null)
            {
                PCTransInfrastructure.PCTransInfrastructure infr = new PCTransInfrastructure.PCTransInfrastructure();
                Xlist = infr.CollectPoiData(poiDB);
            }
            return Xlist;
        }

        /// <summary>
        /// This fuction add, modifies and delete a POI feature
        /// </summary>
        /// <param name="poiDB">Point Of Interest database</param>
        /// <param name="CUD">Whether it concerns either; create, modify or delete</param>
        /// <param name="poiFeature">The object with attributes and properties.</param>
        /// <returns></returns>
        public bool CUDpoiFeature(Uri poiDB, String CUD, XElement poiFeature)
        {
            bool retVal = false;
            if (poiDB != null)
            {
                PCTransInfrastructure.PCTransInfrastructure infr = new PCTransInfrastructure.PCTransInfrastructure();
                retVal = infr.CUDpoiData(poiDB, CUD, poiFeature.ToString());
                // DBupdated is raised only when the store reports success, and only when there is
                // a subscriber.
                if (retVal && DBupdated != null)
                    DBupdated(this, new EventArgs());
            }
            return retVal;
        }

        /// <summary>
        /// This function checks whether an batch process is excuted already if not it returns
        /// the XML with the (coordinate) sys
        /// </summary>
        /// <returns>If success an NN string with XML otherwise x and an error message</returns>
        public String CheckBatch(DataCheck DC)
        {
            // The DataCheck goes to the batch control as serialized XML.
            String s = DC.DCToXml().ToString();
            BatchProcessControl.BatchProcessControl BPC = new BatchProcessControl.BatchProcessControl();
            return BPC.CheckBatchProcess(s);
        }

        /// <summary>
        /// This function starts a batch process. If the log has to be recorded
        /// </summary>
        public void StartBatch(String logDirectory, String CL)
        {
            UriBuilder builder = null;
            // With an empty logDirectory the builder starts from its default instead of from the
            // home directory.
            if (logDirectory.Length > 0)
                builder = new UriBuilder(InfraHomeDirectory);
            else
                builder = new UriBuilder();

            builder.Scheme = "file";
            // The path is concatenated with no separator added, so logDirectory must bring its own
            // leading slash unless the home path already ends in one.
            builder.Path = builder.Path + logDirectory;

            BatchProcessControl.BatchProcessControl BPC = new BatchProcessControl.BatchProcessControl();

            String result = BPC.BatchProcessPCTrans(SessionID, builder.Uri, CL);

            // BatchDone is raised once the batch call returns, with its result wrapped in a
            // CalculationLog.
            if (BatchDone != null)
                BatchDone(this, new CalculationLog(result));
        }

        /// <summary>
        /// This function Gets the servicelist from the LDAP server.
        /// </summary>
        /// <returns>If succesfull an XML file is returned</returns>
        public String getServices()
        {
            String Result = String.Empty;
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            UriBuilder builder = new UriBuilder(InfraHomeDirectory);
            builder.Scheme = "file";

            return infra.CollectServices(builder.Uri);
        }

        /// <summary>
        /// This function Returns the polygons from the polygon source.
        /// </summary>
        /// <returns>If succesfull an XML file is returned</returns>
        public String ReadPolygonFile(Uri PolygonServer)
        {
            String Result = String.Empty;
            PCTransInfrastructure.PCTransInfrastructure infra = new PCTransInfrastructure.PCTransInfrastructure();
            return infra.CollectPolygons(PolygonServer);
        }

        /// <summary>
        /// The typical routines require an Uri as the pointer to the datasource.
        /// Once not necessary to distinguish between the type can be used.
        /// The UriBuilder has to be used for this purpose. In case of an error
        /// while the string can somehow not cast to an Uri the return value is
        /// null. The routine will also notify that any event that there is an error
        /// </summary>
        /// <param name="path">This is the string for the datastructure</param>
        /// <returns>An Uri (file based) otherwise null on error</returns>
        private Uri FromStringToUri(String path)
        {
            UriBuilder builder = null;
            try
            {
                // A relative or malformed path throws here, and the error is reported instead of
                // thrown.
                builder = new UriBuilder(new Uri(path));
                builder.Scheme = "file";
            }
            catch (Exception em)
            {
                Notification note = new Notification("Uri builder", NotificationDisplay.severity.warning);
                note.Message = "Path error: " + path;
                // The path text may hold an XML error element, and its text then becomes the
                // message.
                if (path.Length > 0)
                {
                    try
                    {
                        XElement xErr = XElement.Parse(path);
                        note = new Notification("Initialize Infrastructure", NotificationDisplay.severity.warning);
                        note.Message = xErr.Value;
                    }
                    catch (Exception ev)
                    {
                        // When the path is not XML either, the parser's message replaces the path
                        // message.
                        note.Message = ev.Message;
                    }
                }
                else
                    note.Message = em.Message;
                NotifyMessage(note);
            }
            if (builder != null)
                return builder.Uri;
            // Null tells the caller that the conversion failed.
            return null;
        }

        /// <summary>
        /// Checks whether a subscription is made and the notifies the message.
        /// </summary>
        /// <param name="e">The message to be conveyed</param>
        private void NotifyMessage(Notification e)
        {
            // The event is raised only when there is a subscriber, and it runs on the calling
            // thread.
            if (Notifying != null)
                Notifying(this, e);
        }
    }
}
