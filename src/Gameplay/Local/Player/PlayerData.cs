/*
 * Plain data for the local player, filled from the room answer; WalkTime caps running.
 */
namespace NorsaVio.Gameplay.Local.Player
{
    public class PlayerData
    {
        public string Uid;
        public int Race, AccLvl;
        public bool Male;
        public float WalkTime;
    }
}
