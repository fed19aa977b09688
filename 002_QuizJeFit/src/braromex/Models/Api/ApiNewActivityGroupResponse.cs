/*
 * Reply after creating an activity group: the outcome code, the new group's ID and the list of
 * groups.
 */
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    public class ApiNewActivityGroupResponse
    {
        public ApiNewActivityGroupResult Result { get; set; }

        public int NewGroupID { get; set; }

        public List<ApiActivityGroup> Groups { get; set; }
    }
}
