using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    public class LevelUpInfo
    {
        //0 - success, -1 - failed
        //1 - can't find account  
        //2 - upgrade parameter is error    
        //3 - account limit error.
        //4 - upgrade consume failed.
        public int result;
        //account level after level-up success or failed.     
        public int level;
        //account xp after level-up success or failed. 
        public int xp;
        /// <summary>
        /// Rewards granted by the level-up; may be empty when no level was gained.
        /// </summary>
        public List<RewardItem> items;
    }
}
