using System.Collections.Generic;
using UnityEngine;

namespace NorvelixLibrary
{
    /// <summary>
    /// Holds the added states and runs the current one.
    /// </summary>
    public class StateManager : MonoBehaviour
    {
        private readonly List<State> states = new List<State>();
        private State currentState;

        public void AddState(State state)
        {
            states.Add(state);
        }

        /// <summary>
        /// Exits the current state, then enters the new one.
        /// </summary>
        public void ChangeState(State state)
        {
            if (currentState != null)
            {
                currentState.Exit();
            }
            currentState = state;
            currentState.Enter();
        }

        private void Update()
        {
            if (currentState != null)
            {
                currentState.Execute();
            }
        }
    }
}
