/*
 * What a character does on reaching its target; None is reported while no character is set.
 */
namespace NorsaVio.Gameplay
{
    public enum TargetAction
    {
        None,
        Move,
        TakeItem,
        ChopTree,
        DigOre,
    }
}
