/*
 * Performs account registration, login and deregistration against the backend. Each method posts
 * form fields through ApiClient.Instance.PostAsync and reads the JSON text from the result. It
 * then deserializes that text with DataContractJsonSerializer. On a successful result it updates
 * AppRepository.Instance.Model and saves it immediately. A null JSON result is turned into a
 * locally built ServerFailsToRespond response, so callers always get an object to inspect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using quizjefit.braromex.Models.Api;
using QuizJeFit.Model;

namespace QuizJeFit.Service
{
    public class UserManagement
    {
        #region Public methods
        /// <summary>
        /// Returns the server response whatever its result, so the caller must check
        /// RegistrationResult. Malformed JSON makes ReadObject throw, and that exception is not
        /// caught here.
        /// </summary>
        public static async Task<ApiRegisterUserResponse> RegisterUserAsync(string emailAddress, string password, string firstName, string lastName)
        {
            String responseStr = (await ApiClient.Instance.PostAsync(
                "Account/RegisterFromApp",
                new KeyValuePair<String, String>("emailAddress", emailAddress),
                new KeyValuePair<String, String>("password", password),
                new KeyValuePair<String, String>("firstName", firstName),
                new KeyValuePair<String, String>("lastName", lastName))).JsonResult;

            if (responseStr != null)
            {
                var resultSerializer = new DataContractJsonSerializer(typeof(ApiRegisterUserResponse));
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(responseStr)))
                {
                    ApiRegisterUserResponse response = (ApiRegisterUserResponse)resultSerializer.ReadObject(stream);
                    if (response.RegistrationResult == ApiUserRegistrationResult.IsRegistered)
                    {
                        // Names and email come from the arguments, while the ID and image come
                        // from the response. The password is not stored in the model.
                        AppRepository.Instance.Model.User = new User
                        {
                            AccountType = User.UserAccountType.EmailAccount,
                            FirstName = firstName,
                            LastName = lastName,
                            EmailAddress = emailAddress,
                            UserId = response.UserId,
                            ImageUri = response.UserImageUri
                        };
                        AppRepository.Instance.SaveModel();
                    }
                    return response;
                }
            }

            return new ApiRegisterUserResponse { RegistrationResult = ApiUserRegistrationResult.ServerFailsToRespond };
        }

        /// <summary>
        /// accountType is sent as its enum name, for example "EmailAccount". On success the stored
        /// user takes its names and email from the server response, not from the arguments.
        /// </summary>
        public static async Task<ApiLoginUserResponse> LoginUserAsync(User.UserAccountType accountType, string emailAddress, string password, string firstName, string lastName, string extUserId)
        {
            String responseStr = (await ApiClient.Instance.PostAsync(
                "Account/LoginFromApp",
                new KeyValuePair<String, String>("accountType", accountType.ToString()),
                new KeyValuePair<String, String>("emailAddress", emailAddress),
                new KeyValuePair<String, String>("password", password),
                new KeyValuePair<String, String>("firstName", firstName),
                new KeyValuePair<String, String>("lastName", lastName),
                new KeyValuePair<String, String>("extUserId", extUserId))).JsonResult;

            if (responseStr != null)
            {
                var resultSerializer = new DataContractJsonSerializer(typeof(ApiLoginUserResponse));
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(responseStr)))
                {
                    ApiLoginUserResponse response = (ApiLoginUserResponse)resultSerializer.ReadObject(stream);
                    if (response.LoginResult == ApiUserLoginResult.IsLoggedIn)
                    {
                        AppRepository.Instance.Model.User = new User
                        {
                            AccountType = accountType,
                            FirstName = response.FirstName,
                            LastName = response.LastName,
                            EmailAddress = response.EmailAddress,
                            UserId = response.UserId,
                            ImageUri = response.UserImageUri
                        };
                        AppRepository.Instance.SaveModel();
                    }
                    return response;
                }
            }

            return new ApiLoginUserResponse { LoginResult = ApiUserLoginResult.ServerFailsToRespond };
        }

        /// <summary>
        /// Splits the name at the first space only: "Ann Marie Smith" gives first name "Ann" and
        /// last name "Marie Smith", while "Ann" gives an empty last name. A null userName throws
        /// before any request is sent.
        /// </summary>
        public static async Task<ApiLoginUserResponse> LoginFacebookUserAsync(string userName, string emailAddress, string facebookUserId)
        {
            var names = userName.Split(new []{' '}, 2);
            var firstName = names.Length > 0 ? names[0] : "?";
            var lastName = names.Length > 1 ? names[1] : "";
            // Sends no password and passes the given user ID as extUserId.
            return await LoginUserAsync(User.UserAccountType.FacebookAccount, emailAddress, null, firstName, lastName, facebookUserId);
        }

        /// <summary>
        /// Returns the response for every server result. The local model is wiped only on the two
        /// results checked below.
        /// </summary>
        public static async Task<DeRegisterUserResponse> DeRegisterUserAsync(User.UserAccountType accountType, string userId, string password)
        {
            String responseStr = (await ApiClient.Instance.PostAsync(
                "Account/DeRegisterFromApp",
                new KeyValuePair<String, String>("accountType", accountType.ToString()),
                new KeyValuePair<String, String>("userId", userId),
                new KeyValuePair<String, String>("password", password))).JsonResult;

            if (responseStr != null)
            {
                var resultSerializer = new DataContractJsonSerializer(typeof(DeRegisterUserResponse));
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(responseStr)))
                {
                    DeRegisterUserResponse response = (DeRegisterUserResponse)resultSerializer.ReadObject(stream);
                    // A user the server no longer knows is treated like a deregistered one, so the
                    // local state is cleared in both cases.
                    if (response.DeRegisterResult == DeRegisterUserResult.IsDeRegistered || response.DeRegisterResult == DeRegisterUserResult.UserDoesntExist)
                    {
                        AppRepository.Instance.Model.Reset();
                        AppRepository.Instance.SaveModel();
                    }
                    return response;
                }
            }

            return new DeRegisterUserResponse { DeRegisterResult = DeRegisterUserResult.ServerFailsToRespond };
        }
        #endregion
    }
}
