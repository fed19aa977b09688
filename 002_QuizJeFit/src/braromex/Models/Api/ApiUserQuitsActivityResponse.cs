/*
 * Reply when a user quits an activity: the outcome code and an error text.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiUserQuitsActivityResponse
    {
        public ApiUserQuitsActivityResult Result { get; set; }

        public String ErrorStr { get; set; }
    }
}
