/*
 * A pair of a web path and an id, set in the constructor; the private setters keep outside code
 * from changing them.
 */
namespace AssemblyCSharp.Assets.MVC
{
    /// <summary>
    /// 文件信息（网络路径和编号）
    /// </summary>
    public class FileInfoData
    {
        public string webPath { get; private set; }
        public string id { get; private set; }

        public FileInfoData(string webPath, string id)
        {
            this.webPath = webPath;
            this.id = id;
        }
    }
}
