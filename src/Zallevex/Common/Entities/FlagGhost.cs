using System.Linq;
using UnityEngine;
using Zallevex.JsonContractor;
using Zallevex.Repository;

namespace Zallevex.Common.Entities
{
    /// <summary>
    /// A guild flag on the map in its guild's colour, with an optional ring of its interactive
    /// distance (guild help line) and sight effect.
    /// </summary>
    public class FlagGhost : BaseClientEntity
    {
        public enum FlagType
        {
            Main,
            Sub,
        }

        public int mFlagId;
        public int mGID;
        public int mCurrentHeroId;
        public string mUniqueId;
        public string mGuildName;
        public string mPlayerName;
        public string mColor;
        public bool canBattle;
        public FlagType mFlagType;

        CircleLine mHelpLine;
        GameObject mSightEfx;

        public FlagGhost()
        {
            EntityType = EntityType.Flag;
            CreateMapObject("Flag", "InteractiveFlag");
        }

        public void Update()
        {
            // The model is made on the first frame, once the spawn has set type and colour.
            if (mModel == null)
            {
                AnimObj.name = "Flag " + mUniqueId;
                UpdateModel();
                EnableGuildHelpLine(GameSettings.GuildHelpLineEnabled);
                EnableGuildFlagSight(GameSettings.GuildSightEnabled);
            }
        }

        void UpdateModel()
        {
            string kind = mFlagType == FlagType.Main ? "mainflag" : "flag";
            LoadModel(string.Format("Models_Scenes_level_prefabs/prefab_{0}_{1}.prefab", kind, mColor));
        }

        /// <summary>
        /// color is "red", "blue" or "yellow".
        /// </summary>
        public void UpdateColor(string color)
        {
            mColor = color;
            UpdateModel();
            if (mHelpLine != null)
            {
                mHelpLine.SetColor(color == "blue" ? Color.blue : Color.red);
            }
        }

        /// <summary>
        /// A flag of another family that can be attacked opens the flag fight with the player's
        /// strongest hero fit to fight.
        /// </summary>
        public override void Interact()
        {
            if (!canBattle || mGID == GameInfo.gPlayerInfo.guildId)
                return;

            IndexHeroStats hero = GameInfo.gPlayerInfo.GetFightAvailableHero().Where(h => !h.disabledBtn).OrderByDescending(h => h.herostats.cp).FirstOrDefault();
            if (hero == null)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("family_Fight_NoHeroSelected", null), true);
                return;
            }
            UIManager.OpenWindow(WindowTypes.CrystalFight, (GameObject window) =>
            {
                window.GetComponent<CrystalFIGHTStarter>().InitFlagFight(hero.index, this);
            });
        }

        public void EnableGuildHelpLine(bool enabled)
        {
            if (mHelpLine == null)
            {
                if (!enabled)
                    return;
                mHelpLine = AnimObj.AddComponent<CircleLine>();
                mHelpLine.SetWidth(.1f);
                mHelpLine.SetColor(mColor == "blue" ? Color.blue : Color.red);
                mHelpLine.SetStyle(mInteractiveDistanceUnity, 36);
                mHelpLine.followGameObject = true;
            }
            mHelpLine.enabled = enabled;
        }

        public void EnableGuildFlagSight(bool enabled)
        {
            if (mSightEfx == null)
            {
                if (!enabled)
                    return;
                mSightEfx = Object.Instantiate<GameObject>(ClientUtils.LoadPCEffectPrefab("flag_sight"));
                mSightEfx.transform.SetParent(AnimObj.transform, false);
            }
            mSightEfx.SetActive(enabled);
        }
    }
}
