/*
 * Holds one UI name in a public static field that any code may reassign.
 */
namespace AssemblyCSharp.Assets.MVC
{
    /// <summary>
    /// 存储不隐藏的UI
    /// </summary>
    public class WhiteList
    {
        public static string uiWhiteList = "Zc_Currency";
    }
}
