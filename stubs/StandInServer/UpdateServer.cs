// Stand-in for the product's update server (the service's daily version check, and the setup it
// downloads for a reinstall) and its error report server.
//   /brivedor/app/getAppVersionAndSetup   (POST appname=...) -> {"version":..,"setupname":..}
//   /brivedor/app/setup/<setupname>       the setup named by the version check (a small text file)
//   /brivedor/app/errorreport             (POST username, email, subject, message, trace) -> ok
//   /standin/update/set?version=&setupname=  sets the answer of the version check
//   /standin/update/dump                  the version checks and error reports taken, as JSON

using System;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public static class UpdateServer
    {
        private static readonly object sync = new object();
        private static string version = "1.0.0.0";
        private static string setupName = "BriveDorSetup.exe";
        public static readonly JArray UpdateChecks = new JArray();
        public static readonly JArray ErrorReports = new JArray();

        public static void AddRoutes()
        {
            Program.Routes["/brivedor/app/getAppVersionAndSetup"] = VersionCheck;
            Program.Routes["/brivedor/app/errorreport"] = ErrorReport;
            AddSetupRoute(setupName, version);
            Program.Routes["/standin/update/set"] = r =>
            {
                lock (sync)
                {
                    version = r.Args["version"] ?? version;
                    setupName = r.Args["setupname"] ?? setupName;
                    AddSetupRoute(setupName, version);
                }
                return "ok";
            };
            Program.Routes["/standin/update/dump"] = r =>
            {
                lock (sync)
                    return new JObject { { "updatechecks", UpdateChecks }, { "errorreports", ErrorReports } }.ToString(Newtonsoft.Json.Formatting.None);
            };
        }

        private static void AddSetupRoute(string name, string setupVersion)
        {
            Program.Routes["/brivedor/app/setup/" + Uri.EscapeDataString(name)] = r => "stand-in setup " + name + " " + setupVersion + "\r\n";
        }

        private static string VersionCheck(Request request)
        {
            lock (sync)
            {
                UpdateChecks.Add(new JObject { { "appname", request.Args["appname"] }, { "time", DateTime.Now.ToString("o") } });
                return new JObject { { "version", version }, { "setupname", setupName } }.ToString(Newtonsoft.Json.Formatting.None);
            }
        }

        private static string ErrorReport(Request request)
        {
            lock (sync)
            {
                ErrorReports.Add(new JObject { { "username", request.Args["username"] }, { "email", request.Args["email"] }, { "subject", request.Args["subject"] }, { "message", request.Args["message"] } });
                return "ok";
            }
        }
    }
}
