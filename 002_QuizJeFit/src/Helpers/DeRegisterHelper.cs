using CrossPlatform.UI.Controls;
using QuizJeFit.Model;
using QuizJeFit.Service;
using quizjefit.braromex.Models.Api;

namespace QuizJeFit.Helpers
{
    public static class DeRegisterHelper
    {
        // deletes the account on the server; on success the user is logged out
        public static async void DeRegisterUser(object sender, User.UserAccountType accountType, string userId, string password)
        {
            DeRegisterUserResponse response = await UserManagement.DeRegisterUserAsync(accountType, userId, password);
            if (response.DeRegisterResult == DeRegisterUserResult.IsDeRegistered || response.DeRegisterResult == DeRegisterUserResult.UserDoesntExist)
            {
                LogoutHelper.Logout(sender);
            }
            else
            {
                await new ExtMessageDialog(response.DeRegisterResultToDescription(), "Fout", "Sluiten").ShowAsync();
            }
        }
    }
}
