/*
 * Outcome codes of a registration, read by RegistrationResultToDescription, where two of them
 * share a single message.
 */
namespace quizjefit.braromex.Models.Api
{
    
    public enum ApiUserRegistrationResult
    {
        IsRegistered,
        NameAlreadyInUse,
        EmailAddressAlreadyRegistered,
        EmailAddressMissingOrInvalid, 
        PasswordMissingOrInsufficientLength,
        ServerFailsToRespond
    }
}
