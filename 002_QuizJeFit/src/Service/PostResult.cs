/*
 * Outcome of an ApiClient POST: success flag, reply JSON or error text.
 */
namespace QuizJeFit.Service
{
    public class PostResult
    {
        public bool IsOK { get; set; }
        public string JsonResult { get; set; }
        public string ErrorStr { get; set; }
    }
}
