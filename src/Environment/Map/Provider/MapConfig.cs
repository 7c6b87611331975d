/*
 * Serializable holder for two strings, Name and Map, with no behavior.
 */
namespace NorsaVio.Environment.Map.Provider
{
    [System.Serializable]
    public class MapConfig
    {
        public string Name;
        public string Map;
    }
}
