/*
 * Server reply with a success flag and a list of organisers.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    
    public class ApiOrganisersResponse
    {
        public Boolean IsOK { get; set; }

        public List<ApiOrganiser> Organisers { get; set; }
    }
}
