/*
 * Builds an exercise screen from a view model: the exercise's description cards on top and, below
 * them, an answer input chosen by the exercise's response option. That input is a text entry, a
 * list of choice buttons, or a keypad of keys the user taps into answer slots, and each one passes
 * the answer to the view model's SetSolution command. The whole layout is rebuilt from the
 * size-change handler whenever the page flips between portrait and landscape, because the cards
 * view takes the orientation and the keypad sizes itself from the page width. Keypad state lives
 * in the cursor field and in closures over the controls that were built.
 */
using CrossPlatform.UI.Controls;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using quizjefit.braromex.Models.Api;
using QuizJeFit.View.Views;
using QuizJeFit.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizJeFit.View.Pages {
    public partial class ExerciseTaskPage : ContentPage {
        /// <summary>
        /// Number of keypad answer slots filled so far. It indexes both the entered-keys array and
        /// the slot layouts in the points grid, and is shared by the key, undo and submit handlers
        /// of the current keypad.
        /// </summary>
        int _keySetCursor = 0;
        /// <summary>
        /// Orientation the current layout was built for, compared on each size change so the view
        /// is rebuilt only when it changes.
        /// </summary>
        DescriptionCardsView.OrientationMode _orientationMode;

        public ExerciseTaskPage(ExerciseTaskViewModel viewModel) {
            BindingContext = viewModel;

            // Layout is built from the size-change handler rather than here, since the keypad
            // needs the page's Width; the handler also uses the named containers that
            // InitializeComponent creates.
            SizeChanged += OnSizeChanged;

            InitializeComponent();
        }

        void OnSizeChanged(object sender, EventArgs e) {
            bool viewModelRefreshRequired = false;

            // A Width equal to the Height counts as landscape.
            if (Width<Height) {
                if (_orientationMode!=DescriptionCardsView.OrientationMode.Portrait) {
                    _orientationMode = DescriptionCardsView.OrientationMode.Portrait;
                    viewModelRefreshRequired = true;
                }
            } else {
                if (_orientationMode!=DescriptionCardsView.OrientationMode.Landscape) {
                    _orientationMode = DescriptionCardsView.OrientationMode.Landscape;
                    viewModelRefreshRequired = true;
                }
            }

            // Rebuilding replaces both child sets and resets the cursor, so a partly entered
            // keypad answer is discarded.
            if (viewModelRefreshRequired) {
                SetupView(BindingContext as ExerciseTaskViewModel);
            }
        }

        protected override void OnAppearing() {
            base.OnAppearing();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
        }

        /// <summary>
        /// Clears and refills the ExerciseContent and ResponseOption containers; the keypad path
        /// sizes itself from the page's current Width.
        /// </summary>
        void SetupView(ExerciseTaskViewModel viewModel) {
            // Exercise
            ExerciseContent.Children.Clear();
            
            var descriptionCardsView = new DescriptionCardsView(
                this,
                viewModel.Exercise.DescriptionCards,
                _orientationMode);

            ExerciseContent.Children.Add(descriptionCardsView);

            // Response option
            ResponseOption.Children.Clear();

            Xamarin.Forms.View responseOptionView = null;

            switch (viewModel.Exercise.RespOption) {
                case ApiExercise.ResponseOption.MultipleChoice:
                    responseOptionView = CreateMultiChoiceResponseView(viewModel);
                    break;

                case ApiExercise.ResponseOption.KeyboardInput:
                    responseOptionView = CreateKeyboardResponseView(viewModel);
                    break;

                case ApiExercise.ResponseOption.ChooseFromKeySet:
                    responseOptionView = CreateKeySetResponseView(viewModel);
                    break;
            }

            ResponseOption.Children.Add(responseOptionView);
        }

        Xamarin.Forms.View CreateKeyboardResponseView(ExerciseTaskViewModel viewModel) {
            var entry = new Entry() {
                Placeholder = "Het antwoord",
                Margin = new Thickness(12)
            };

            // Fires when the user completes the entry, and the entry's text goes to SetSolution as
            // it is.
            entry.Completed += (sender, e) => {
                viewModel.SetSolution.Execute(entry.Text);
            };

            return entry;
        }

        Xamarin.Forms.View CreateMultiChoiceResponseView(ExerciseTaskViewModel viewModel) {
            var dataTemplate = new DataTemplate(
                () => {
                    var bttn = new Button() {
                        Style = (Style)Application.Current.Resources["MultiChoiceButtonStyle"]
                    };

                    // Binds the text to the item itself, so the item's string form is shown and
                    // the same item object is passed to SetSolution on click.
                    bttn.SetBinding(Button.TextProperty, ".");

                    bttn.Clicked += (sender, e) => {
                        viewModel.SetSolution.Execute(bttn.BindingContext);
                    };

                    var stackLayout = new StackLayout() {
                        Padding = new Thickness(12, 4, 12, 4),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children = { bttn }
                    };

                    return stackLayout;
                });

            var repeaterView = new RepeaterView() {
                ItemTemplate = dataTemplate,
                ItemsSource = viewModel.Exercise.MultipleChoices
            };

            return repeaterView;
        }

        Xamarin.Forms.View CreateKeySetResponseView (ExerciseTaskViewModel viewModel) {
            // Reset because a rebuilt keypad starts with all slots empty.
            _keySetCursor = 0;

            // One answer slot per character of the solution, so the expected answer length is
            // shown before any key is tapped.
            int responseKeyCount = viewModel.Exercise.Solution.Length;
            var enteredKeys = new string[responseKeyCount];

            var submitBttn = new Button() {
                Text = "Beantwoorden",
                Margin = new Thickness(0,12,0,6),
                Style = (Style)Application.Current.Resources["AppButtonStyle"],
                IsVisible = false,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            submitBttn.Clicked += (sender, e) => {
                // Submit is visible only when all slots are filled, so this joins every entered
                // key in slot order.
                string response = string.Join("", enteredKeys, 0, _keySetCursor);
                viewModel.SetSolution.Execute(response);
            };

            // Create keyset
            var keysGrid = new Grid() {
                Margin = new Thickness(6,12,6,0),
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, true),
                ColumnSpacing = 0,
                RowSpacing = 4
            };

            // create top row that displays points and undo-button
            var pointsGrid = new Grid() {
                Margin = new Thickness(0,12,0,0),
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, true)
            };

            // Slot columns are 18 wide and the last column is 52 wide for the undo button (40 plus
            // its 12 left margin); a 4-character solution gives 4×18+52 = 124.
            for (int i = 0; i < responseKeyCount + 1; i++) {
                pointsGrid.ColumnDefinitions.Add(
                    new ColumnDefinition() {
                        Width = i < responseKeyCount ? 18 : 52
                    });
            }

            for (int i = 0; i < responseKeyCount; i++) {
                var pointColumn = new StackLayout() {
                    Padding = new Thickness(2),
                    Children = {
                        new Image() {
                            Source = "key_point.png",
                            Margin = new Thickness(0, 12, 0, 0),
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                        }
                    }
                };

                // Slot i goes in column i and in child position i, so pointsGrid.Children[i] is
                // slot i's layout and the undo button added later sits at index responseKeyCount.
                pointsGrid.Children.Add(pointColumn, i, 0);
            } 

            var undoBttn = new Button() {
                WidthRequest = 40,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(12,0,0,0),
                Image = "ic_undo_black.png",
                IsEnabled = false
            };
            undoBttn.Clicked += (sender, e) => {
                if (_keySetCursor != 0) {
                    // Steps back one slot; child 0 of a slot is the placeholder image and child 1
                    // is the label added when a key filled it.
                    var stackLayout = pointsGrid.Children[--_keySetCursor] as StackLayout;
                    string key = ((Label)stackLayout.Children[1]).Text;
                    
                    // Re-enables a disabled key with the removed text; if key texts repeat, the
                    // first such key in the grid is the one enabled.
                    var bttn = keysGrid.Children
                        .FirstOrDefault(b => (!((Button)b).IsEnabled && ((Button)b).Text.Equals(key))) as Button;

                    if (bttn!=null) {
                        bttn.IsEnabled = true;
                    }

                    stackLayout.Children.RemoveAt(1);
                    stackLayout.Children[0].IsVisible = true;

                    if (_keySetCursor==0) {
                        undoBttn.IsEnabled = false;
                    }

                    // After an undo the slots are no longer all full, so submit is hidden again.
                    if (_keySetCursor < responseKeyCount) {
                        submitBttn.IsVisible = false;
                    }
                }
            };

            pointsGrid.Children.Add(undoBttn, responseKeyCount, 0);

            // Create keyset panel
            var keySetPanel = new StackLayout() {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    pointsGrid
                }
            };

            // calculate number of columns and rows
            var keyWidth = 48;
            // The cast applies before the division, so a Width of 360 gives (360-12)/48 = 7
            // columns that fit, and 10 keys then round up to (10+6)/7 = 2 rows.
            var colCount = (int)(Width - keysGrid.Margin.Left - keysGrid.Margin.Right) / keyWidth;
            var keyCount = viewModel.Exercise.Keys.Length;
            var rowCount = (keyCount+colCount-1)/colCount;

            // calculate number of columns and rows, assuming response space is of equal size to key grid
            var colCountDouble = (keyCount+1) / rowCount;

            for (var i = 0; i < colCountDouble; i++) {
                keysGrid.ColumnDefinitions.Add(
                    new ColumnDefinition() {
                        Width = keyWidth
                    });
            }

            for (var i = 0; i < rowCount; i++) {
                keysGrid.RowDefinitions.Add(
                    new RowDefinition());
            }

            // create keypad
            int column = 0;
            int row = 0;

            for (int i = 0; i < keyCount; i++) {
                var key = new Button() {
                    Text = viewModel.Exercise.Keys[i].ToString(),
                    Margin = new Thickness(0,0,0,0),
                    Style = (Style)Application.Current.Resources["KeyButtonStyle"],
                    WidthRequest = keyWidth - 4
                };

                key.Clicked += (sender, e) => {
                    // Taps are ignored once all slots are filled; an accepted key is disabled, so
                    // it can be used once until it is undone.
                    if (_keySetCursor < responseKeyCount) {
                        var bttn = (Button)sender;
                        bttn.IsEnabled = false;

                        string text = bttn.Text;

                        enteredKeys[_keySetCursor] = text;

                        // Hides the slot's placeholder and adds the key's label as the slot's
                        // second child, which undo later reads and removes.
                        var stackLayout = pointsGrid.Children[_keySetCursor++] as StackLayout;
                        stackLayout.Children[0].IsVisible = false;

                        var label = new Label() {
                            Text = text,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            FontSize = 20,
                            FontAttributes = FontAttributes.Bold,
                            TextColor = (Color)Application.Current.Resources["KeyResponseTextColor"],
                            Margin = new Thickness(0, 2, 0, 0)
                        };

                        stackLayout.Children.Add(label);
                        undoBttn.IsEnabled = true;

                        if (_keySetCursor == responseKeyCount) {
                            submitBttn.IsVisible = true;
                        }
                    }
                };

                keysGrid.Children.Add(key, column, row);

                // Keys fill the grid row by row, wrapping after colCountDouble columns.
                if (++column == colCountDouble) {
                    row++;
                    column = 0;
                }
            }

            // put elements in panel
            keySetPanel.Children.Add(keysGrid);
            // Submit sits under the keypad, hidden until every slot has a key.
            keySetPanel.Children.Add(submitBttn);

            return keySetPanel;

        }

    }
}
