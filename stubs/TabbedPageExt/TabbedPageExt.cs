/*
 * Stand-in for the TabbedPageExt package (namespace and class TabbedPageExt): a tabbed page built from its
 * TabPages, creating a tab's page when the tab is first selected, with a "more" page for the tabs beyond MaxTabs.
 *
 * Host API (what the platform renderer used; the device shows the page through it):
 * - ShownTabPages: the tabs shown, in order: the first MaxTabs of TabPages and, when there are more, a tab
 *   titled MorePageTitle whose page lists the other tabs, one Button each (Text = the tab's title,
 *   ImageSource = its icon; its Command selects that tab).
 * - SelectTabPage(tabPage): selects a tab, as a tap on it does (a tab of ShownTabPages or of the "more" list).
 *   The first tab is selected when this page appears. SelectedTabPage is the tab selected (while a tab of the
 *   "more" list is shown, the "more" tab is the one highlighted in ShownTabPages).
 * - CurrentPage (IPageContainer<Page>): the page shown, SelectedTabPage.ViewContentPage. It gets its
 *   Appearing/Disappearing when its tab is selected/unselected while this page is shown, and with this page.
 * - The back key on a tab of the "more" list returns to the "more" page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace TabbedPageExt
{
	public class TabbedPageExt : Page, IPageContainer<Page>
	{
		/// <summary>
		/// The colour of the tab icons (the platform tints them; a host without icons ignores it).
		/// </summary>
		public enum IconColor
		{
			Gray
		}

		private TabPage _moreTabPage;
		private bool _isShown;

		public TabbedPageExt(IconColor iconColor)
		{
			TabPages = new TabPageList(this);
		}

		public string MorePageTitle { get; set; }

		public int MaxTabs { get; set; } = 5;

		public IList<TabPage> TabPages { get; }

		public TabPage SelectedTabPage { get; private set; }

		public Page CurrentPage
		{
			get { return SelectedTabPage?.ViewContentPage; }
		}

		public IReadOnlyList<TabPage> ShownTabPages
		{
			get
			{
				List<TabPage> shown = TabPages.Take(MaxTabs).ToList();
				if (TabPages.Count > MaxTabs)
				{
					shown.Add(MoreTabPage);
				}
				return shown;
			}
		}

		private TabPage MoreTabPage
		{
			get
			{
				if (_moreTabPage == null)
				{
					_moreTabPage = new TabPage(MorePageTitle, "", "", CreateMorePage) { KeepContentPage = true };
				}
				return _moreTabPage;
			}
		}

		public void SelectTabPage(TabPage tabPage)
		{
			TabPage oldTabPage = SelectedTabPage;
			if (tabPage == oldTabPage)
			{
				return;
			}

			if (oldTabPage != null)
			{
				Page oldPage = oldTabPage.ViewContentPage;
				SelectedTabPage = null;
				if (_isShown)
				{
					oldPage.SendDisappearing();
				}
				oldTabPage.OnUnselected();
				if (!oldTabPage.KeepContentPage)
				{
					oldTabPage.ViewContentPage = null;
					oldPage.Parent = null;
				}
			}

			if (tabPage != null)
			{
				if (tabPage.ViewContentPage == null)
				{
					tabPage.ViewContentPage = tabPage.CreatePage();
					tabPage.ViewContentPage.Parent = this;
				}
				SelectedTabPage = tabPage;
				if (_isShown)
				{
					tabPage.ViewContentPage.SendAppearing();
				}
				tabPage.OnSelected();
			}
			OnPropertyChanged(nameof(SelectedTabPage));
			OnPropertyChanged(nameof(CurrentPage));
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_isShown = true;
			if (SelectedTabPage == null && TabPages.Count > 0)
			{
				SelectTabPage(TabPages[0]);
			}
			else
			{
				CurrentPage?.SendAppearing();
			}
		}

		protected override void OnDisappearing()
		{
			_isShown = false;
			CurrentPage?.SendDisappearing();
			base.OnDisappearing();
		}

		protected override bool OnBackButtonPressed()
		{
			if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
			{
				return true;
			}
			if (SelectedTabPage != null && TabPages.IndexOf(SelectedTabPage) >= MaxTabs)
			{
				SelectTabPage(MoreTabPage);
				return true;
			}
			return base.OnBackButtonPressed();
		}

		private Page CreateMorePage()
		{
			StackLayout list = new StackLayout();
			foreach (TabPage tabPage in TabPages.Skip(MaxTabs))
			{
				list.Children.Add(new Button
				{
					Text = tabPage.Title,
					ImageSource = tabPage.Icon,
					Command = new Command(() => SelectTabPage(tabPage))
				});
			}
			return new ContentPage { Title = MorePageTitle, Content = new ScrollView { Content = list } };
		}

		private class TabPageList : Collection<TabPage>
		{
			private readonly TabbedPageExt _owner;

			public TabPageList(TabbedPageExt owner)
			{
				_owner = owner;
			}

			protected override void InsertItem(int index, TabPage item)
			{
				item.Owner = _owner;
				base.InsertItem(index, item);
			}
		}
	}
}
