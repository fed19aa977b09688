/*
 * Compiles every XAML file of the library at build time (XamlC), also those whose class does not
 * ask for it itself.
 */
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
