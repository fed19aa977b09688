/*
 * Holds a token in two forms, Token and PlainToken.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    
    public class ApiTokenResponse
    {
        public String Token { get; set; }

        public String PlainToken { get; set; }
    }
}
