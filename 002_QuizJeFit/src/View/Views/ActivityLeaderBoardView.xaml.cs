/*
 * Content view with compiled XAML that accepts any view-model object as its binding context, set
 * before the XAML layout is loaded.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityLeaderBoardView : ContentView
    {
        public ActivityLeaderBoardView(Object viewModel)
        {
            this.BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
