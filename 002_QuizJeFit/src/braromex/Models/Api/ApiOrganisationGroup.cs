/*
 * An organisation group with its ID, its name and an organiser label.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiOrganisationGroup
    {
        public int ID { get; set; }
        public String Name { get; set; }
        public String OrganiserLabel { get; set; }
    }
}
