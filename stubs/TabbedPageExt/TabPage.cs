/*
 * Stand-in for the TabbedPageExt package: TabPage, one tab of a TabbedPageExt (see TabbedPageExt.cs). Its page is
 * created when the tab is first selected, from its Func<Page> or as Activator.CreateInstance(pageType, args)
 * (args kept in ViewContentPageArgs); KeepContentPage keeps the page when the tab is unselected, else it is
 * dropped then.
 */
using System;
using Xamarin.Forms;

namespace TabbedPageExt
{
	public class TabPage
	{
		private readonly Func<Page> _createPage;
		private readonly Type _pageType;

		public TabPage(string title, string icon, string selectedIcon, Func<Page> createPage)
		{
			Title = title;
			Icon = icon;
			SelectedIcon = selectedIcon;
			_createPage = createPage;
		}

		public TabPage(string title, string icon, string selectedIcon, Type pageType, params object[] args)
		{
			Title = title;
			Icon = icon;
			SelectedIcon = selectedIcon;
			_pageType = pageType;
			ViewContentPageArgs = args;
		}

		public event EventHandler<TabPageSelectedEventArgs> TabPageSelected;

		public event EventHandler<TabPageUnselectedEventArgs> TabPageUnselected;

		public string Title { get; }

		public string Icon { get; }

		/// <summary>
		/// The icon while the tab is selected.
		/// </summary>
		public string SelectedIcon { get; }

		public bool KeepContentPage { get; set; }

		public object[] ViewContentPageArgs { get; }

		public Page ViewContentPage { get; internal set; }

		internal TabbedPageExt Owner { get; set; }

		public void Unselect()
		{
			if (Owner.SelectedTabPage == this)
			{
				Owner.SelectTabPage(null);
			}
		}

		internal Page CreatePage()
		{
			return _createPage != null ? _createPage() : (Page)Activator.CreateInstance(_pageType, ViewContentPageArgs);
		}

		internal void OnSelected()
		{
			TabPageSelected?.Invoke(this, new TabPageSelectedEventArgs());
		}

		internal void OnUnselected()
		{
			TabPageUnselected?.Invoke(this, new TabPageUnselectedEventArgs(ViewContentPage));
		}

		public class TabPageSelectedEventArgs : EventArgs
		{
		}

		public class TabPageUnselectedEventArgs : EventArgs
		{
			internal TabPageUnselectedEventArgs(Page viewContentPage)
			{
				ViewContentPage = viewContentPage;
			}

			public Page ViewContentPage { get; }
		}
	}
}
