namespace DormeVan.WinMain
{
	/// <summary>
	/// 各窗体的基类：isLoading 在 Load 期间为真，parm1 是打开窗体时传入的参数。
	/// </summary>
	public class frmBase : System.Windows.Forms.Form
	{
		protected bool isLoading;
		public object parm1;
	}
}
