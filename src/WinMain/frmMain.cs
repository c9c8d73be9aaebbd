namespace DormeVan.WinMain
{
	/// <summary>
	/// 主窗体：保存本次登录的会话信息和服务地址的配置键。
	/// </summary>
	public class frmMain : frmBase
	{
		/// <summary>appSettings 中 Web 服务地址的键</summary>
		public const string c_ServiceUriKey = "ServiceUri";
		public static string guid;
		public static string operatorID;
	}
}
