/*
 * Server reply for a single activity, pairing the full ApiActivity with a list of ApiLocationScore
 * entries, each holding the scores for one location.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    
    public class ApiActivityResponse
    {
        public Boolean IsOK
        {
            get;
            set;
        }

        public ApiActivity Activity
        {
            get;
            set;
        }

        public IList<ApiLocationScore> LocationsScores
        {
            get;
            set;
        }
    }
}
