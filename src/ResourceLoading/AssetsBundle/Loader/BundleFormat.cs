namespace NorsaVio.ResourceLoading.AssetsBundle.Loader
{
    /// <summary>
    /// The name is the URL and Resources folder of the bundle.
    /// </summary>
    public enum BundleFormat
    {
        GameObject,
        Text,
        Texture
    }
}
