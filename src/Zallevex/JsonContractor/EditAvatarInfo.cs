using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    public class EditAvatarInfo
    {
        //0 - success, -1 - failed 
        //1 - can't find account 
        //2 - name duplicate 
        //3 - name error
        public int result;
        public int gender;
        /// <summary>
        /// Colour values, applied in list order.
        /// </summary>
        public List<int> colors;
    }
}
