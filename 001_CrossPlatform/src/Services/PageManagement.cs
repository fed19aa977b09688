/*
 * Turns navigation requests arriving on the shared event bus into Xamarin.Forms page changes. The
 * constructor subscribes this instance to the menu, main-page and content-page events; callers
 * usually raise them through ServicesBus or the static OpenContentPage helper. A main-page event
 * decides the app's root (a master-detail page, a page wrapped in a NavigationPage, or a bare
 * page) and records it in _masterDetailPage and _navigationPage. Later content-page events push,
 * insert, replace or pop pages on that recorded root. Before a page is dropped, its view model
 * gets a ViewModelUnboundEvent addressed only to that view model.
 */
using System;
using Xamarin.Forms;
using em = CrossPlatform.Event;

namespace CrossPlatform.Services
{
	public partial class PageManagement
    {
		/// <summary>
		/// Owner of MainPage; every root change is written here.
		/// </summary>
		private Application _app;

        /// <summary>
        /// Bar colours applied only to the NavigationPage built when a content page opens without
        /// history.
        /// </summary>
        Color _barBackgroundColor;
        Color _barTextColor;

		/// <summary>
		/// Non-null only while the root is a MasterDetailPage; the menu handlers do nothing
		/// otherwise.
		/// </summary>
		MasterDetailPage _masterDetailPage;
		/// <summary>
		/// Stack that content pages are pushed onto and popped from; null when the root has no
		/// navigation.
		/// </summary>
		NavigationPage _navigationPage;

		public PageManagement(Application app, Color barBackgroundColor, Color barTextColor)
		{
			_app = app;
            _barBackgroundColor = barBackgroundColor;
            _barTextColor = barTextColor;

			// Each event type's ID indexes a bus slot; the delegates keep this instance reachable
			// from the singleton bus.
			ServicesBus.Instance.Events[em.OpenMenuEvent.ID].OnEvent += new EventDelegate(OnOpenMenuEvent);
			ServicesBus.Instance.Events[em.CloseMenuEvent.ID].OnEvent += new EventDelegate(OnCloseMenuEvent);
			ServicesBus.Instance.Events[em.OpenMainPageEvent.ID].OnEvent += new EventDelegate(OnOpenMainPageEvent);
			ServicesBus.Instance.Events[em.OpenContentPageEvent.ID].OnEvent += new EventDelegate(OnOpenContentPageEvent);
			ServicesBus.Instance.Events[em.CloseContentPageEvent.ID].OnEvent += new EventDelegate(OnCloseContentPageEvent);
		}

		/// <summary>
		/// Builds the event and dispatches it with a null sender, so whichever PageManagement
		/// instance subscribed handles it; pagesToPopCount only takes effect when keepPageHistory
		/// is true.
		/// </summary>
		public static void OpenContentPage(Type pageType, object viewModel, bool keepPageHistory = true, int pagesToPopCount = 0)
		{
			em.OpenContentPageEvent ev = new em.OpenContentPageEvent()
			{
				ViewType = pageType,
				ViewModel = viewModel,
				KeepPageHistory = keepPageHistory,
				PagesToPopCount = pagesToPopCount
			};
			ServicesBus.Instance.Events[em.OpenContentPageEvent.ID].Dispatch(null, ev);
		}

		void OnOpenMenuEvent(object sender, ServiceEvent sEvent)
		{
			// App shows master page  (normally a menu)
			if (_masterDetailPage != null)
			{
				_masterDetailPage.IsPresented = true;
			}
		}

		void OnCloseMenuEvent(object sender, ServiceEvent sEvent)
		{
			// App hides master page  (normally a menu)
			if (_masterDetailPage != null)
			{
				_masterDetailPage.IsPresented = false;
			}
		}

		/// <summary>
		/// Empties the current stack, unbinds the visible page's view model, then builds the new
		/// root from ev.ViewType with ev.ViewModel as its single constructor argument.
		/// </summary>
		async void OnOpenMainPageEvent(object sender, ServiceEvent sEvent)
		{
			Xamarin.Forms.Page existingPage;
			if (_navigationPage != null)
			{
				// Pops repeatedly until PopAsync yields null; handlers are detached only after
				// popping, so OnNavigationPagePopped sees every removed page.
				existingPage = await _navigationPage.Navigation.PopAsync();
				while (existingPage != null)
				{
					existingPage = await _navigationPage.Navigation.PopAsync();
				}
				_navigationPage.Popped -= OnNavigationPagePopped;
				_navigationPage.PoppedToRoot -= OnNavigationPagePoppedToRoot;
			}

			// After popping, the page still shown is the stack's current page, or the bare
			// MainPage when there was no stack.
			existingPage = (_navigationPage != null) ? _navigationPage.CurrentPage : _app.MainPage;
			if ((existingPage != null) && (existingPage.BindingContext != null))
			{
				// Passing BindingContext as receiver makes the bus call only handlers whose target
				// is that view model.
				ServicesBus.Instance.Events[em.ViewModelUnboundEvent.ID].Dispatch(this, new em.ViewModelUnboundEvent(), existingPage.BindingContext);
			}

			// Create page and its viewmodel.
			em.OpenMainPageEvent ev = (sEvent as em.OpenMainPageEvent);
			Xamarin.Forms.Page newPage = (Xamarin.Forms.Page)Activator.CreateInstance(ev.ViewType, ev.ViewModel);

			// A master-detail root supplies its own Detail as the stack and enables the menu
			// events; a Detail that is not a NavigationPage leaves _navigationPage null.
			_masterDetailPage = newPage as MasterDetailPage;
			if (_masterDetailPage != null)
			{
				_navigationPage = _masterDetailPage.Detail as NavigationPage;
				_app.MainPage = _masterDetailPage;
			}
			else if (ev.MustSupportNavigation)
			{
				_navigationPage = new NavigationPage(newPage);
				_app.MainPage = _navigationPage;
			}
			else
			{
				_navigationPage = null;
				_app.MainPage = newPage;
			}

			// Re-attach pop notifications to whichever stack is now current.
			if (_navigationPage != null)
			{
				_navigationPage.Popped += OnNavigationPagePopped;
				_navigationPage.PoppedToRoot += OnNavigationPagePoppedToRoot;
			}
		}

		/// <summary>
		/// Opens ev.ViewType, calling its parameterless constructor when ViewModel is null and the
		/// (ViewModel) constructor otherwise.
		/// </summary>
		async void OnOpenContentPageEvent(object sender, ServiceEvent sEvent)
		{
			try
			{
				// close the menu if it is visible
				if (_masterDetailPage != null)
				{
					_masterDetailPage.IsPresented = false;
				}
	
				em.OpenContentPageEvent ev = (sEvent as em.OpenContentPageEvent);

				// Create page.
				Xamarin.Forms.Page newPage;
				if (ev.ViewModel == null)
					newPage = (Xamarin.Forms.Page)Activator.CreateInstance(ev.ViewType);
				else
					newPage = (Xamarin.Forms.Page)Activator.CreateInstance(ev.ViewType, ev.ViewModel);

				if (ev.KeepPageHistory && _navigationPage != null)
				{
					// Example: stack [A,B,C] with PagesToPopCount 2 gives index 1, so N is
					// inserted before B giving [A,N,B,C]; two pops then leave [A,N].
					int popCount = ev.PagesToPopCount;
					if (popCount != 0)
					{
						// Insert new page and pop existing pages.
						int index = _navigationPage.Navigation.NavigationStack.Count - popCount;
						Xamarin.Forms.Page currentPage = _navigationPage.Navigation.NavigationStack[index];
						_navigationPage.Navigation.InsertPageBefore(newPage, currentPage);
						// Stops early once only the root remains, so a count larger than the stack
						// never pops the root.
						while (popCount != 0 && _navigationPage.Navigation.NavigationStack.Count != 1)
						{
							await _navigationPage.Navigation.PopAsync();
							popCount--;
						}
					}
					else
					{
						// Push new page
						await _navigationPage.Navigation.PushAsync(newPage);
					}
				}
				else
				{
					// Without history, or without a stack to keep it in, the new page becomes the
					// root of a fresh stack that replaces the Detail or the app's MainPage; later
					// pages go on that stack.
					NavigationPage newNavigationPage = new NavigationPage(newPage)
					{
						BarBackgroundColor = this._barBackgroundColor,
						BarTextColor = this._barTextColor
					};
					_navigationPage = null;
					_navigationPage = newNavigationPage;
					_navigationPage.Popped += OnNavigationPagePopped;
					_navigationPage.PoppedToRoot += OnNavigationPagePoppedToRoot;
					if (_masterDetailPage != null)
					{
						_masterDetailPage.Detail = newNavigationPage;
					}
					else
					{
						_app.MainPage = newNavigationPage;
					}
				}

				// Applied after placement, to the page object itself rather than its container.
				if (ev.HideNavigationBar)
				{
					NavigationPage.SetHasNavigationBar(newPage, false);
				}
			}
			catch (Exception)
			{
				// not much else we can do.
				// we are here if a view is called that does not have constructor (View) or (View, ViewModel)
			}
		}

		/// <summary>
		/// Pages opened without history sit at the root, so instead of popping, only the shown
		/// page's view model is unbound.
		/// </summary>
		async void OnCloseContentPageEvent(object sender, ServiceEvent sEvent)
		{
			Xamarin.Forms.Page existingPage;
			em.CloseContentPageEvent ev = (sEvent as em.CloseContentPageEvent);
			if (ev.IsNotInPageHistory)
			{
				Xamarin.Forms.Page page = (_masterDetailPage != null) ? _masterDetailPage.Detail : _app.MainPage;
                // Expects Detail to be a NavigationPage, as the no-history path of
                // OnOpenContentPageEvent sets it.
                existingPage = (_masterDetailPage != null) ? ((Xamarin.Forms.NavigationPage)page).CurrentPage : _app.MainPage;
                if ((existingPage != null) && (existingPage.BindingContext != null))
                {
                    ServicesBus.Instance.Events[em.ViewModelUnboundEvent.ID].Dispatch(this, new em.ViewModelUnboundEvent(), existingPage.BindingContext);
                }
                page = null;
            }
			else if (_navigationPage != null)
			{
				// Pop the navigation.
				existingPage = await _navigationPage.Navigation.PopAsync();
			}
		}

		/// <summary>
		/// The popped page's view model gets a ViewModelUnboundEvent addressed only to it, and the
		/// page itself gets a PageRemovedEvent addressed to the page.
		/// </summary>
		void OnNavigationPagePopped(object sender, NavigationEventArgs e)
		{
			if (e.Page.BindingContext != null)
			{
				ServicesBus.Instance.Events[em.ViewModelUnboundEvent.ID].Dispatch(this, new em.ViewModelUnboundEvent() { BoundedToPage = e.Page }, e.Page.BindingContext);
			}
			ServicesBus.Instance.Events[em.PageRemovedEvent.ID].Dispatch(this, new em.PageRemovedEvent(), e.Page);
		}

		/// <summary>
		/// Does nothing; it is attached and detached together with the Popped handler.
		/// </summary>
		void OnNavigationPagePoppedToRoot(object sender, NavigationEventArgs e)
		{
		}
	}
}
