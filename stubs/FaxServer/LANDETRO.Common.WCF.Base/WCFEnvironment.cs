// Stand-in for the outside WCF client library: where the client settings of the web site lie.
namespace LANDETRO.Common.WCF.Base
{
    public static class WCFEnvironment
    {
        public static string ClientSettingsPath { get; set; }
    }
}
