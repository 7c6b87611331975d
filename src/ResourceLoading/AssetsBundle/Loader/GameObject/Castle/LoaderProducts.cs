namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Castle
{
    /// <summary>
    /// Non-constant, so fetched from gameobject/castle/products under the main URI.
    /// </summary>
    public class LoaderProducts : LoaderGameObject
    {
        private const string _bundleName = "Castle/Products";
        
        public LoaderProducts(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
