using System.Collections.Generic;
using System.Linq;
using ScadaSetup.Code.Options;

namespace ScadaSetup.Code
{
    /// <summary>
    /// Contains the applications that can be installed.
    /// <para>Содержит приложения, которые могут быть установлены.</para>
    /// </summary>
    public static class AppItems
    {
        public static readonly AppItem Server = new("ScadaServer", "Server", "Сервер", "ScadaServerService");
        public static readonly AppItem Comm = new("ScadaComm", "Communicator", "Коммуникатор", "ScadaCommService");
        public static readonly AppItem Web = new("ScadaWeb", "Webstation", "Вебстанция", "ScadaWebService");
        public static readonly AppItem Agent = new("ScadaAgent", "Agent", "Агент", "ScadaAgentService");
        public static readonly AppItem Admin = new("ScadaAdmin", "Administrator", "Администратор", "");
        public static readonly AppItem SchemeEditor = new("ScadaSchemeEditor", "Scheme Editor", "Редактор схем", "");

        /// <summary>
        /// Gets the selected applications.
        /// </summary>
        public static IEnumerable<AppItem> GetSelected(AppSelection appSelection)
        {
            if (appSelection.Server)
                yield return Server;
            if (appSelection.Comm)
                yield return Comm;
            if (appSelection.Web)
                yield return Web;
            if (appSelection.Agent)
                yield return Agent;
            if (appSelection.DevTools)
            {
                yield return Admin;
                yield return SchemeEditor;
            }
        }

        /// <summary>
        /// Gets the service names of the selected applications.
        /// </summary>
        public static IEnumerable<string> GetSelectedServices(AppSelection appSelection)
        {
            return GetSelected(appSelection).Select(a => a.ServiceName).Where(s => !string.IsNullOrEmpty(s));
        }
    }
}
