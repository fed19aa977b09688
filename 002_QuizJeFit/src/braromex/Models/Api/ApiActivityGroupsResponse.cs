/*
 * Server reply carrying a list of activity groups, a success flag and an error text for failures.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    
    public class ApiActivityGroupsResponse
    {
        public Boolean IsOK { get; set; }

        public List<ApiActivityGroup> Groups { get; set; }

        public String ErrorStr { get; set; }
    }
}
