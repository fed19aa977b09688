/*
 * Shows the user messages posted for the activity of a route view model and lets the user open a
 * page to send a new one. The constructor subscribes to two ServicesBus events and starts loading
 * at once. Each posted-message event reloads the list, and the first view-model-unbound event
 * removes both subscriptions. Each load replaces the whole list with messages wrapped in
 * UserMessageViewModel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using CrossPlatform.ComponentModel;
using CrossPlatform.Command;
using CrossPlatform.UI.Controls;
using CrossPlatform.Event;
using CrossPlatform.Services;

using QuizJeFit.Service;
using QuizJeFit.View.Pages;
using QuizJeFit.Event;
using quizjefit.braromex.Models.Api;
using QuizJeFit.Helpers;

namespace QuizJeFit.ViewModel
{
    public class UserMessagesViewModel : BindableBase
    {
        /// <summary>
        /// Supplies the activity whose messages are shown and the current position used when
        /// sending.
        /// </summary>
        private ActivityRouteViewModel _activityRouteViewModel;

        #region Fields
        private bool _isLoading;
        /// <summary>
        /// Starts empty rather than null, so HasNoMessages can be read before the first load
        /// finishes.
        /// </summary>
        private List<UserMessageViewModel> _messages = new List<UserMessageViewModel>();
        #endregion

        #region Constructor
        public UserMessagesViewModel(ActivityRouteViewModel activityRouteViewModel)
        {
            _activityRouteViewModel = activityRouteViewModel;
            Initialize();
        }
        #endregion

        #region Properties
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
        public List<UserMessageViewModel> Messages
        {
            get { return _messages; }
            set
            {
                SetProperty(ref _messages, value);
                // HasNoMessages is announced only here; a change of IsLoading alone does not raise
                // it.
                OnPropertyChanged("HasNoMessages");
            }
        }
        public bool HasNoMessages
        {
            get { return !IsLoading && _messages.Count == 0; }
        }
        #endregion

        #region Commands
        private TRelayCommand<object> _sendMessageCmd;
        public ICommand SendMessageCmd
        {
            get
            {
                if (_sendMessageCmd == null) _sendMessageCmd = new TRelayCommand<object>((o) =>
                {
                    // Activity and GeoPosition are read when the command runs, not when this view
                    // model was built.
                    SendMessageViewModel viewModel = new SendMessageViewModel(_activityRouteViewModel.Activity, _activityRouteViewModel.GeoPosition);
                    OpenContentPageEvent ev = new OpenContentPageEvent();
                    ev.ViewType = typeof(SendMessagePage);
                    ev.ViewModel = viewModel;
                    ev.KeepPageHistory = true;
                    ServicesBus.Instance.Events[OpenContentPageEvent.ID].Dispatch(this, ev, null);
                });
                return _sendMessageCmd;
            }
        }
        #endregion

        #region Initializer
        void Initialize()
        {
            ServicesBus.Instance.Events[ViewModelUnboundEvent.ID].OnEvent += OnViewModelUnboundEvent;
            ServicesBus.Instance.Events[UserMessagePostedEvent.ID].OnEvent += OnUserMessagePostedEvent;
            RetrieveMessages(_activityRouteViewModel.Activity);
        }
        #endregion

        #region Event Handlers
        void OnViewModelUnboundEvent(object sender, CrossPlatform.Services.ServiceEvent sEvent)
        {
            // Sender and event data are ignored, so any dispatch of this event detaches both
            // handlers.
            ServicesBus.Instance.Events[ViewModelUnboundEvent.ID].OnEvent -= OnViewModelUnboundEvent;
            ServicesBus.Instance.Events[UserMessagePostedEvent.ID].OnEvent -= OnUserMessagePostedEvent;
        }
        void OnUserMessagePostedEvent(object sender, CrossPlatform.Services.ServiceEvent sEvent)
        {
            // Any posted message triggers a full reload of this activity's messages.
            RetrieveMessages(_activityRouteViewModel.Activity);
        }
        #endregion

        #region Data Access
        /// <summary>
        /// Being async void, this returns at the first await, so the constructor finishes before
        /// the messages arrive.
        /// </summary>
        private async void RetrieveMessages(ApiActivity activity)
        {
            IsLoading = true;
            var result = await ApiHelper.RetrieveUserMessagesAsync(activity.ID);
            IsLoading = false;
            // A null Messages list signals failure; the current list stays in place while ErrorMsg
            // is shown.
            if (result.Messages != null)
            {
                List<UserMessageViewModel> messages = new List<UserMessageViewModel>();
                foreach (ApiUserMessage message in result.Messages)
                {
                    messages.Add(new UserMessageViewModel(message));
                }
                Messages = messages;
            }
            else
            {
                await new ExtMessageDialog(result.ErrorMsg, "Fout", "Sluiten").ShowAsync();
            }
        }
        #endregion
    }
}
