/// <summary>
/// Response that adds a single integer data value to the code, msg and jsonString fields from
/// BaseData.
/// </summary>
public class AddClassReturn : BaseData
{
    public int data { get; set; }
}
