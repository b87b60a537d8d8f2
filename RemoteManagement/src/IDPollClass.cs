using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RemoteManagement
{
    using System.Collections.Concurrent;
    using System.Web;
    using IDComponent.Connect;
    using IDComponent.Utility;
}
