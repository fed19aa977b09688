/*
 * The scores recorded for one location, identified by ID.
 */
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    public class ApiLocationScore
    {
        public int ID { get; set; }

        public IList<ApiScore> Scores { get; set; }
    }
}
