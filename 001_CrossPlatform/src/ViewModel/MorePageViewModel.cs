/*
 * What MorePage lists: a title and the pages it offers, each with an icon and a text. Selecting
 * one opens its page (PageType, built with PageViewModel) on top of the current one.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CrossPlatform.Command;
using CrossPlatform.Event;
using CrossPlatform.Services;
using Xamarin.Forms;

namespace CrossPlatform.ViewModel
{
    public class MorePageItemViewModel
    {
        public ImageSource Icon { get; set; }

        public string Text { get; set; }

        public Type PageType { get; set; }

        public object PageViewModel { get; set; }
    }

    public class MorePageViewModel
    {
        private ICommand _selectPageItemCmd;

        public string Title { get; set; }

        public ObservableCollection<MorePageItemViewModel> PageItems { get; set; } = new ObservableCollection<MorePageItemViewModel>();

        public ICommand SelectPageItemCmd
        {
            get
            {
                if (_selectPageItemCmd == null)
                {
                    _selectPageItemCmd = new TRelayCommand<MorePageItemViewModel>((item) =>
                    {
                        // The list also reports the selection being cleared (null).
                        if (item != null)
                        {
                            var ev = new OpenContentPageEvent { ViewType = item.PageType, ViewModel = item.PageViewModel, KeepPageHistory = true };
                            ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev);
                        }
                    });
                }
                return _selectPageItemCmd;
            }
        }
    }
}
