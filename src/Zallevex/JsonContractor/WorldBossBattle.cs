using System;
using System.Collections.Generic;
namespace Zallevex.JsonContractor
{
    public class WorldBossDamage
    {
        public int uid;
        public string nickName;
        public int damage;
    }

    public class WorldBossDamageList
    {
        //result
        // 0 - failed
        // 1 - success
        // 2 - invalid page
        public int result;
        public List<WorldBossDamage> list;
        /// <summary>
        /// Damage sent as a string; CorrectParse turns it into real_selfdmg.
        /// </summary>
        public string selfdmg;
        public int scheduleId;

        /// <summary>
        /// -1 means the server sent no damage for the player, as distinct from 0 damage dealt.
        /// </summary>
        public int real_selfdmg;
        //last damage fetch timestamp in second
        public long timestamp;

        public void CorrectParse()
        {
            // Empty means no entry; non-numeric text throws FormatException.
            real_selfdmg = string.IsNullOrEmpty(selfdmg) ? -1 : Int32.Parse(selfdmg);
        }

    }

    public class WorldBossInfo
    {
        public int hp;
    }

    public class WorldBossStartFight
    {
        public int result;
        //result
        // 0 - failed
        // 1 - success
        // 2 - can`t find account
        // 3 - world boss input error 
        // 4 - world boss outtime 
        // 5 - world boss sid error 
        // index.js
        // worldBossUpdateInterval
        public WorldBossInfo bossinfo;
        /// <summary>
        /// Seconds between battle update requests, set by the server.
        /// </summary>
        public int updinterval;
    }

    public class WorldBossBattleUpdate
    {
        public int result;
        /// <summary>
        /// Current boss hp after the latest update.
        /// </summary>
        public WorldBossInfo bossinfo;
    }

    public class WorldBossGetAlive
    {
        //result
        // 0 - failed
        // 1 - success
        // 2 - can`t find account
        public int result;
        // 0 - dead
        // 1 - alive
        public int alive;
    }
}
