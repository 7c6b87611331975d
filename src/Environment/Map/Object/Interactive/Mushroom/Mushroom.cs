/*
 * A mushroom map item, adding nothing to ObjectInteractive.
 */
namespace NorsaVio.Environment.Map.Object.Interactive.Mushroom
{
    public class Mushroom : ObjectInteractive
    {
    }
}
