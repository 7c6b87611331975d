/*
 * Chest tracking and display, all done by the generic ItemsHandler.
 */
namespace NorsaVio.Environment.Map.Object.Interactive.Chest
{
    public class ChestsHandler : ItemsHandler<Chest>
    {
    }
}
