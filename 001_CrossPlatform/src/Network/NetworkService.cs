using CrossPlatform.Files;
using Xamarin.Forms;

namespace CrossPlatform.Network
{
    public class NetworkService
    {
        #region Properties

        /// <summary>
        /// Reference to the platform specific Network service instance
        /// </summary>
        private static CrossPlatform.Files.INetworkService networkServiceInstance =
            DependencyService.Get<CrossPlatform.Files.INetworkService>();

        #endregion

        #region Public Methods

            /// <summary>
        /// Return array of IP addresses
        /// </summary>
        /// <returns>Array of IP addresses</returns>
        public static IPInterface[] GetIPInterfaces()
        {
            if (networkServiceInstance != null)
            {
                return networkServiceInstance.GetIPInterfaces();
            }

            return new IPInterface[] { };
        }

        #endregion
    }
}
