// Stand-in for the navigation framework (Microsoft.Windows.Forms.Navigation): a Frame that shows one
// Page at a time, keeps one page instance per type for its life, and remembers where Back goes.
using System;
using System.Collections;
using System.Windows.Forms;

namespace Microsoft.Windows.Forms.Navigation
{
	public delegate void PageEventHandler(object sender, PageEventArgs e);

	public class PageEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Handed to Page.CanEnter; the pages read nothing from it.
	/// </summary>
	public class ViewState
	{
	}

	public class Page : UserControl
	{
		private Frame mFrame;

		public event PageEventHandler PageEnter;
		public event PageEventHandler PageLeave;

		public Frame Frame
		{
			get { return mFrame; }
			set { mFrame = value; }
		}

		/// <summary>
		/// Hands the frame's page of that type to Go(Page), which a page may override.
		/// </summary>
		public void Go(Type pageType)
		{
			Go(mFrame.GetPage(pageType));
		}

		public virtual void Go(Page page)
		{
			mFrame.Go(page.GetType());
		}

		/// <summary>
		/// Called by Next; false keeps the wizard on this page.
		/// </summary>
		public virtual bool GoNextPage()
		{
			return false;
		}

		public virtual bool CanEnter(ViewState viewState)
		{
			return true;
		}

		internal void OnPageEnter()
		{
			if (PageEnter != null)
				PageEnter(this, new PageEventArgs());
		}

		internal void OnPageLeave()
		{
			if (PageLeave != null)
				PageLeave(this, new PageEventArgs());
		}
	}

	public class Frame : Panel
	{
		private Hashtable mPages = new Hashtable();
		private Stack mHistory = new Stack();
		private Page mCurrent = null;
		private bool mGoingBack = false;

		public Page Current
		{
			get { return mCurrent; }
		}

		internal Page GetPage(Type pageType)
		{
			Page page = (Page)mPages[pageType];
			if (page == null)
			{
				page = (Page)Activator.CreateInstance(pageType);
				page.Frame = this;
				page.Visible = false;
				page.Dock = DockStyle.Fill;
				Controls.Add(page);
				mPages[pageType] = page;
			}
			return page;
		}

		/// <summary>
		/// Shows the page of that type unless its CanEnter says false.
		/// </summary>
		public void Go(Type pageType)
		{
			Page page = GetPage(pageType);
			if (page == mCurrent || !page.CanEnter(null))
				return;

			Page old = mCurrent;
			if (old != null)
			{
				if (mGoingBack)
					mHistory.Pop();
				else
					mHistory.Push(old);
			}
			mCurrent = page;
			page.Visible = true;
			page.BringToFront();
			if (old != null)
			{
				old.Visible = false;
				old.OnPageLeave();
			}
			page.OnPageEnter();
		}

		/// <summary>
		/// Asks the current page to go to the previous one.
		/// </summary>
		public void Back()
		{
			if (mHistory.Count == 0)
				return;

			mGoingBack = true;
			try
			{
				mCurrent.Go((Page)mHistory.Peek());
			}
			finally
			{
				mGoingBack = false;
			}
		}
	}
}
