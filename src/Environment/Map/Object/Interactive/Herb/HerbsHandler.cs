/*
 * Herb tracking and display, all done by the generic ItemsHandler.
 */
namespace NorsaVio.Environment.Map.Object.Interactive.Herb
{
    public class HerbsHandler : ItemsHandler<Herb>
    {
    }
}
