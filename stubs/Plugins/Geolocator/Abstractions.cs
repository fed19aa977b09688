/*
 * Stand-in for the Xam.Plugin.Geolocator package, namespace Plugin.Geolocator.Abstractions: the GPS interface,
 * the position it measures and its event arguments (see CrossGeolocator.cs).
 */
using System;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
	public interface IGeolocator
	{
		event EventHandler<PositionEventArgs> PositionChanged;

		event EventHandler<PositionErrorEventArgs> PositionError;

		bool IsGeolocationAvailable { get; }

		bool IsListening { get; }

		bool SupportsHeading { get; }

		/// <summary>
		/// Desired accuracy in metres.
		/// </summary>
		double DesiredAccuracy { get; set; }

		Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading);

		Task<Position> GetLastKnownLocationAsync();
	}

	public class Position
	{
		public Position()
		{
		}

		public Position(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; set; }

		public double Longitude { get; set; }

		/// <summary>
		/// Heading in degrees from north.
		/// </summary>
		public double Heading { get; set; }

		/// <summary>
		/// Accuracy in metres.
		/// </summary>
		public double Accuracy { get; set; }
	}

	public class PositionEventArgs : EventArgs
	{
		public PositionEventArgs(Position position)
		{
			Position = position;
		}

		public Position Position { get; }
	}

	public enum GeolocationError
	{
		PositionUnavailable
	}

	public class PositionErrorEventArgs : EventArgs
	{
		public PositionErrorEventArgs(GeolocationError error)
		{
			Error = error;
		}

		public GeolocationError Error { get; }
	}
}
