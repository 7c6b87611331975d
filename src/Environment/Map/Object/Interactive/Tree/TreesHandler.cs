/*
 * Tree tracking and display, all done by the generic ItemsHandler.
 */
namespace NorsaVio.Environment.Map.Object.Interactive.Tree
{
    public class TreesHandler : ItemsHandler<Tree>
    {
    }
}
