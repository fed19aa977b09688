/*
 * Reply to submitting a score: the outcome, the new score ID and an error text.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiNewScoreResponse
    {
        public ApiNewScoreResult Result { get; set; }

        public int NewScoreID { get; set; }

        public String ErrorStr { get; set; }

    }
}
