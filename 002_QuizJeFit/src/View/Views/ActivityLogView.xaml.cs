/*
 * Content view that binds to the given view model, then loads its XAML layout.
 */
using System;
using Xamarin.Forms;
using QuizJeFit.ViewModel;

namespace QuizJeFit.View.Views
{
	public partial class ActivityLogView : ContentView
    {
		public ActivityLogView(Object viewModel)
        {
            this.BindingContext = viewModel;

            InitializeComponent ();             
        }
    }
}
