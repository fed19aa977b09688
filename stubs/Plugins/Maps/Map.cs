/*
 * Stand-in for the Xamarin.Forms.Maps package, namespace Xamarin.Forms.Maps: the Map view, the region it shows
 * (MapSpan around a Position) and its MapType. VisibleRegion is the region shown: the one given to the
 * constructor, then the last one given to MoveToRegion. A host draws the map from VisibleRegion (PropertyChanged
 * tells when it moves), IsShowingUser and MapType.
 */
namespace Xamarin.Forms.Maps
{
	public enum MapType
	{
		Street
	}

	public struct Position
	{
		public Position(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }

		public double Longitude { get; }
	}

	public sealed class MapSpan
	{
		public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
		{
			Center = center;
			LatitudeDegrees = latitudeDegrees;
			LongitudeDegrees = longitudeDegrees;
		}

		public Position Center { get; }

		public double LatitudeDegrees { get; }

		public double LongitudeDegrees { get; }
	}

	public class Map : View
	{
		public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

		public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

		private MapSpan _visibleRegion;

		public Map(MapSpan region)
		{
			_visibleRegion = region;
		}

		public bool IsShowingUser
		{
			get { return (bool)GetValue(IsShowingUserProperty); }
			set { SetValue(IsShowingUserProperty, value); }
		}

		public MapType MapType
		{
			get { return (MapType)GetValue(MapTypeProperty); }
			set { SetValue(MapTypeProperty, value); }
		}

		/// <summary>
		/// The region shown.
		/// </summary>
		public MapSpan VisibleRegion
		{
			get { return _visibleRegion; }
		}

		public void MoveToRegion(MapSpan mapSpan)
		{
			_visibleRegion = mapSpan;
			OnPropertyChanged(nameof(VisibleRegion));
		}
	}
}
