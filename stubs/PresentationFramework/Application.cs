// Stand-in for WPF's PresentationFramework (Mono has no WPF). The Visual Studio SDK's ThreadHelper
// reads System.Windows.Application.Current; outside a WPF host there is no application, so it is null.
namespace System.Windows
{
    public class Application : System.Windows.Threading.DispatcherObject
    {
        public static Application Current => null;
    }
}
