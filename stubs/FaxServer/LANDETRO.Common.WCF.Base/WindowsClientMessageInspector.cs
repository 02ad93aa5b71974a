// Stand-in for the outside WCF client library: the message inspector type the portal names
// when it opens a client; the stand-in client sends no messages, so it has nothing to inspect.
namespace LANDETRO.Common.WCF.Base
{
    public class WindowsClientMessageInspector
    {
    }
}
