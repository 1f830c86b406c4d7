/*
 * Holds the identifiers managers share: event types that key EventManager's listener lists,
 * game-manager states and scene numbers. Values are implicit except TITLE, so each member's number
 * is its position. Inserting a member moves the numbers of all members after it.
 */
namespace NorvelixLibrary
{
    /// <summary>
    /// Event, state and scene identifiers shared by every manager.
    /// </summary>
    public class EnumList
    {
        /// <summary>
        /// Each member keys one listener list in EventManager. RemoveAllExceptEvent drops every
        /// list but the one named.
        /// </summary>
        public enum EVENT_TYPE
        {
            /// <summary>
            /// First member, value 0.
            /// </summary>
            INIT_EVENT_LISTENER_IN_MANAGER,
            INIT_GAME,
            INIT_GAME_IN_GAME_SCENE,
            CHANGE_SCENE,

            USER_LOAD,
            USER_SAVE,
            SAVE_DATA,
            UPDATE_HAVE_DATA,
            UPDATE_IS_BGM_MUTE,
            UPDATE_IS_EFFECT_MUTE,
            UPDATE_BEST_SCORE,
            UPDATE_SEEN_ADS,
            BUY_NO_ADS,
            UPDATE_TITLE_COUNT,
            UPDATE_BALL_POS_LIST,
            UPDATE_PLAYER_BALL_POS,
            UPDATE_NOW_BALL_COUNT,
            UPDATE_NOW_SCORE,
            UPDATE_BALL_COLLOECTION,
            INIT_BALL_COLLECTION,
            UPDATE_VISIT_COUNT,

            INIT_UI_TITLE,
            INIT_UI_IN_GAME,
            NO_ADS_BUTTON_INACTIVE,
            BUY_LOADING_PANEL_CONTROL,
            GAME_CONTROL_PANEL_CONTROL,
            GAME_OVER,
            GAME_OVER_UI,
            ADD_SCORE,
            GAIN_BALL,
            GAIN_BALL_EFFECT,
            INIT_BALL_COUNT,
            VIDEO_REWARD,

            CHANGE_CAMERA_TRANSFORM,
            CHANGE_CAMERA_TRANSFORM_SAVE_DATA,
            CAMERA_SHAKE,
            CAMERA_SHAKE_PLAYER_BALL,

            BALL_COLLIDER_CONTROL,
            HOLE_COLLIDER_CONTROL,
            GUIDE_TRIGGER_CONTROL,
            HIT_BALL_TURN,
            INIT_BALLS_POS,
            BALL_PARTICLE,
            BALL_PARTICLE_UI
        }

        public enum STATE_TYPE
        {
            GAMEMANAGER_TITLE,
            GAMEMANAGER_STAGE,
            GAMEMANAGER_STORE
        }

        public enum SCENE_NUMBER
        {
            /// <summary>
            /// Matches the 0 that Host.Start passes to LoadFirstScene, which is the index of the
            /// Title scene registered first.
            /// </summary>
            TITLE = 0
        }
    }
}
