using UnityEngine;

namespace Zallevex.Common.Entities
{
    /// <summary>
    /// A world boss on the map.
    /// </summary>
    public class WorldBossGhost : BaseClientEntity
    {
        public string mUnitId;
        public int mBossId;

        public WorldBossGhost()
        {
            EntityType = EntityType.WorldBoss;
            CreateMapObject("WorldBoss", "SceneObject");
        }

        /// <summary>
        /// The boss has no per-frame update, so its model is made where it is first placed.
        /// </summary>
        public override void ResetPosition()
        {
            base.ResetPosition();
            if (mModel == null)
            {
                AnimObj.name = "WorldBoss " + mUnitId;
                LoadModel(string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", mBossId.ToString("0000")));
                PlayAnimation("standby");
            }
        }
    }
}
