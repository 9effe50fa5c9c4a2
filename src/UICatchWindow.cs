/*
 * Declares an empty UIWindow subtype that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICatchWindow : UIWindow
{
}
