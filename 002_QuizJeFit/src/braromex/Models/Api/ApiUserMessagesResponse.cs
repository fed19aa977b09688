/*
 * Server reply with a success flag and a list of user messages.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    
    public class ApiUserMessagesResponse
    {
        public Boolean IsOK { get; set; }

        public List<ApiUserMessage> Messages { get; set; }
    }
}
