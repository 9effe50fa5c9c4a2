// Stand-in for DBManager of Simple IAP System (Asset Store package, namespace SIS), as customised by
// the game: the verified purchases of the receipt owner, kept in memory.
using System.Collections.Generic;

namespace SIS
{
    public class DBManager
    {
        /// <summary>The player whose purchases the receipts are credited to.</summary>
        public static string mReceiptOwner;

        // Verified product ids by owner.
        static Dictionary<string, HashSet<string>> purchases = new Dictionary<string, HashSet<string>>();

        public static void SetToPurchased(string productId)
        {
            string owner = mReceiptOwner ?? string.Empty;
            if (!purchases.ContainsKey(owner))
            {
                purchases[owner] = new HashSet<string>();
            }
            purchases[owner].Add(productId);
        }

        public static bool isPurchased(string productId)
        {
            HashSet<string> owned;
            return purchases.TryGetValue(mReceiptOwner ?? string.Empty, out owned) && owned.Contains(productId);
        }
    }
}
