/*
 * Parses comma-separated text into a ResponsiveLayoutFlow using invariant culture. One token is a
 * span, two are a span and a uniform margin, and five are a span and left, top, right, bottom
 * margins. Null, any other token count or any unparsable token throws InvalidOperationException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
	[TypeConverter(typeof(ResponsiveLayoutFlowTypeConverter))]
	public class ResponsiveLayoutFlowTypeConverter : TypeConverter
	{
		public override object ConvertFromInvariantString(string value)
		{
			if (value != null)
			{
				int span;
				double left, top, right, bottom;

				// Splitting on commas only: "6,4" gives span 6 with margin 4, and "6,1,2,3,4"
				// gives left 1, top 2, right 3, bottom 4.
				var tokens = value.Split(new[] { ',' });

				switch (tokens.Length)
				{
					case 1:
						// NumberStyles.Number allows surrounding whitespace, so " 6" parses.
						if (int.TryParse(tokens[0], NumberStyles.Number, CultureInfo.InvariantCulture, out span))
						{
							return new ResponsiveLayoutFlow(span);
						}
						break;
					case 2:
						if (int.TryParse(tokens[0], NumberStyles.Number, CultureInfo.InvariantCulture, out span) &&
							double.TryParse(tokens[1], NumberStyles.Number, CultureInfo.InvariantCulture, out left))
						{
							return new ResponsiveLayoutFlow(span, left);
						}
						break;
					// Tokens are read positionally as span, left, top, right, bottom.
					case 5:
						if (int.TryParse(tokens[0], NumberStyles.Number, CultureInfo.InvariantCulture, out span) &&
							double.TryParse(tokens[1], NumberStyles.Number, CultureInfo.InvariantCulture, out left) &&
							double.TryParse(tokens[2], NumberStyles.Number, CultureInfo.InvariantCulture, out top) &&
							double.TryParse(tokens[3], NumberStyles.Number, CultureInfo.InvariantCulture, out right) &&
							double.TryParse(tokens[4], NumberStyles.Number, CultureInfo.InvariantCulture, out bottom))
						{
							return new ResponsiveLayoutFlow(span, left, top, right, bottom);
						}
						break;
				}
			}

			// This is reached for null, for three or four tokens and for any failed parse. The
			// message quotes the input.
			throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(ResponsiveLayoutFlow)}");
		}

		public ResponsiveLayoutFlowTypeConverter()
		{
		}
	}
}
