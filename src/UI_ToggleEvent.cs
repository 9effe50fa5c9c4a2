/*
 * Turns a Toggle's value changes into events set in the Inspector: isOnEvent or isOffEvent
 * depending on the new value, then afterToggleEvent in both cases. The listener is added in Start
 * and removed in OnDestroy, so value changes made before Start raise none of these events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Toggle))]
public class UI_ToggleEvent : MonoBehaviour
{
    Toggle toggle;
    [SerializeField]
    UnityEvent isOnEvent;
    [SerializeField]
    UnityEvent isOffEvent;
    [SerializeField]
    UnityEvent afterToggleEvent;

    void Awake()
    {
        toggle = GetComponent<Toggle>();
    }

    // Use this for initialization
    void Start()
    {
        toggle.onValueChanged.AddListener(OnValueChange);
    }

    //event bubble up to OnValueChange
    void OnValueChange(bool isOn)
    {
        if (isOn)
        {
            isOnEvent.Invoke();
        }
        else
        {
            isOffEvent.Invoke();
        }

        afterToggleEvent.Invoke();
    }

    void OnDestroy()
    {
        if (toggle != null)
        {
            toggle.onValueChanged.RemoveListener(OnValueChange);
        }
    }
}
