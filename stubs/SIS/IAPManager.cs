// Stand-in for IAPManager of Simple IAP System (Asset Store package, namespace SIS), as customised by
// the game. The store it talks to answers unpaid: no purchase is ever made or owned, so receipt
// verification finds none. Only a test may mark a product paid, through SetPaidForTest; the store
// issues its receipt as paid, and the receipt is then verified with the billing server (serverUrl)
// in the game's session, which asks the store (IsPaid) and credits the pack to the signed-in player.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace SIS
{
    public class IAPManager : MonoBehaviour
    {
        static IAPManager instance;

        // Receipts the store issued as paid, by receipt id: their product ids; only SetPaidForTest adds.
        static Dictionary<string, string> paidReceipts = new Dictionary<string, string>();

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
            foreach (var receipt in receipts)
            {
                StartCoroutine(Verify(receipt, null));
            }
        }

        /// <summary>
        /// Buys a product in the store: unpaid (done(false)) unless the store holds a paid receipt
        /// for it, which is then verified with the billing server and done gets the result.
        /// </summary>
        public void PurchaseProduct(string productId, Action<bool> done)
        {
            string receipt = unverifiedReceipts.Find(r => paidReceipts[r] == productId);
            if (receipt == null)
            {
                Debug.Log("IAPManager: purchase of " + productId + " not paid");
                done(false);
                return;
            }
            unverifiedReceipts.Remove(receipt);
            StartCoroutine(Verify(receipt, done));
        }

        IEnumerator Verify(string receipt, Action<bool> done)
        {
            string productId = paidReceipts[receipt];
            var form = new WWWForm();
            form.AddField("owner", DBManager.mReceiptOwner);
            form.AddField("productid", productId);
            form.AddField("receipt", receipt);
            using (var www = UnityWebRequest.Post(serverUrl + "billing/verify", form))
            {
                // The game's session cookie (NetworkHandler.CookieStr); the game's scripts are
                // another assembly here, so it is read by name.
                var session = (string)Type.GetType("NetworkHandler, Game")?.GetField("CookieStr")?.GetValue(null);
                if (!string.IsNullOrEmpty(session))
                {
                    www.SetRequestHeader("Cookie", session);
                }
                yield return www.SendWebRequest();
                bool verified = !www.isNetworkError && !www.isHttpError && (int)JObject.Parse(www.downloadHandler.text)["result"] == 1;
                if (verified)
                {
                    DBManager.SetToPurchased(productId);
                }
                if (done != null)
                {
                    done(verified);
                }
            }
        }

        /// <summary>
        /// The store's answer to the billing server: whether it issued the receipt as paid for the product.
        /// </summary>
        public static bool IsPaid(string receipt, string productId)
        {
            string paid;
            return receipt != null && paidReceipts.TryGetValue(receipt, out paid) && paid == productId;
        }

        /// <summary>
        /// FOR TESTS ONLY: the store holds a paid receipt for productId, whose id is returned. Nothing
        /// in the game or the example calls this.
        /// </summary>
        public static string SetPaidForTest(string productId)
        {
            string receipt = Guid.NewGuid().ToString("N");
            paidReceipts[receipt] = productId;
            unverifiedReceipts.Add(receipt);
            return receipt;
        }
    }
}
