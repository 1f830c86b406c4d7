using UnityEngine;

namespace NorvelixLibrary
{
    /// <summary>
    /// One state of a StateManager: Enter when it becomes current, Execute every frame, Exit when left.
    /// </summary>
    public abstract class State : MonoBehaviour
    {
        public EnumList.STATE_TYPE stateType;

        public abstract void Enter();

        public abstract void Execute();

        public abstract void Exit();
    }
}
