// Stand-in for the framework's search applet base (Welririx.Search).
namespace Welririx.Search
{
    using Welririx.UI.Web;

    public abstract class SearchApplet : VisualApplet
    {
    }
}
