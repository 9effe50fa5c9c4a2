// Stand-in for IAPManager of Simple IAP System (Asset Store package, namespace SIS), as customised by
// the game. The store it talks to answers unpaid: no purchase is ever made or owned, so receipt
// verification finds none. Only a test may mark a product paid, through SetPaidForTest; its receipt
// is then verified with the billing server (serverUrl), which credits the pack to the owner.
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
                StartCoroutine(Verify(productId, null));
            }
        }

        /// <summary>
        /// Buys a product in the store: unpaid (done(false)) unless the store holds a paid receipt
        /// for it, which is then verified with the billing server and done gets the result.
        /// </summary>
        public void PurchaseProduct(string productId, Action<bool> done)
        {
            if (!unverifiedReceipts.Remove(productId))
            {
                Debug.Log("IAPManager: purchase of " + productId + " not paid");
                done(false);
                return;
            }
            StartCoroutine(Verify(productId, done));
        }

        IEnumerator Verify(string productId, Action<bool> done)
        {
            var form = new WWWForm();
            form.AddField("owner", DBManager.mReceiptOwner);
            form.AddField("productid", productId);
            using (var www = UnityWebRequest.Post(serverUrl + "billing/verify", form))
            {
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
        /// FOR TESTS ONLY: the store holds a paid receipt for productId. Nothing in the game or the
        /// example calls this.
        /// </summary>
        public static void SetPaidForTest(string productId)
        {
            unverifiedReceipts.Add(productId);
        }
    }
}
