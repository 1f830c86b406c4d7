/*
 * Gives the EventManager base class a static Instance, kept by the first copy to wake; later
 * copies remove their own component.
 */
using NorvelixLibrary;
using UnityEngine;

public class M_EventManager : EventManager
{
    private static M_EventManager instance;
    public static M_EventManager Instance { get => instance; set { } }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(this);
        }
    }
}
