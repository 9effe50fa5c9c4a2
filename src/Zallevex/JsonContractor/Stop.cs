using System;
using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    public class StopDetails
    {
        //0 - failed
        //1 - success
        public int result;
        public string name;
        public string photo;
        /// <summary>
        /// items, roulette and amount are parallel lists indexed together for the prize wheel.
        /// </summary>
        public List<int> items;
        public List<int> roulette;
        public List<int> amount;
        public string nickname;
        public string ip;

        /// <summary>
        /// Sent as a string; call CorrectParse after deserializing to fill getxp_real.
        /// </summary>
        public string getxp;
        public int getxp_real;

        public string type;
        public List<int> cost;

        public void CorrectParse()
        {
            // Missing or empty xp counts as 0; a non-numeric string throws FormatException.
            getxp_real = string.IsNullOrEmpty(getxp) ? 0 : Int32.Parse(getxp);
        }
    }

    public class StopReward
    {
        public int id;
        public int amount;
        /// <summary>
        /// Set when the prize is a hero rather than an item.
        /// </summary>
        public HeroStats hero;
    }

    public class StopRoulette
    {
        //0 - failed
        //1 - success
        //2 - not enough stop
        //3 - stop mode error
        //4 - wait time
        //5 - lack of xp for levelup
        //6 - reach the max level
        //7 - unlocked place error
        //9 - not the right option
        public int result;

        public StopReward reward;
        public int coin;
        public int diamond;
        public int getxp;
    }
}
