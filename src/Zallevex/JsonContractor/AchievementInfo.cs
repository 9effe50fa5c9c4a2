/*
 * Hold one achievement's level and progress count, and a result code with a list of such entries.
 */
using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    public class AchievementInfo
    {
        public int id;
        public int lv;
        public int count;
        public bool hadChange;

        /// <summary>
        /// New entries start at level and count zero, already flagged as changed.
        /// </summary>
        public AchievementInfo(int id)
        {
            this.id = id;
            lv = 0;
            count = 0;
            hadChange = true;
        }
    }

    public class AchievementList
    {
        public int result;
        public List<AchievementInfo> list;
    }
}
