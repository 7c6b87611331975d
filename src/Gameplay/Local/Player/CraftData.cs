namespace NorsaVio.Gameplay.Local.Player
{
    /// <summary>
    /// A craft cut off by the last logout: Work "13" chopping, "14" digging; Tmr the seconds it had left.
    /// </summary>
    public class CraftData
    {
        public string Work;
        public double Tmr;
    }
}
