/*
 * Short reference to a route: its ID and name.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiTrackRef
    {
        public int ID { get; set; }
        public String Name { get; set; }
    }
}
