/*
 * Wraps one ApiUserScore for display and turns its picture path into an image source.
 */
using quizjefit.braromex.Models.Api;
using QuizJeFit.Model;
using QuizJeFit.Service;
using System;
using Xamarin.Forms;

namespace QuizJeFit.ViewModel
{
    public class UserScoreViewModel
    {
        public ApiUserScore UserScore { get; private set; }
        public UriImageSource UserPictureImageSource
        {
            get
            {
                var uriStr = UserScore.UserPictureUri;
                if (!String.IsNullOrEmpty(uriStr))
                {
                    if (UserScore.UserPictureUri.StartsWith("file://"))
                    {
                        uriStr = String.Format("{0}/{1}", ApiClient.ApiUrl, UserScore.UserPictureUri.Remove(0, "file://".Length));
                    }
                    return new UriImageSource { Uri = new Uri(uriStr), CachingEnabled = true };
                }
                return null;
            }
        }

        public UserScoreViewModel(ApiUserScore score)
        {
            this.UserScore = score;
        }
    }
}
