// Stand-in for the Infragistics Windows Forms controls (Infragistics.Win, .Misc and .UltraWinGrid),
// which no package registry serves: the members that the forms set, over Windows Forms' own
// Button, Label and DataGridView. The grid shows the bound rows with its band's column layout.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
	public enum Alpha { Opaque, Transparent }

	public enum HAlign { Left, Center, Right }

	public enum VAlign { Top, Middle, Bottom }

	public enum UIElementButtonStyle { Default, WindowsXPCommandButton }

	public class Appearance
	{
		public object Image { get; set; }
		public Alpha ImageAlpha { get; set; }
		public HAlign ImageHAlign { get; set; }
		public VAlign ImageVAlign { get; set; }
		public VAlign TextVAlign { get; set; }

		public string TextVAlignAsString
		{
			get { return TextVAlign.ToString(); }
			set { TextVAlign = (VAlign)Enum.Parse(typeof(VAlign), value); }
		}
	}
}

namespace Infragistics.Win.Misc
{
	public class UltraButton : Button
	{
		private Appearance appearance;

		public UIElementButtonStyle ButtonStyle { get; set; }

		public Appearance Appearance
		{
			get { return appearance; }
			set
			{
				appearance = value;
				Image = value.Image as Image;
				// ContentAlignment has a bit a cell: three a row, rows four bits apart.
				ImageAlign = (ContentAlignment)((1 << (int)value.ImageHAlign) << (4 * (int)value.ImageVAlign));
				TextImageRelation = TextImageRelation.ImageBeforeText;
			}
		}
	}

	public class UltraLabel : Label
	{
		public Appearance Appearance { get; set; }

		/// <summary>Draws the text clipped to the label, where Mono's Label leaves out a line that doesn't fit.</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			VAlign align = Appearance == null ? VAlign.Top : Appearance.TextVAlign;
			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, align == VAlign.Middle
				? TextFormatFlags.VerticalCenter : align == VAlign.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.Top);
		}
	}
}

namespace Infragistics.Win.UltraWinGrid
{
	public enum ScrollStyle { Deferred, Immediate }

	public enum ViewStyleBand { Vertical, OutlookGroupBy }

	public class UltraGrid : DataGridView
	{
		private readonly UltraGridLayout displayLayout = new UltraGridLayout();

		public UltraGrid()
		{
			AllowUserToAddRows = false;
		}

		public UltraGridLayout DisplayLayout
		{
			get { return displayLayout; }
		}

		/// <summary>The row that the user selected; null until one is.</summary>
		public DataGridViewRow ActiveRow
		{
			get { return CurrentRow; }
		}

		/// <summary>Lays the bound columns out as the bands say, with no row active.</summary>
		public void DataBind()
		{
			foreach (UltraGridBand band in displayLayout.BandsSerializer)
				foreach (UltraGridColumn column in band.Columns)
				{
					DataGridViewColumn shown = Columns[column.Key];
					if (shown == null)
						continue;
					shown.HeaderText = column.Header.Caption ?? column.Key;
					shown.Visible = !column.Hidden;
					if (column.Width > 0)
						shown.Width = column.Width;
					shown.DisplayIndex = column.Header.VisiblePosition;
				}
			CurrentCell = null;
		}
	}

	public class UltraGridLayout
	{
		private readonly ArrayList bandsSerializer = new ArrayList();
		private readonly GroupByBox groupByBox = new GroupByBox();
		private readonly UltraGridOverride gridOverride = new UltraGridOverride();

		public ArrayList BandsSerializer { get { return bandsSerializer; } }
		public GroupByBox GroupByBox { get { return groupByBox; } }
		public UltraGridOverride Override { get { return gridOverride; } }
		public ScrollStyle ScrollStyle { get; set; }
		public bool UseFixedHeaders { get; set; }
		public ViewStyleBand ViewStyleBand { get; set; }
	}

	public class GroupByBox
	{
		public bool Hidden { get; set; }
		public string Prompt { get; set; }
	}

	public class UltraGridOverride
	{
		public Color FixedCellSeparatorColor { get; set; }
	}

	public class UltraGridBand
	{
		private readonly ArrayList columns = new ArrayList();

		public UltraGridBand(string key, int parentIndex)
		{
		}

		public ArrayList Columns { get { return columns; } }
	}

	public class UltraGridColumn
	{
		private readonly ColumnHeader header = new ColumnHeader();

		public UltraGridColumn(string key, int index)
		{
			Key = key;
		}

		public string Key { get; private set; }
		public ColumnHeader Header { get { return header; } }
		public bool Hidden { get; set; }
		public int Width { get; set; }
	}

	public class ColumnHeader
	{
		public string Caption { get; set; }
		public int VisiblePosition { get; set; }
	}
}
