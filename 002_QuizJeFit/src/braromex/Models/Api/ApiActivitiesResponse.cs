/*
 * Server reply listing activities as short ApiActivityRef entries, together with an IsOK flag.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    
    public class ApiActivitiesResponse
    {
        public Boolean IsOK { get; set; }

        public List<ApiActivityRef> Activities { get; set; }
    }
}
