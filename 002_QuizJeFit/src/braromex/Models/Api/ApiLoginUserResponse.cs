/*
 * Result of a login attempt, with the user's profile fields and an optional error text.
 * LoginResultToDescription turns the result code into a Dutch message for the user.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiLoginUserResponse
    {
        public ApiUserLoginResult LoginResult { get; set; }
        
        public String FirstName { get; set; }

        public String LastName { get; set; }

        public String UserId { get; set; }

        public String EmailAddress { get; set; }

        public String UserImageUri { get; set; }

        public String ErrorStr { get; set; }

        public String LoginResultToDescription()
        {
            switch (LoginResult)
            {
                case ApiUserLoginResult.IsLoggedIn:
                    return "Gebruiker is succesvol aangemeld.";
                case ApiUserLoginResult.AuthenticationFailure:
                    // Authentication failure is the only case that appends the server's ErrorStr,
                    // after a blank line; a null or empty ErrorStr leaves the base message
                    // unchanged.
                    String frstr = "Het opgegeven e-mailadres of wachtwoord is niet juist.";
                    if (!String.IsNullOrEmpty(ErrorStr)) {
                        frstr += String.Format("\n\n{0}", ErrorStr);
                    }
                    return frstr;
                case ApiUserLoginResult.UserIsLocked:
                    return "Het opgegeven e-mailadres is geblokkeerd.";
                case ApiUserLoginResult.ServerFailsToRespond:
                    return "Aanmelden lukt niet omwille van een netwerk of server probleem. Probeer later opnieuw.";
                // Each declared enum value has its own case above, so this branch is reached only
                // for an out-of-range value cast from an integer.
                default:
                    return "";

            }
        }
    }
}
