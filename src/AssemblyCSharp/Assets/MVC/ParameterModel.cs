namespace AssemblyCSharp.Assets.MVC
{
    /// <summary>
    /// 参数模型（StudentsToolController、StudentsDetailController 以 using static 引入，未使用其成员）
    /// </summary>
    public class ParameterModel
    {
    }
}
