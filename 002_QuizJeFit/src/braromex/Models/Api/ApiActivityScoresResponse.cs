/*
 * Server reply holding a success flag and a list of per-user score entries.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    
    public class ApiActivityScoresResponse
    {
        public Boolean IsOK { get; set; }

        public List<ApiUserScore> UserScores { get; set; }
    }
}
