/*
 * What ShowImagePage shows: a title and a picture.
 */
using Xamarin.Forms;

namespace CrossPlatform.ViewModel
{
    public class ShowImageViewModel
    {
        public string Title { get; set; }

        public ImageSource PictureSource { get; set; }
    }
}
