/*
 * Kinds of map entity, one byte each; every ghost constructor shown sets its own kind.
 */
namespace Zallevex.Common.Entities
{
    public enum EntityType : byte
    {
        None,
        Player,
        Stop,
        Gym,
        Hero,
        Flag,
        WorldBoss,
    }
}
