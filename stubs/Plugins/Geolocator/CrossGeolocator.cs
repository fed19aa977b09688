/*
 * Stand-in for the Xam.Plugin.Geolocator package, namespace Plugin.Geolocator: the device's GPS.
 * The host reports each position the GPS measures with CrossGeolocator.Report(position): it becomes the last known
 * position and, while listening (StartListeningAsync), PositionChanged is raised with it on the reporting thread.
 * The GPS gives no heading (SupportsHeading is false).
 */
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
	public static class CrossGeolocator
	{
		private static readonly Geolocator _geolocator = new Geolocator();

		public static IGeolocator Current => _geolocator;

		/// <summary>
		/// The GPS measured a position (host hook).
		/// </summary>
		public static void Report(Position position)
		{
			_geolocator.Report(position);
		}

		private class Geolocator : IGeolocator
		{
			private Position _lastKnownPosition;

			public event EventHandler<PositionEventArgs> PositionChanged;

#pragma warning disable 0067 // the device's GPS reports no errors
			public event EventHandler<PositionErrorEventArgs> PositionError;
#pragma warning restore 0067

			public bool IsGeolocationAvailable => true;

			public bool IsListening { get; private set; }

			public bool SupportsHeading => false;

			public double DesiredAccuracy { get; set; }

			public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading)
			{
				IsListening = true;
				return Task.FromResult(true);
			}

			public Task<Position> GetLastKnownLocationAsync()
			{
				return Task.FromResult(_lastKnownPosition);
			}

			public void Report(Position position)
			{
				_lastKnownPosition = position;
				if (IsListening)
				{
					PositionChanged?.Invoke(this, new PositionEventArgs(position));
				}
			}
		}
	}
}
