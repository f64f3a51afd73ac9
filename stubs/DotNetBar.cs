// Stand-in for the DevComponents DotNetBar controls: a panel painted with a gradient and a border, and
// an explorer bar that only holds its groups (the restore page keeps it hidden).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	public enum eBorderType
	{
		None,
		SingleLine,
	}

	public enum eExplorerBarStockStyle
	{
		Custom,
	}

	public class StyleColor
	{
		private Color mColor = Color.Empty;

		public Color Color
		{
			get { return mColor; }
			set { mColor = value; }
		}
	}

	public class PanelStyle
	{
		public StyleColor BackColor1 = new StyleColor();
		public StyleColor BackColor2 = new StyleColor();
		public StyleColor BorderColor = new StyleColor();
		public eBorderType Border = eBorderType.None;
		public int BorderWidth = 1;
		public int GradientAngle = 0;
	}

	/// <summary>
	/// A panel painting Style.BackColor1 to BackColor2 at GradientAngle, inside Style.Border.
	/// </summary>
	public class PanelEx : Panel
	{
		private PanelStyle mStyle = new PanelStyle();

		public PanelStyle Style
		{
			get { return mStyle; }
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Rectangle bounds = ClientRectangle;
			if (bounds.Width == 0 || bounds.Height == 0 || mStyle.BackColor1.Color.IsEmpty)
			{
				base.OnPaintBackground(e);
				return;
			}
			Color end = mStyle.BackColor2.Color.IsEmpty ? mStyle.BackColor1.Color : mStyle.BackColor2.Color;
			using (LinearGradientBrush brush = new LinearGradientBrush(bounds, mStyle.BackColor1.Color, end, mStyle.GradientAngle))
				e.Graphics.FillRectangle(brush, bounds);
			if (mStyle.Border != eBorderType.None)
				using (Pen pen = new Pen(mStyle.BorderColor.Color, mStyle.BorderWidth))
					e.Graphics.DrawRectangle(pen, 0, 0, bounds.Width - 1, bounds.Height - 1);
		}
	}

	/// <summary>
	/// This stub never lays out or draws Groups, GroupImages, Images or BackgroundStyle.
	/// DotNetBar's ExplorerBar draws its groups and their items.
	/// </summary>
	public class ExplorerBar : Control, ISupportInitialize
	{
		private ArrayList mGroups = new ArrayList();
		private PanelStyle mBackgroundStyle = new PanelStyle();
		private ImageList mGroupImages;
		private ImageList mImages;
		private eExplorerBarStockStyle mStockStyle;

		public ArrayList Groups { get { return mGroups; } }
		public PanelStyle BackgroundStyle { get { return mBackgroundStyle; } }
		public ImageList GroupImages { get { return mGroupImages; } set { mGroupImages = value; } }
		public ImageList Images { get { return mImages; } set { mImages = value; } }
		public eExplorerBarStockStyle StockStyle { get { return mStockStyle; } set { mStockStyle = value; } }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class ExplorerBarGroupItem
	{
		private string mName;
		private string mText;
		private ArrayList mSubItems = new ArrayList();

		public ExplorerBarGroupItem(string name, string text)
		{
			mName = name;
			mText = text;
		}

		public string Name { get { return mName; } }
		public ArrayList SubItems { get { return mSubItems; } }
	}

	public class ControlContainerItem
	{
		private string mName;
		private string mText;
		private Control mControl;
		private bool mExpanded;

		public ControlContainerItem(string name, string text)
		{
			mName = name;
			mText = text;
		}

		/// <summary>
		/// The control is only held here and is never given a parent, and Expanded changes nothing.
		/// In DotNetBar, a ControlContainerItem shows its control inside its group.
		/// </summary>
		public Control Control { get { return mControl; } set { mControl = value; } }
		public bool Expanded { get { return mExpanded; } set { mExpanded = value; } }
	}
}
