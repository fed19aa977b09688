/*
 * Plain title and source pair for a web view page, with no change notification.
 */
namespace QuizJeFit.ViewModel
{
    public class WebViewViewModel
    {
        public string Title { get; set; }
        public string Source { get; set; }
    }
}
