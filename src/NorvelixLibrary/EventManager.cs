using System.Collections.Generic;
using UnityEngine;

namespace NorvelixLibrary
{
    public delegate void OnEventHandler(EnumList.EVENT_TYPE eventType, Component sender, object param = null);

    /// <summary>
    /// Event hub: listeners register per event type and are called in the order they were added.
    /// </summary>
    public class EventManager : MonoBehaviour
    {
        private readonly Dictionary<EnumList.EVENT_TYPE, List<OnEventHandler>> listeners = new Dictionary<EnumList.EVENT_TYPE, List<OnEventHandler>>();

        public void AddListener(EnumList.EVENT_TYPE eventType, OnEventHandler listener)
        {
            List<OnEventHandler> list;
            if (!listeners.TryGetValue(eventType, out list))
            {
                list = new List<OnEventHandler>();
                listeners.Add(eventType, list);
            }
            list.Add(listener);
        }

        /// <summary>
        /// Calls a copy of the list, so handlers may add or remove listeners. A listener whose object
        /// has been destroyed is dropped instead of called.
        /// </summary>
        public void PostNotification(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
        {
            List<OnEventHandler> list;
            if (!listeners.TryGetValue(eventType, out list))
            {
                return;
            }
            foreach (OnEventHandler listener in list.ToArray())
            {
                if (listener.Target is Object && (Object)listener.Target == null)
                {
                    list.Remove(listener);
                    continue;
                }
                listener(eventType, sender, param);
            }
        }

        /// <summary>
        /// Removes the listeners of every event type but keep.
        /// </summary>
        public void RemoveAllExceptEvent(EnumList.EVENT_TYPE keep)
        {
            List<EnumList.EVENT_TYPE> types = new List<EnumList.EVENT_TYPE>(listeners.Keys);
            foreach (EnumList.EVENT_TYPE eventType in types)
            {
                if (eventType != keep)
                {
                    listeners.Remove(eventType);
                }
            }
        }
    }
}
