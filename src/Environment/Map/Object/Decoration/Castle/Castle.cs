/*
 * The castle's root component, which CastlePreparation takes from the instantiated prefab.
 */
namespace NorsaVio.Environment.Map.Object.Decoration.Castle
{
    public class Castle : MapObjectBase
    {
    }
}
