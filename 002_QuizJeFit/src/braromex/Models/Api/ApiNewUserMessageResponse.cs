/*
 * Reply to posting a user message, with a success flag, the new message ID and an error text.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiNewUserMessageResponse
    {
        public Boolean IsOK { get; set; }

        public int UserMessageID { get; set; }

        public String ErrorStr { get; set; }

    }
}
