using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Native ad types that the Mobile Ads SDK supports.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Custom format native ad.
        /// </summary>
        CustomTemplate
    }
}
