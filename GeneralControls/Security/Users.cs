/*
 * Checks a user name and password either against an XML users file or by binding to an LDAP
 * server. Which source is used is fixed by the constructor called. ChallengeUser is the entry
 * point and dispatches to the matching check. Every failure, from a missing file to a rejected
 * bind, yields false. One configured name is accepted from the file without its password. A group
 * lookup helper reads an account's memberOf values through an escaped search filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using System.IO;
using System.Xml.Linq;

namespace GeneralControls.Security
{
    public class Users
    {
        enum UserSourceMode
        {
            LDAP,
            Internal,
        }

        private string _userInfoFile;
        private string _LDAP_server;
        private string _AcceptedUser;
        private UserSourceMode ActiveSource;

        /// <summary>
        /// constructor for verification against an internal users file
        /// </summary>
        /// <param name="UserInfoFile"></param>
        public Users(Uri UserInfoFile, string usersfile, string userWithoutPassword)
        {
            _userInfoFile = string.Format("{0}//{1}", UserInfoFile.LocalPath, usersfile);
            ActiveSource = UserSourceMode.Internal;
            // Stored upper-cased so that the later comparison with the entered name ignores case.
            _AcceptedUser = userWithoutPassword.ToUpper();
        }

        public Users(string ldapServer)
        {
            _LDAP_server = ldapServer;
            ActiveSource = UserSourceMode.LDAP;
        }

        public bool ChallengeUser(string userName, string Password)
        {
            bool result = false;

            if (ActiveSource == UserSourceMode.Internal)
                result = CheckInternal(userName, Password);
            else
                result = CheckLDAP(userName, Password);

            return result;
        }

        private bool CheckInternal(string userName, string Password)
        {
            bool result = false;

            if (File.Exists(_userInfoFile))
            {
                XElement doc= XDocument.Load(_userInfoFile).Element("Users");
                IEnumerable<string> Names;
                // Both name matches ignore case through ToUpper, while the password must compare
                // equal as written.
                if (userName.ToUpper().CompareTo(_AcceptedUser)==0)
                    // name access without password verification
                    Names = (from node in doc.Elements("user")
                                where node.Element("name").Value.ToUpper().CompareTo(userName.ToUpper()) == 0
                                select node.Element("name").Value);
                else
                    // name access with password verification
                    Names = (from node in doc.Elements("user")
                                where node.Element("name").Value.ToUpper().CompareTo(userName.ToUpper()) == 0 &&
                                      node.Element("password").Value.CompareTo(Password) == 0
                                select node.Element("name").Value);


                // Exactly one matching user entry is required, so a name listed twice in the file
                // is rejected.
                if (Names.Count() == 1 ) 
                    result = true;
            }

            return result;
        }

        private bool CheckLDAP(string userName, string Password)
        {
            bool result = false;

            try
            {
                // Checked first because an empty password could otherwise bind as an
                // unauthenticated session and count as success.
                if (string.IsNullOrEmpty(Password))
                    return false;
                DirectoryEntry directoryEntry = new DirectoryEntry("LDAP://" + _LDAP_server, userName, Password);
                // DirectoryEntry binds lazily; reading NativeObject forces the bind, which throws
                // on wrong credentials or an unreachable server and lands in the catch.
                object nativeObject = directoryEntry.NativeObject;
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        private void FillGroups(DirectoryEntry DE, string user)
        {
            DirectorySearcher dirSearcher = new DirectorySearcher(DE);
            dirSearcher.PropertiesToLoad.Add("memberOf");
            // The user value is escaped so that characters such as * or ( cannot change the
            // filter's meaning.
            dirSearcher.Filter = string.Format("(&(ObjectClass={0}) (SAMAccountName={1}))", "person", EscapeFilterValue(user));
            SearchResult result = dirSearcher.FindOne();
            List<string> groupList = new List<string>();
            if (result != null)
            {
                foreach (object obj in result.Properties["memberOf"])
                {
                    string[] elements = ((string)obj).Split(new char[] { ',' });
                    // Keeps only the first part of each group's distinguished name, e.g.
                    // CN=Staff,OU=Groups gives CN=Staff.
                    groupList.Add(elements[0]);
                }
            }
        }

        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            // The backslash is replaced first so that the backslashes added by later replacements
            // are not escaped again; a*b becomes a\2ab.
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }
    }
}
