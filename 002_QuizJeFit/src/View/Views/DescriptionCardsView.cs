/*
 * Builds a vertical stack of grids from description cards, where each grid is one row of labels or
 * images on a 12-unit column scheme. Within a card, every description gets the same span, derived
 * from the card's description count and its row count for the current orientation. Descriptions
 * are packed into a row until their spans reach 12. Column and image widths come from the parent's
 * current Width, so the parent needs a measured Width before construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuizJeFit.ViewModel;
using Xamarin.Forms;
using quizjefit.braromex.Models.Api;
using CrossPlatform.Helpers;

namespace QuizJeFit.View.Views
{
    public class DescriptionCardsView : StackLayout
    {
        #region Constants

		/// <summary>
		/// The horizontal margin taken off the parent's width: 12 on the left plus 12 on the right
		/// of each grid.
		/// </summary>
		private const double cLRMargin = 24;
		#endregion

        #region Enums
		public enum OrientationMode
		{
			Unknown = 0,
			Portrait = 1,
			Landscape = 2
		}
		#endregion

        #region Fields

		private OrientationMode _orientationMode;
		#endregion

        #region Constructors

		public DescriptionCardsView(VisualElement parent, IList<ApiDescriptionCard> descriptionCards, OrientationMode orientationMode)
		{
			_orientationMode = orientationMode;
			Initialize(parent, descriptionCards);
		}
		#endregion

        #region Methods

		private void Initialize(VisualElement parent, IList<ApiDescriptionCard> descriptionCards)
		{
			HorizontalOptions = LayoutOptions.Fill;
			VerticalOptions = LayoutOptions.Fill;
			Spacing = 0;

			if (descriptionCards == null)
			{
				return;
			}

			// Images cache only when this value is null; see CachingEnabled in
			// CreateFragmentElement.
			string cacheDisable = RandomStringGenerator.Create();
			foreach (ApiDescriptionCard apiDescriptionCard in descriptionCards)
			{
                if (apiDescriptionCard.Descriptions == null || apiDescriptionCard.Descriptions.Count == 0)
                {
					continue;
                }
                   
				double topMargin = 12;
				// Integer math runs left to right: with 3 descriptions and NrOfRowsPortrait 1, the
				// span is 12/3*1 = 4. With more than 12 descriptions, or a row count of 0, the
				// span is 0.
				int spanPortrait = 12 / apiDescriptionCard.Descriptions.Count * apiDescriptionCard.NrOfRowsPortrait;
				int spanLandscape = 12 / apiDescriptionCard.Descriptions.Count * apiDescriptionCard.NrOfRowsLandscape;
                int elementIndex = 0;



                while (elementIndex < apiDescriptionCard.Descriptions.Count)
                {
					List<ApiDescription> fragmentRow = new List<ApiDescription>();
					int span = 0;
                    // A fragment is added while the running span is below 12, so a row can
                    // overshoot. With a span of 8, two fragments fit in a row (8, then 16). With a
                    // span of 0, every fragment lands in a single row.
                    while (span <  12 && elementIndex < apiDescriptionCard.Descriptions.Count)
                    {
						var fragment = apiDescriptionCard.Descriptions.ElementAt(elementIndex++);
						fragmentRow.Add(fragment);
                        span += _orientationMode == OrientationMode.Portrait ? spanPortrait : spanLandscape;
                        
                    }
					Grid grid = new Grid{ Margin = new Thickness(12, topMargin, 12, 0), ColumnSpacing = 0, RowSpacing = 0 };
                    foreach(var fragment in fragmentRow)
					{
						// For example, a parent Width of 360 with span 4 gives (360 - 24) / 12 * 4
						// = 112.
						double colWidth = (parent.Width - cLRMargin) / 12 * (_orientationMode == OrientationMode.Portrait ? spanPortrait : spanLandscape);
						grid.ColumnDefinitions.Add(new ColumnDefinition { Width = colWidth });
					}
                    int column = 0;
					foreach (var fragment in fragmentRow)
					{
                        Xamarin.Forms.View element = CreateFragmentElement(parent, fragment, spanPortrait, spanLandscape, cacheDisable);
						grid.Children.Add(element, column++, 0);
					}
                  
					Children.Add(grid);
					// Only the first grid of each card gets the 12-unit top margin.
					topMargin = 0;
				}
            }
		}
        private Xamarin.Forms.View CreateFragmentElement(VisualElement parent, ApiDescription fragment, int spanPortrait, int spanLandscape, string cacheDisable)
        {
			Xamarin.Forms.View elementContainer = null;
			if (!String.IsNullOrEmpty(fragment.ImageUrl))
			{
				// WidthFactor is read as a percentage of the column width, with 0 meaning the full
				// width.
				double widthFactor = fragment.WidthFactor == 0 ? 1 : (fragment.WidthFactor / 100);
				double ratio = fragment.ImageAspectRatio == 0 ? 1 : fragment.ImageAspectRatio;
				// The extra 4 accounts for the image's 2-unit left and right margins.
				double colWidth = (parent.Width - cLRMargin - 4) / 12 * (_orientationMode == OrientationMode.Portrait ? spanPortrait : spanLandscape) * widthFactor;

				// The ratio is height over width, so a width of 112 with a ratio of 0.75 gives a
				// height of 84.
				double height = colWidth * ratio;
				UriImageSource imageSource = new UriImageSource{ Uri = new Uri(fragment.ImageUrl), CachingEnabled = (cacheDisable == null) };
				Image imgFragment = new Image { Source = imageSource, Margin = new Thickness(2,2,2,2), WidthRequest = colWidth, HeightRequest = height };

				StackLayout container = new StackLayout{ HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, Spacing = 0};
				container.Children.Add(imgFragment);
				elementContainer = container;
			}
			else
			{
				string fragmentFontStyle = "ParagraphSectionStyle";
                // TextStyle 1 maps to the title style, 2 to the subtitle style, and any other
                // value keeps the section style.
                if (fragment.TextStyle == 1)
                {
                    fragmentFontStyle = "ParagraphTitleStyle";
                }
                else if (fragment.TextStyle == 2)
                {
                    fragmentFontStyle = "ParagraphSubtitleStyle";
                }

				Label lbFragment = new Label{ Text = fragment.Text, Style = (Style)Application.Current.Resources[fragmentFontStyle], Margin = new Thickness(2, 0, 0, 4), LineBreakMode = LineBreakMode.WordWrap, VerticalOptions = LayoutOptions.FillAndExpand };
				elementContainer = lbFragment;
			}
			return elementContainer;
        }
		#endregion
    }
}
