using CrossPlatform.ComponentModel;
using Xamarin.Forms;

namespace QuizJeFit.Model
{
    public class User : BindableBase
    {
        public enum UserAccountType
        {
            EmailAccount,
            FacebookAccount
        }

        #region Private fields
        private string _imageUri;
        private string _userId;
        private string _firstName;
        private string _lastName;
        private string _emailAddress;
        private string _password;
        /// <summary>
        /// Defaults to EmailAccount, the first enum value, until it is set.
        /// </summary>
        private UserAccountType _accountType;
        #endregion

        #region Public properties
        public string ImageUri
        {
            get { return _imageUri; }
            set { SetProperty(ref _imageUri, value); }
        }

        public string UserId
        {
            get { return _userId; }
            set { SetProperty(ref _userId, value); }
        }

        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value); }
        }

        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public UserAccountType AccountType
        {
            get { return _accountType; }
            set { SetProperty(ref _accountType, value); }
        }

        /// <summary>
        /// Returns null when no image URI is set. Otherwise it builds a new source on each read,
        /// and throws if the resulting string is not an absolute URI.
        /// </summary>
        public UriImageSource ImageSource
        {
            get
            {
                if (!string.IsNullOrEmpty(ImageUri))
                {
                    var url = ImageUri;
                    if (ImageUri.StartsWith("file://")) url = string.Format("{0}/{1}", QuizJeFit.Service.ApiClient.ApiUrl, ImageUri.Substring(7));
                    return new UriImageSource
                    {
                        Uri = new System.Uri(url),
                        CachingEnabled = true
                    };
                }
                else
                    return null;
            }
        }

        #endregion
    }
}
