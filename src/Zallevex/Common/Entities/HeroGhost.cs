using UnityEngine;

namespace Zallevex.Common.Entities
{
    /// <summary>
    /// A wild hero on the map; a tap starts catching it.
    /// </summary>
    public class HeroGhost : BaseClientEntity
    {
        // Every 10000 ms the hero plays its idle clip once, then stands again.
        const long IdleInterval = 10000L;

        public string mAreaId;
        public string mUnitId;
        public int mHeroId;

        long mIdleTime;

        public HeroGhost()
        {
            EntityType = EntityType.Hero;
            CreateMapObject("Hero", "InteractiveEntity");
        }

        /// <summary>
        /// dt in milliseconds.
        /// </summary>
        public void Update(long dt)
        {
            if (mModel == null)
            {
                AnimObj.name = "Hero " + mUnitId;
                LoadModel(string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", mHeroId.ToString("0000")));
                PlayAnimation("standby");
            }
            mIdleTime += dt;
            if (mIdleTime >= IdleInterval)
            {
                mIdleTime = 0L;
                if (PlayAnimation("idle"))
                {
                    Anim.PlayQueued("standby");
                }
            }
        }

        public override void Interact()
        {
            UIManager.OpenWindow(WindowTypes.HeroCatch);
            CatchCore.instance.StartCatch(mUnitId);
        }
    }
}
