/*
 * Server reply listing organisation groups, plus a flag telling whether the call succeeded.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
   
    public class ApiOrganisationGroupsResponse
    {
        public Boolean IsOK { get; set; }

        public List<ApiOrganisationGroup> OrganisationGroups { get; set; }
    }
}
