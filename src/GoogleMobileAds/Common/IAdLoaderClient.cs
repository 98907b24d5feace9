using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Ad loader client interface.
    /// </summary>
    public interface IAdLoaderClient
    {
        #region IAdLoaderClient callback handlers

        /// <summary>
        /// Event raised when native ad has failed to load.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Event raised when custom native template ad has loaded.
        /// </summary>
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        #endregion

        #region IAdLoaderClient methods

        /// <summary>
        /// Loads the native ad.
        /// </summary>
        /// <param name="request">The ad request instance.</param>
        void LoadAd(AdRequest request);

        #endregion
    }
}
