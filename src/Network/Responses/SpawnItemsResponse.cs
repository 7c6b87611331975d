namespace NorsaVio.Network.Responses
{
    /// <summary>
    /// Items that came back (`cmd:"spawn"`), in the shape of the map answer.
    /// </summary>
    public class SpawnItemsResponse : MapResponse
    {
    }
}
