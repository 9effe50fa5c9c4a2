/*
 * Empty Unity PropertyAttribute marker that holds no fields or behavior.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {

}
