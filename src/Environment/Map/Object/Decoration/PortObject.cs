/*
 * A port decoration on the map, adding nothing to MapObjectBase.
 */
namespace NorsaVio.Environment.Map.Object.Decoration
{
    public class PortObject : MapObjectBase
    {
    }
}
