/*
 * A game-manager state whose Enter loads the scene at build index 2; Execute and Exit do nothing,
 * and stateType is assigned in Start.
 */
using NorvelixLibrary;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace S.GameManager
{
    public class S_GameManager_Store : State
    {
        private void Start()
        {
            stateType = EnumList.STATE_TYPE.GAMEMANAGER_STORE;
        }

        public override void Enter()
        {
            SceneManager.LoadScene(2);
        }

        public override void Execute()
        {
        }

        public override void Exit()
        {
        }

    }
}
