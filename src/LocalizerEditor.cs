/*
 * Holds a text asset set in the Inspector; Awake does nothing.
 */
using UnityEngine;

public class LocalizerEditor : MonoBehaviour
{
    //文件檔
    public TextAsset gameData;

    void Awake()
    {
    }
}
