using UnityEngine;

namespace Zallevex.Common.Entities
{
    /// <summary>
    /// A gym on the map with the hero guarding it on top; a tap starts the gym entry of the local
    /// player.
    /// </summary>
    public class GymGhost : BaseClientEntity
    {
        public int mGymId;
        public int mLocalLevel;
        public bool mIsActivity;

        int mHeroId;
        GameObject mHeroModel;

        public GymGhost()
        {
            EntityType = EntityType.Gym;
            CreateMapObject("Gym", "InteractiveEntity");
        }

        public void Update()
        {
            if (mModel == null)
            {
                AnimObj.name = "Gym " + mGymId;
                // Level 0 is a normal gym, others are master gyms.
                LoadModel(mLocalLevel == 0 ? "Models_Scenes_level_prefabs/prefab_gym.prefab" : "Models_Scenes_level_prefabs/prefab_mastergym.prefab");
            }
        }

        /// <summary>
        /// Shows the hero now guarding the gym; 0 means none.
        /// </summary>
        public void UpdateGymState(int heroId)
        {
            if (mHeroId == heroId)
                return;
            mHeroId = heroId;
            if (mHeroModel != null)
            {
                Object.Destroy(mHeroModel);
                mHeroModel = null;
            }
            if (heroId > 0)
            {
                GameObject original = MonoSingleton<AssetLoader>.Instance.Load<GameObject>(string.Format("Models_hero_prefabs/prefab_hero_{0}.prefab", heroId.ToString("0000")));
                mHeroModel = Object.Instantiate<GameObject>(original);
                mHeroModel.transform.SetParent(AnimObj.transform, false);
                ClientUtils.SetLayerRecursively(mHeroModel, AnimObj.layer);
            }
        }

        public override void Interact()
        {
            GameInfo.gLocalPlayer.OnGymInteract(mGymId, mLocalLevel, mNearToPlayer);
        }
    }
}
