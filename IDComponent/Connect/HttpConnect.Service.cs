using System.Net;
using IDComponent.AppResource;

namespace IDComponent.Connect
{
    public partial class HttpConnect
    {
        /// <summary>
        /// The address to use for a web server the code names by host: the value of that host in
        /// the [Hosts] section of the common ini (e.g. "www.updates.example=http://127.0.0.1:8443"
        /// to reach a stand-in), else the host itself.
        /// </summary>
        private string MapHost(string server)
        {
            string mapped = string.Empty;
            objUtil.ReadUserProfile(m_appPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), "Hosts", server, ref mapped);
            return string.IsNullOrEmpty(mapped) ? server : mapped;
        }

        /// <summary>Saves server + path, the server mapped as for ExecutePost, to file.</summary>
        public void DownloadFile(string server, string path, string file)
        {
            using (WebClient client = new WebClient())
                client.DownloadFile(BuildUrl(MapHost(server), path), file);
        }
    }
}
