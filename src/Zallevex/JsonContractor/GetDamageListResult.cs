using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    /// <summary>
    /// Reply of guild/getdamagelist: the damage dealt to the family boss, highest first.
    /// </summary>
    public class GetDamageListResult
    {
        public int result;
        public List<WorldBossDamage> list;
    }
}
