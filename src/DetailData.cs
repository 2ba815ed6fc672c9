/// <summary>
/// 单个精读详情
/// </summary>
public class DetailData:BaseData
{
    /// <summary>
    /// Single detail reply; data is a public field, not a property.
    /// </summary>
    public DetailInfo data;
}
