/*
 * Server reply with a success flag and a list of route references.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    
    public class ApiRoutesResponse
    {
        public Boolean IsOK { get; set; }

        public List<ApiTrackRef> Routes { get; set; }
    }
}
