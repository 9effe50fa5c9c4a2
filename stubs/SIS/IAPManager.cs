// Stand-in for IAPManager of Simple IAP System (Asset Store package, namespace SIS), as customised by
// the game. The store it talks to answers unpaid: no purchase is ever made or owned, so receipt
// verification finds none. Only a test may mark a product paid, through SetPaidForTest.
using System.Collections.Generic;
using UnityEngine;

namespace SIS
{
    public class IAPManager : MonoBehaviour
    {
        static IAPManager instance;

        // Receipts the store holds and the game has not verified yet; the store stand-in adds none.
        static List<string> unverifiedReceipts = new List<string>();

        /// <summary>The billing server that receipts are verified against.</summary>
        public string serverUrl;

        /// <summary>
        /// The manager lives on its own object for the whole game, as the package's prefab does.
        /// </summary>
        public static IAPManager GetInstance()
        {
            if (instance == null)
            {
                var go = new GameObject("IAPManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<IAPManager>();
            }
            return instance;
        }

        /// <summary>
        /// Verifies the store's receipts on entering the game and credits them to the owner.
        /// </summary>
        public void VerifyReceiptsOnEnterGame(string owner)
        {
            if (unverifiedReceipts.Count == 0)
            {
                Debug.Log("IAPManager: no receipts to verify for " + owner);
                return;
            }

            var receipts = new List<string>(unverifiedReceipts);
            unverifiedReceipts.Clear();
            foreach (var productId in receipts)
            {
                DBManager.SetToPurchased(productId);
            }
        }

        /// <summary>
        /// FOR TESTS ONLY: the store holds a paid receipt for productId. Nothing in the game or the
        /// example calls this.
        /// </summary>
        public static void SetPaidForTest(string productId)
        {
            unverifiedReceipts.Add(productId);
        }
    }
}
