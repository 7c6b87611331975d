/*
 * A chest map item, adding nothing to ObjectInteractive.
 */
namespace NorsaVio.Environment.Map.Object.Interactive.Chest
{
    public class Chest : ObjectInteractive
    {
    }
}
