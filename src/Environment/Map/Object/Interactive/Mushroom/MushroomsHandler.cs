/*
 * Mushroom tracking and display, all done by the generic ItemsHandler.
 */
namespace NorsaVio.Environment.Map.Object.Interactive.Mushroom
{
    public class MushroomsHandler : ItemsHandler<Mushroom>
    {
    }
}
