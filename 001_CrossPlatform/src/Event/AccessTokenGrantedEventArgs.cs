/*
 * Event data carrying an access token string, set in the constructor and read-only afterwards.
 */
using System;
namespace CrossPlatform.Event
{
	public class AccessTokenGrantedEventArgs : EventArgs
	{
		public string AccessToken {
			get;
			private set;
		}

		public AccessTokenGrantedEventArgs (
			string accessToken)
		{
			AccessToken = accessToken;
		}
	}
}
