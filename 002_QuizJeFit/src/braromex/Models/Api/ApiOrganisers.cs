/*
 * The organisers that belong to one organisation group, given by the group's ID.
 */
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    public class ApiOrganisers
    {
        public int OrganisationGroupID { get; set; }
        public List<ApiOrganiser> Organisers { get; set; }
    }
}
