/*
 * Outcome of removing a user account, given as an enum of result codes and a reply that holds one
 * code plus an error text. DeRegisterResultToDescription turns the code into a Dutch message for
 * the user.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public enum DeRegisterUserResult
    {
        IsDeRegistered,
        PasswordMismatch,
        UserIsLocked,
        UserDoesntExist,
        ServerFailsToRespond
    }
    public class DeRegisterUserResponse
    {
        public DeRegisterUserResult DeRegisterResult { get; set; }
        public String ErrorStr { get; set; }

        /// <summary>
        /// Every declared enum value has its own message here; unlike the login reply's
        /// authentication failure case, ErrorStr is never appended.
        /// </summary>
        public String DeRegisterResultToDescription()
        {
            switch (DeRegisterResult)
            {
                case DeRegisterUserResult.IsDeRegistered:
                    return "Gebruiker is succesvol gederegistreerd.";
                case DeRegisterUserResult.PasswordMismatch:
                    return "Het opgegeven wachtwoord is niet juist.";
                case DeRegisterUserResult.UserDoesntExist:
                    return "Het opgegeven account bestaat niet.";
                case DeRegisterUserResult.UserIsLocked:
                    return "Het opgegeven account is geblokkeerd.";
                case DeRegisterUserResult.ServerFailsToRespond:
                    return "Aanmelden lukt niet omwille van een netwerk of server probleem. Probeer later opnieuw.";
                default:
                    // Reached only for values outside the enum, such as a cast from an unexpected
                    // integer.
                    return "";

            }
        }
    }
}
