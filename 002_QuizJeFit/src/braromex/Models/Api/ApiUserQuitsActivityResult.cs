/*
 * Outcome of quitting an activity, either OK or Error.
 */
namespace quizjefit.braromex.Models.Api
{
    
    public enum ApiUserQuitsActivityResult
    {
        OK,
        Error
    }
}
