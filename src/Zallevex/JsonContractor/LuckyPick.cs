/*
 * Carries an integer result field alongside a list of integers named luckypicks.
 */
using System;
using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    public class LuckyPick
    {
        public Int32 result;
        public List<int> luckypicks;
    }
}
