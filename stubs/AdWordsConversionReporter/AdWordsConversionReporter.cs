// Stand-in for the AdWords conversion-tracking plugin for Unity (global static class), a tracking
// SDK: calls are only logged, nothing is sent.
using UnityEngine;

public static class AdWordsConversionReporter
{
    public static void Init(string conversionId, bool isRepeatable, string accountId, string label, string value)
    {
    }

    public static void reportConversionIOS(string label, string value, bool isRepeatable)
    {
        Debug.Log("AdWordsConversionReporter.reportConversionIOS " + label);
    }

    public static void reportConversionAndroid(string label, string value, bool isRepeatable)
    {
        Debug.Log("AdWordsConversionReporter.reportConversionAndroid " + label);
    }
}
