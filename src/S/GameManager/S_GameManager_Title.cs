/*
 * A game-manager state whose Enter loads the scene numbered by EnumList.SCENE_NUMBER.TITLE;
 * Execute and Exit do nothing, and stateType is assigned in Start.
 */
using NorvelixLibrary;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace S.GameManager
{
    public class S_GameManager_Title : State
    {
        private void Start()
        {
            stateType = EnumList.STATE_TYPE.GAMEMANAGER_TITLE;
        }

        public override void Enter()
        {
            SceneManager.LoadScene((int)EnumList.SCENE_NUMBER.TITLE);
        }

        public override void Execute()
        {
        }

        public override void Exit()
        {
        }

    }
}
