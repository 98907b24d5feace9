namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the initialization state of the adapter.
    /// </summary>
    public enum AdapterState
    {
        /// <summary>
        /// The adapter has not completed initialization.
        /// </summary>
        NotReady,

        /// <summary>
        /// The adapter has completed initialization and is ready to service ad
        /// requests.
        /// </summary>
        Ready
    }
}
