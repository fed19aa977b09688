/*
 * Outcome code for a score submission, either OK or Error.
 */
namespace quizjefit.braromex.Models.Api
{
    
    public enum ApiNewScoreResult
    {
        OK,
        Error
    }
}
