/*
 * A map decoration adding nothing to MapObjectBase.
 */
namespace NorsaVio.Environment.Map.Object.Decoration
{
    public class AcademyObject : MapObjectBase
    {
    }
}
