/*
 * Chooses a stop's model: the default one, or the prefab named in mStopPrefab.
 */
namespace Zallevex.Common.Entities
{
    public enum StopType
    {
        Normal,
        CustomizePrefab,
    }
}
