/*
 * Reads admin settings from XML (user file location, ldap domain name, login status, the user list
 * and anonymous users). Credential checks, user registration and status saving are delegated to
 * the InfraProcessing data layer passed into each call. The readonly fields are set only by the
 * constructor, while AddUser can later replace RegisteredUsers.
 */
using System;
using System.Collections;
using GeneralUserControls;
using PCXDataLayer;
using System.Collections.Generic;
using System.Xml.Linq;
using PrivoZa;
using GeneralControls;

namespace PCXLibrary
{
    public class Manager
    {
        #region Fields

		public readonly string AdminUserName;
		public readonly string InternalUsersDirectory;
		public readonly string InternalUsersFile;
        public readonly string LdapDomainname;
        public readonly string LoginStatus;
        public List<string> RegisteredUsers { get; private set; }
        public List<string> AnonymousUsers { get; private set; }

        #endregion Fields
        
        #region Constructor
        /// <summary>
        /// Reads only a root element that has content. The first users/user element becomes
        /// AdminUserName and the rest fill RegisteredUsers; for example, users a, b, c give admin a
        /// and registered [b, c]. With an empty root, every field and list stays null.
        /// </summary>
        public Manager(string xmlAdminContent)
        {
            XElement adding = XElement.Parse(xmlAdminContent);

            if (!adding.IsEmpty)
            {
                InternalUsersDirectory = adding.Element("usersDirectory").Value;
                InternalUsersFile = adding.Element("usersFile").Value;
                LdapDomainname = adding.Element("ldap").Value;
                LoginStatus = adding.Element("LoginStatus").Value;
                this.RegisteredUsers = new List<string>();
                bool skipfirstData = true;
                IEnumerable<XElement> iter = adding.Element("users").Elements("user");
                foreach (var item in iter)
                {
                    if (skipfirstData)
                    {
                        AdminUserName = item.Value;
                        skipfirstData = false;
                    }
                    else
                    {
                        RegisteredUsers.Add(item.Value);
                    }
                }
                AnonymousUsers = new List<string>();
                foreach (XElement item1 in adding.Element("AnonymousUsers").Elements("au"))
                {
                    AnonymousUsers.Add(item1.Value);
                }
            }
        } 
        #endregion

        #region Public Functions
        /// <summary>
        /// True only when LoginStatus equals USED ignoring case; an empty status gives false.
        /// </summary>
        public bool loginStatus()
        {
            bool res = false;
            if (LoginStatus.Length > 0)
            {
                res = LoginStatus.ToUpper().CompareTo("USED") == 0 ? true : false;
            }
            return res;
        }

        /// <summary>
        /// The overload that takes only a code checks the admin, and the one that also takes a name
        /// checks a regular user.
        /// </summary>
        public bool CheckEntrance(InfraProcessing pcxDL, string code)
        {
            return pcxDL.CheckAdmin(code);
        }

        public bool CheckEntrance(InfraProcessing pcxDL, string name, string code)
        {
            return pcxDL.CheckUser(name, code);
        }

        /// <summary>
        /// Keeps the previous list when the data layer returns an empty list; otherwise
        /// RegisteredUsers becomes the returned list.
        /// </summary>
        public void AddUser(InfraProcessing pcxDL, string username, string password)
        {
            List<string> users = pcxDL.AdministrateUser(username, password);
            if (users.Count > 0) this.RegisteredUsers = users;
        }

        public bool SaveStatus(InfraProcessing pcxDL, bool NewStatus)
        {
            return pcxDL.SaveStatus(NewStatus);
        }
        #endregion
    }

}
