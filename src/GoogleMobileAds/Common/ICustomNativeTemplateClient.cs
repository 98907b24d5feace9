using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Custom native template ad client.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Gets template Id.
        /// </summary>
        string GetTemplateId();

        /// <summary>
        /// Gets the image as a byte array from dictionary with specified key.
        /// </summary>
        /// <param name="key">Key to be used to get image.</param>
        byte[] GetImageByteArray(String key);

        /// <summary>
        /// Gets the list of available asset names.
        /// </summary>
        List<String> GetAvailableAssetNames();

        /// <summary>
        /// Gets the text for asset key.
        /// </summary>
        /// <param name="key">Key to be used to get text.</param>
        string GetText(String key);

        /// <summary>
        /// Notifies plugin that it should perform parent's click action on the Asset.
        /// </summary>
        /// <param name="assetName">Asset name to be performed.</param>
        void PerformClick(string assetName);

        /// <summary>
        /// Notifies plugin that it should record an impression on the parent CustomNativeTemplate.
        /// </summary>
        void RecordImpression();
    }
}
