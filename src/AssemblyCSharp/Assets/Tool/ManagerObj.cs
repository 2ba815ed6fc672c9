/*
 * Declares an empty class that derives from Singleton<ResManager> and adds nothing.
 */
using AssemblyCSharp.Assets.MVC;

namespace AssemblyCSharp.Assets.Tool
{
    public class ManagerObj:Singleton<ResManager>
    {

    }
}
