/*
 * General reply for a post call: a success flag and an error text.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiPostResponse
    {
        public Boolean IsOK { get; set; }

        public String ErrorStr { get; set; }
    }
}
