/*
 * Outcome of creating a group: success, a name clash, or a missing activity.
 */
namespace quizjefit.braromex.Models.Api
{
    
    public enum ApiNewActivityGroupResult
    {
        OK,
        DuplicateName,
        NoSuchActivity
    }
}
