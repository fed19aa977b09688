/*
 * Activity kinds with explicit numbers that do not follow declaration order: FollowRouteActivity
 * is 2 and OrganisedBikingActivity is 3.
 */
namespace quizjefit.braromex.Models.Api
{

    public enum ApiActivityType
    {
        None = -1,
        ActivityWithExercises = 0,
        OrganisedWalkingActivity = 1,
        OrganisedBikingActivity = 3,
        FollowRouteActivity = 2,
        Unknown = 100
    };
}
