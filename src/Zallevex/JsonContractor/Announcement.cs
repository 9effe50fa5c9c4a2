using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    /// <summary>
    /// The announcement server's news list: {"announcements":[{"title","date","content"}]}.
    /// </summary>
    public class Announcement
    {
        public List<Item> announcements;

        public class Item
        {
            public string title;
            public string date;
            public string content;
        }
    }
}
