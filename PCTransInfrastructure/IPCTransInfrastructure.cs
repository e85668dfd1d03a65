/*
 * Declares the operations a storage backend must offer: checking and creating directory
 * structures, adding users, reading and writing standard, user, preference and administration
 * data, generating menu and section files, access checks, a saved status flag, PDF creation, and
 * point-of-interest and polygon data. The interface holds only signatures, so it sets no call
 * order or shared state.
 */
using System;
using System.Collections.Generic;

namespace PCTransInfrastructure
{
    #region IPCTransInfrastructure interface - all possible action on files are given here  

    public interface IPCTransInfrastructure
    {
        bool CheckPathStructure(string homeDirectory, int filestructureversion);
        /// <summary>
        /// The version is passed as a string here, while CheckPathStructure takes an integer
        /// structure version.
        /// </summary>
        string CreateDataStructure(string homeDirectory, string versionID);
        string CreateUserStructure(string homeDirectory, string UserName);
        List<string> AddUser(string homeDirectory, string UserName, string Password);

        string CollectStandardData(Uri FullFileName);
        string CollectUserData(Uri RootPath, string userName, bool IsManager, bool IsAnonymous);
        string CollectAdministration(Uri RootPath);

        /// <summary>
        /// The content is given as text already in XML form.
        /// </summary>
        string StoreStandardData(Uri FullFileName, string FileContentInXmlStructure);
        string StorePreferenceData(string homeDirectory, string user, string preferenceFileData, bool IsAnonymous);

        string GenerateMenuOptionFile(string FullPath, int Version);
        string GenerateSectionFile(string FullPath, string SectionFileData);
        string CheckAnonymous(Uri HomeDirectory, string userName);
        bool CheckAdmin(Uri RootPath, string code);
        bool CheckUser(Uri RootPath, string name, string code);
        string GenerateAdministrator(Uri RootPath, string adminName, string code, string versionID);
        bool SaveStatus(Uri RootPath, bool status);

        // pdf-file maken
        string CreatePDFile(Uri FullFileName, string content);

        #region using GIS
        string CreatePoiDB(Uri FullFileName, string Originator, string PoiName);                        // creeert een database van punten of een polygon met attributen
        string CollectPoiData(Uri FullFileName);                                                        // geeft de structuur en features in FeatureCollection
        /// <summary>
        /// The operation is chosen by a plain string, so callers and implementers must agree on its
        /// accepted values.
        /// </summary>
        bool CUDpoiData(Uri poiDB, string CUD, string featureData);                                    // opslaan, verwijderen, updaten features in de PoiDB
         
        // services, served as urls
        string CollectServices(Uri RootPath);

        // serve polygon as one string
        string CollectPolygons(Uri PolygonSource);
        #endregion
    }
    #endregion
}
