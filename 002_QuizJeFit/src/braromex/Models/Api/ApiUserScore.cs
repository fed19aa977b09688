/*
 * One score entry, holding the user's name, picture URI and score value.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiUserScore
    {
        public int ID { get; set; }
         
        public String UserName { get; set; }

        public String UserPictureUri { get; set; }

        public int Score { get; set; }
    }
}
