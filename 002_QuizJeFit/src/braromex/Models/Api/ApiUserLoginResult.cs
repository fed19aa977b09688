/*
 * Outcome codes of a login attempt, read by LoginResultToDescription.
 */
namespace quizjefit.braromex.Models.Api
{
    
    public enum ApiUserLoginResult
    {
        IsLoggedIn,
        UserIsLocked,
        AuthenticationFailure,
        ServerFailsToRespond
    }
}
