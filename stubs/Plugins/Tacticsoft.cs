// Stand-in for the Tacticsoft table-view plugin (not the plugin): the app only imports its namespace.
namespace Tacticsoft
{
    public class TableView : UnityEngine.MonoBehaviour { }
}
