/*
 * A single organiser, identified by its ID and name.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiOrganiser
    {
        public int ID { get; set; }
        public String Name { get; set; }
    }
}
