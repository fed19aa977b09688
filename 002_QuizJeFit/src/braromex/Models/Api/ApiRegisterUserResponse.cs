/*
 * Result of a registration attempt, with the new user's ID, image URI and an error text.
 * RegistrationResultToDescription maps the result code to a Dutch message for the user.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiRegisterUserResponse
    {
        public ApiUserRegistrationResult RegistrationResult { get; set; }
        
        public String UserId { get; set; }

        public String UserImageUri { get; set; }

        public String ErrorStr { get; set; }


        public String RegistrationResultToDescription()
        {
            switch (RegistrationResult)
            {
                case ApiUserRegistrationResult.IsRegistered:
                    return "Gebruiker is succesvol geregistreerd.";
                // NameAlreadyInUse falls through to the same e-mail-already-in-use message, so the
                // user sees no difference between the two cases.
                case ApiUserRegistrationResult.NameAlreadyInUse:
                case ApiUserRegistrationResult.EmailAddressAlreadyRegistered:
                    return "Het opgegeven e-mailadres is al in gebruik.";
                case  ApiUserRegistrationResult.EmailAddressMissingOrInvalid:
                    return "Je hebt ofwel geen ofwel een ongeldig e-mailadres opgegeven.";
                case ApiUserRegistrationResult.PasswordMissingOrInsufficientLength:
                    // The minimum of 6 characters appears only in this text; nothing here checks
                    // the password length, and ErrorStr is never added to any of these messages.
                    return "Je moet een wachtwoord opgegeven van minstens 6 karakters.";
                case ApiUserRegistrationResult.ServerFailsToRespond:
                    return "De gebruiker kan niet worden geregistreerd omwille van een netwerk of server probleem. Probeer later opnieuw.";
                default:
                    return "";
            }
        }
    }
}
