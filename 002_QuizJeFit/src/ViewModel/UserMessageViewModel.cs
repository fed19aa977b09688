/*
 * Wraps one ApiUserMessage for display and builds an image source for its author's picture.
 */
using quizjefit.braromex.Models.Api;
using QuizJeFit.Model;
using QuizJeFit.Service;
using System;
using Xamarin.Forms;

namespace QuizJeFit.ViewModel
{
    public class UserMessageViewModel
    {
        public ApiUserMessage UserMessage { get; private set; }
        public UriImageSource AuthorPictureImageSource
        {
            get
            {
                var uriStr = UserMessage.AuthorPictureUri;
                if (!String.IsNullOrEmpty(uriStr))
                {
                    if (UserMessage.AuthorPictureUri.StartsWith("file://"))
                    {
                        uriStr = String.Format("{0}/{1}", ApiClient.ApiUrl, UserMessage.AuthorPictureUri.Remove(0, "file://".Length));
                    }
                    return new UriImageSource { Uri = new Uri(uriStr), CachingEnabled = true };
                }
                return null;
            }
        }

        public UserMessageViewModel(ApiUserMessage message)
        {
            this.UserMessage = message;
        }
    }
}
