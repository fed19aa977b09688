/*
 * Backs a page where the user writes a message for an activity, attaches up to two camera photos
 * and sends it with the current position. SendMessage first posts the message text, then, if that
 * succeeded and photos were taken, uploads them bound to the returned message id, shows an error
 * dialog on failure and closes the page in every outcome. PhotosList and _mediaFiles stay aligned
 * by index: each photo item matches the file at the same position, and the add-photo placeholder,
 * when present, is always the last item.
 */
using CrossPlatform.Command;
using CrossPlatform.ComponentModel;
using CrossPlatform.Event;
using CrossPlatform.Services;
using CrossPlatform.UI.Controls;
using CrossPlatform.ViewModel;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using quizjefit.braromex.Models.Api;
using QuizJeFit.Event;
using QuizJeFit.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.ViewModel
{
    public class SendMessageViewModel : BindableBase
    {
        public SendMessageViewModel(ApiActivity activity, Position geoPosition)
        {
            _activity = activity;
            // Reads the signed-in user's id once; this throws if the repository model has no user.
            _userId = AppRepository.Instance.Model.User.UserId;
            GeoPosition = geoPosition;
            // The list starts with only the add-photo placeholder, which ExecutePhotoSelectedCmd
            // treats as the tap target for taking a new photo.
            PhotosList.Add(_cameraImageSource);
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                SetProperty(ref _isBusy, value);
            }
        }

        public ObservableCollection<ImageSource> PhotosList
        {
            get { return _photosList; }
            set
            {
                SetProperty(ref _photosList, value);
            }
        }

        public Position GeoPosition
        {
            get; protected set;
        }

        public string GeoPositionStr
        {
            // Formatted with the current culture, so a latitude of 51.05 can appear as 51,05 on
            // some devices.
            get { return String.Format("{0}/{1}", GeoPosition.Latitude, GeoPosition.Longitude); }
        }

        public string TimeOfDay
        {
            get
            {
                // Computed from the device clock on every read; H has no leading zero, giving 9:05
                // rather than 09:05.
                return DateTime.Now.ToString("H:mm");
            }
        }

        public string DayMonthYear
        {
            get
            {
                return DateTime.Now.ToString("dd MMMM, yyyy");
            }
        }

        public string Message
        {
            get { return _message; }
            set {
                SetProperty(ref _message, value);
            }
        }

        public ICommand SendMessage
        {
            get
            {
                if (_sendMessage == null)
                {
                    _sendMessage = new TRelayCommand<object>(async o =>
                    {
                        // Post message
                        IsBusy = true;
                        // nl-BE uses a comma as decimal separator, so a latitude of 51.05 is sent
                        // as "51,05".
                        var ci = new CultureInfo("nl-BE");
                        var parms = new[] {
                            new KeyValuePair<String, String>("UserID", _userId),
                            new KeyValuePair<String, String>("ActivityID", _activity.ID.ToString()),
                            new KeyValuePair<String, String>("LatGeoPosition", GeoPosition.Latitude.ToString(ci)),
                            new KeyValuePair<String, String>("LonGeoPosition", GeoPosition.Longitude.ToString(ci)),
                            new KeyValuePair<String, String>("CreationDateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                            new KeyValuePair<String, String>("Message", Message),
                        };

                        // IsBusy is raised around each awaited request so the page can show
                        // activity while it runs.
                        PostResult result = await ApiClient.Instance.PostAsync("ApiActivity/NewUserMessage", parms);
                        IsBusy = false;
                        bool isError = true;
                        String errorStr = result.ErrorStr;
                        if (result.IsOK)
                        {
                            // The reply is parsed even after HTTP success because the server's
                            // response carries its own IsOK and ErrorStr.
                            var serializer = new DataContractJsonSerializer(typeof(ApiNewUserMessageResponse));
                            MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(result.JsonResult));
                            var apiNewUserMessageResponse = (ApiNewUserMessageResponse )serializer.ReadObject(memoryStream);
                            errorStr = apiNewUserMessageResponse.ErrorStr;

                            if (apiNewUserMessageResponse.IsOK)
                            {
                                isError = false;
                                // Images are posted only after the message exists, since the
                                // upload needs the UserMessageID from the first call.
                                if (_mediaFiles.Count > 0)
                                {
                                    // Post media files
                                    IsBusy = true;
                                    var imageParms = new KeyValuePair<String, String>[] { new KeyValuePair<String, String>("userMessageId", apiNewUserMessageResponse.UserMessageID.ToString()) };
                                    result = await ApiClient.Instance.PostMediaFilesAsync("ApiActivity/BindImagesToUserMessage", imageParms, _mediaFiles);
                                    IsBusy = false;
                                    if (!result.IsOK)
                                    {
                                        // A failed image upload shows the error dialog, yet the
                                        // posted event below still fires because the message post
                                        // itself succeeded.
                                        isError = true;
                                        errorStr = result.ErrorStr;
                                    }
                                }

                                //Dispatch message posted event
                                ServicesBus.Instance.Events[UserMessagePostedEvent.ID].Dispatch(this, new UserMessagePostedEvent());
                            }
                        }

                        // The text shown comes from the transport layer, the server's response or
                        // the image upload, whichever failed last.
                        if (isError)
                        {
                            await new ExtMessageDialog(errorStr, "Fout", "Sluiten").ShowAsync();
                        }

                        // The page is closed in every outcome, after the error dialog's ShowAsync
                        // has completed.
                        var closeEvent = new CloseContentPageEvent();
                        ServicesBus.Instance.Events[CloseContentPageEvent.ID].Dispatch(this, closeEvent);
                    });
                }
                return _sendMessage;
            }
        }

        public ICommand ExecutePhotoSelectedCmd
        {
            get
            {
                if (_executePhotoSelectedCmd == null)
                {
                    _executePhotoSelectedCmd = new TRelayCommand<ImageSource>(async imageSource =>
                    {
                        // A tap on the last item while the limit is not reached is a tap on the
                        // placeholder; any other tap, or any tap once two photos are shown, opens
                        // the delete menu.
                        if (this.PhotosList.IndexOf(imageSource) == this.PhotosList.Count - 1 && _maxPicturesSet != true)
                        {
                            // Add picture
                            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                            {
                                await new ExtMessageDialog("Er is geen camera op het toestel.", "Camera fout", "Sluiten").ShowAsync();
                            }
                            else
                            {
                                // A null file means no photo was returned, and the list is left
                                // unchanged.
                                MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "Messages", Name = "cam.jpg" });
                                if (file == null)
                                {
                                    return;
                                }

                                // Trace with _maxPictures 2: [add] becomes [p1, add]; on the next
                                // photo Count is 2, so the placeholder is removed, the flag set
                                // and p2 appended, giving [p1, p2].
                                if (this.PhotosList.Count == _maxPictures)
                                {
                                    _maxPicturesSet = true;
                                    this.PhotosList.RemoveAt(this.PhotosList.Count - 1);
                                }

                                // The factory opens a new stream from the file each time the image
                                // is loaded.
                                var imgSource = ImageSource.FromStream(() =>
                                {
                                    return file.GetStream();
                                });
                                // Inserting before the placeholder keeps it last; once the limit
                                // is reached there is no placeholder, so the photo goes at the
                                // end.
                                var insertIndex = _maxPicturesSet ? this.PhotosList.Count : this.PhotosList.Count - 1;
                                this.PhotosList.Insert(insertIndex, imgSource);
                                _mediaFiles.Add(file);
                            }
                        }
                        else
                        {
                            // Image item select. Delete picture?
                            var menuClickItems = new ObservableCollection<MenuItemViewModel>();
                            menuClickItems.Add(new MenuItemViewModel { Name = "Verwijderen", Icon = "ic_delete_black.png", OnTappedCommand = new TRelayCommand<ImageSource>(imgSource =>
                            {
                                // The index is taken before removal and used for _mediaFiles,
                                // which depends on the two lists being aligned.
                                var index = this.PhotosList.IndexOf(imgSource);
                                _mediaFiles.RemoveAt(index);
                                this.PhotosList.Remove(imgSource);
                                // Deleting from a full list frees a slot, so the placeholder is
                                // put back at the end.
                                if (_maxPicturesSet == true)
                                {
                                    _maxPicturesSet = false;
                                    this.PhotosList.Add(_cameraImageSource);
                                }
                            }), State = imageSource });

                            var popupMenu = new PopupMenu(menuClickItems, "Foto");
                            popupMenu.ShowAsync();
                        }
                    });
                }
                return _executePhotoSelectedCmd;
            }
        }

        private ApiActivity _activity;
        private String _userId;
        private String _message;
        private bool _isBusy;
        /// <summary>
        /// Photos to upload, in the same order as the photo items in PhotosList.
        /// </summary>
        private List<MediaFile> _mediaFiles = new List<MediaFile>();
        /// <summary>
        /// True while the photo limit is reached and the placeholder is therefore absent from
        /// PhotosList.
        /// </summary>
        private bool _maxPicturesSet;
        private TRelayCommand<object> _sendMessage;
        private TRelayCommand<ImageSource> _executePhotoSelectedCmd;
        private ImageSource _cameraImageSource = ImageSource.FromFile("add_photo.png");
        /// <summary>
        /// Maximum number of photos; when a new photo is taken at this count, the placeholder is
        /// removed instead of kept.
        /// </summary>
        private int _maxPictures = 2;
        private ObservableCollection<ImageSource> _photosList = new ObservableCollection<ImageSource>();
    }
}
