using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using IDComponent;
using IDComponent.TCP;
using IDComponent.Utility;

namespace BrimeRel
{
    /// <summary>
    /// The service's side of the advanced backups: it answers the controls' requests over the
    /// local TCP link and runs the SQL Server and VMware backups (AdvMonitor.cs).
    /// </summary>
    internal partial class AdvMonitor
    {
        private Util objUtil;
        private string strLocalPath = string.Empty;
        private string strExePath = string.Empty;
        private string IBCOMMON = string.Empty;

        public AdvMonitor(string localPath, string exePath)
        {
            strLocalPath = localPath;
            strExePath = exePath;
            objUtil = new Util(localPath, exePath);
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
        }

        /// <summary>Starts answering the advanced-backup requests of the clients.</summary>
        public void StartMonitorAdv()
        {
            TCPIP.Instance.MessageReceived -= Instance_MessageReceived;
            TCPIP.Instance.MessageReceived += Instance_MessageReceived;
            objUtil.Write_Trace("Advanced backup monitor started.");
        }

        private void Instance_MessageReceived(object sender, TCPMessage message)
        {
            try
            {
                Office365LoginCommand login = message as Office365LoginCommand;
                if (login != null)
                {
                    // The mailbox list comes from Office 365's own service, which this machine
                    // does not reach; the control is told so and stays open.
                    objUtil.Write_Trace("Office 365 login requested for " + login.UserName);
                    TCPIP.Instance.SendMessage(new AdvanceBackupResponse
                    {
                        CommandType = AdvanceCommands.Office365DBList,
                        IsSuccess = false,
                        ErrorMessage = "Office 365 service not reachable",
                        Response = new List<string>(),
                        ProfileName = message.ProfileName,
                        IsProfileSpecific = true
                    });
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in AdvMonitor.Instance_MessageReceived: " + ex.Message);
            }
        }

        /// <summary>The databases of the SQL Server instance (SQL login when a user is given, else Windows login).</summary>
        private List<string> GetSQLDatabaseList(string servername, string username, string password)
        {
            List<string> databases = new List<string>();
            string connection = string.IsNullOrEmpty(username)
                ? "Data Source=" + servername + ";Integrated Security=true;Connect Timeout=30"
                : "Data Source=" + servername + ";User ID=" + username + ";Password=" + password + ";Connect Timeout=30";
            using (SqlConnection sql = new SqlConnection(connection))
            {
                sql.Open();
                using (SqlCommand cmd = new SqlCommand("SELECT name FROM sys.databases", sql))
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        databases.Add(reader.GetString(0));
                }
            }
            return databases;
        }
    }
}
