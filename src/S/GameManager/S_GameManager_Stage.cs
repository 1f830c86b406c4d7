/*
 * A game-manager state whose Enter loads the scene at build index 1; Execute and Exit do nothing,
 * and stateType is assigned in Start.
 */
using NorvelixLibrary;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace S.GameManager
{
    public class S_GameManager_Stage : State
    {
        private void Start()
        {
            stateType = EnumList.STATE_TYPE.GAMEMANAGER_STAGE;
        }

        public override void Enter()
        {
            SceneManager.LoadScene(1);
        }

        public override void Execute()
        {
        }

        public override void Exit()
        {
        }

    }
}
