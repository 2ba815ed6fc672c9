/// <summary>
/// 网络请求命名空间（CommentDetailModel 引入，未使用其中类型）
/// </summary>
namespace AssemblyCSharp.Assets.Tool.WWW
{
}
