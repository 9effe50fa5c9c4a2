/*
 * Calls a Java class through Unity's Android interop. Awake binds the class and calls its
 * connection test, and SubmitMissionComplete passes the two keys, a debug flag and this
 * component's type name. ConnectSuccess and ConnectFailure only log what they receive.
 */
using UnityEngine;

public class FreeMyCard_SDK_Plugin : MonoBehaviour
{

    private AndroidJavaClass FreeMyCardSDKClass;
    public bool showDebugger = true;
    public string MissionKey = string.Empty;
    public string SecurityKey = string.Empty;

    void Awake()
    {
        FreeMyCardSDKClass = new AndroidJavaClass("com.freemycard.FreeMyCard_Unity");
        TestConnection();
    }

    public void ConnectSuccess(string message)
    {
        Debug.Log("HELLO UNITY SUCCESS!! " + message);
    }

    public void ConnectFailure(string message)
    {
        Debug.Log("HELLO UNITY FAIL!! " + message);
    }

    public void TestConnection()
    {
        Debug.Log("FreeMyCard_SDK_Plugin TestConnection");
        FreeMyCardSDKClass.CallStatic("testConnection");
    }

    public void SubmitMissionComplete()
    {
		// The flag goes to Java as the string "true" or "false", not a bool.
		var _showDebugger = showDebugger ? "true" : "false";

        FreeMyCardSDKClass.CallStatic("Unity_Connect_To_FreeMyCard", MissionKey, SecurityKey, _showDebugger, this.GetType().ToString());
    }
}
