/*
 * A herb map item, adding nothing to ObjectInteractive.
 */
namespace NorsaVio.Environment.Map.Object.Interactive.Herb
{
    public class Herb : ObjectInteractive
    {
    }
}
