/// <summary>
/// Plain property bag of ids, a version number and a free flag, with no behaviour.
/// </summary>
public class DownLoadClassInfo
{
    public int id { get; set; }
    public int readType { get; set; }
    public string readNumber { get; set; }
    public int readJsonVersion { get; set; }
    public string readJsonId { get; set; }
    public bool isFree { get; set; }
}
