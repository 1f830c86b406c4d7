using UnityEngine;

namespace NorvelixLibrary
{
    /// <summary>
    /// A component that takes events from the hub through OnEvent.
    /// </summary>
    public interface IEventListener
    {
        void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null);
    }
}
