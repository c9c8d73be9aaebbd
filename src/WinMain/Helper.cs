/*
 * Sets a grid's caption and shows OK-only message boxes, captioned 提示 for information and 警告 for
 * warnings.
 */
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace DormeVan.WinMain
{
	public class Helper
	{
		public static void InitUltraGrid(UltraGrid grid, string caption)
		{
			grid.Text = caption;
		}

		public static void MsgInformation(string text)
		{
			MessageBox.Show(text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static void MsgWarning(string text)
		{
			MessageBox.Show(text, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
