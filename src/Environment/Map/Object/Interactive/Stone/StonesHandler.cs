/*
 * Stone tracking and display, all done by the generic ItemsHandler.
 */
namespace NorsaVio.Environment.Map.Object.Interactive.Stone
{
    public class StonesHandler : ItemsHandler<Stone>
    {
    }
}
