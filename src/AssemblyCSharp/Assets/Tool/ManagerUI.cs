/*
 * Declares an empty class that derives from Singleton<UIManager> and adds nothing.
 */
using UnityEngine;
using AssemblyCSharp.Assets.MVC;

namespace AssemblyCSharp.Assets.Tool
{
    public class ManagerUI:Singleton<UIManager>
    {
    }
}
