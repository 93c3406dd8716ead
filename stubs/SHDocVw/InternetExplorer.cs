// Stand-in for Internet Explorer's COM wrapper SHDocVw: the project only declares a field of this
// type and never creates one, so the class is empty.
namespace SHDocVw
{
    public class InternetExplorer { }
}
