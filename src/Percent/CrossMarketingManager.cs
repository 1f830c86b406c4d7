using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using Unity.Lang;

namespace Percent
{
	/// <summary>
	/// Cross marketing manager.
	/// 
	/// ### Cross Markting Logic###
	/// 1. At first, Cross marketing module load datas. If show() was called before loading is done, it will pop up once the data is ready.
	/// 2. Cross marketing should be show after game retension over setting.
	/// 3. When FPS is below the required FPS, the show animation jumps to its last frame.
	/// 4. Cross marketing animation need at least 50 FPS
	/// </summary>
	public class CrossMarketingManager : MonoBehaviour
	{
		#region MEMBER_VARIABLE
		// member - singleton instance
		private static CrossMarketingManager instance = null;

		// member - matketing item system code
		// You should request to zenmeRex about setting 'id'. It must be different per different game.
		private int id = 80111779;

		[Tooltip ("enable info log")] // set pn/off console log
	    #pragma warning disable 414
		[Space(10, order=3)][Space(-10, order=1)][Header("I I I %", order=0)]
		[Header("Cross Marketing v1.0.4", order=2)]
		public bool debug = true;

        #pragma warning restore 414

		// inner - process logic varible
		private int levelOfCallShow = -1;
		/// <summary>
		/// currentLevel starts at -2 and levelOfCallShow at -1, so a show() made before any scene
		/// load records -2. That still counts as a pending call and matches the current level when
		/// textures arrive.
		/// </summary>
		private int currentLevel = -2;
		/// <summary>
		/// Overwritten with Application.targetFrameRate just before 60 is forced; OnDestroy writes
		/// it back once the popup has shown while animationMode is true.
		/// </summary>
		private int cacheFrameRate = 60; // default framerate

		/// <summary>
		/// Set false only by the low-FPS path. After that, the hide tweens also jump to their end
		/// and OnDestroy leaves targetFrameRate alone.
		/// </summary>
		private bool animationMode = true; // check mode that is animation show. it could be false when device performance.

		// inner - process result variable
		private static bool didShowed;
		[HideInInspector]
		public bool isShowing = false;
	    private bool isTextureLoad = false;
		
		// sub manager
		private AnimationManager animManager;
		private MarketingDataLoader marketingDataLoader;
		private TextureLoader textureLoader;
		private ClickReporter clickReporter;
		private ViewManager viewManager;

		// const 
		private const int VALUE_ANIMATION_REQUIRED_FPS = 50;
        /// <summary>
        /// Countdown start for the launch gate. With 2, the first launch lowers it to 1 and the
        /// second to 0, so show() first passes on the second launch.
        /// </summary>
        private const int VALUE_SHOW_POPUP_AFTER_RETENSION = 2;

        /// <summary>
        /// PlayerPrefs key for the countdown; deleting it restarts the count at
        /// VALUE_SHOW_POPUP_AFTER_RETENSION.
        /// </summary>
        private const string PREF_SHOW_POPUP_AFTER_RETENSION = "ShowAfterRetension";
		#endregion

		#region PUBLIC_FUNTION
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static CrossMarketingManager Instance
		{
			// Prefers a manager already in the scene, otherwise creates a GameObject for it under a
			// new parent, which initialize keeps and hideAndDestroy removes. Awake runs during
			// AddComponent, so loading starts at once.
			get
			{
				if( instance == null){
					CrossMarketingManager found = FindObjectOfType(typeof(CrossMarketingManager)) as CrossMarketingManager;
					
					if (found != null){
						instance = found;
					}
					
					if (instance == null){
						GameObject singletonObject = new GameObject();
						singletonObject.name = "@PercentCrossMarketing";
						singletonObject.transform.parent = new GameObject().transform;
						instance = singletonObject.AddComponent(typeof(CrossMarketingManager)) as CrossMarketingManager;
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Percent.CrossMarketingManager"/> did showed.
		/// </summary>
		/// <value><c>true</c> if did showed; otherwise, <c>false</c>.</value>
		public static bool DidShowed
		{
			get
			{
				return didShowed;
			}
		}

		/// <summary>
		/// Cross Marketing UI Show.
		/// </summary>
        public void show() {
            // The launch gate is checked before the call is recorded, so a show() made too early
            // is never replayed after loading.
            if( !isRetensionEnoughToShow() ) {
                return;
            }

			// Recorded even when textures are not ready; onTextureLoad replays show() only if the
			// scene index is still the same.
			levelOfCallShow = currentLevel;

			// Until textures load, the call only records the scene; didShowed and onShow change
			// only when the popup is really displayed.
			if(isTextureLoad) {
	  	        viewManager.showTexture();

                playShowAnimation();
                
		        didShowed = true;
                isShowing = true;

		        if(onShow != null) {
		            onShow();
		        }
			}
		}

        private bool isRetensionEnoughToShow() {
            // Zero or below means enough launches have passed.
            if( getwillShowAfterRetensionPref() <= 0 ) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the pref with the starting count when absent, so a first run reads 2.
        /// </summary>
        private int getwillShowAfterRetensionPref() {
            if( !PlayerPrefs.HasKey( PREF_SHOW_POPUP_AFTER_RETENSION ) ) {
                PlayerPrefs.SetInt( PREF_SHOW_POPUP_AFTER_RETENSION, VALUE_SHOW_POPUP_AFTER_RETENSION );
            }
            return PlayerPrefs.GetInt( PREF_SHOW_POPUP_AFTER_RETENSION );
        }

		/// <summary>
		/// show animation
		/// if device could not show animation, animation will be jump to show completed animation
		/// </summary>
		private void playShowAnimation() {
			// A last frame of 0.02 s gives 50, just enough for the animated path.
			float fps = 1.0f/Time.deltaTime;

			if( fps >= VALUE_ANIMATION_REQUIRED_FPS ) { // default - show animation
				// Saved so OnDestroy can restore the game's rate after 60 is forced for the
				// tweens.
				cacheFrameRate = Application.targetFrameRate;
				Application.targetFrameRate = 60;
				animManager.playShowAnimation();
			} else {
				// Remembered so the hide path and OnDestroy match the skipped show.
				animationMode = false;
				animManager.showAnimationToEnd();

				Logger.info("Showing animation is skip cause of low FPS");
			}
		}

		/// <summary>
		/// Cross Marketing UI Hide and Destroy
		/// </summary>
        public void hideAndDestroy() {
			// Hide tweens, onClose and UI restore run only if the popup was displayed. Destruction
			// is scheduled either way, including after a load failure.
			if( isShowing ) {
				if( animationMode ) {
					animManager.playHideAnimation();
				} else {
					animManager.hideAnimationToEnd();
				}

				if(onClose != null) {
					onClose();
				}

				viewManager.enableNonCrossMarketingUI();
			}
			// Destroys the parent after 2 seconds, leaving time for the hide tweens. The parent is
			// the object kept alive across scenes.
			Destroy ( transform.parent.gameObject, 2 );
		}
		
		/// <summary>
		/// On the clicked item0.
		/// </summary>
        public void onMainImageClick() {
			// Each click handler reads one of the five loaded entries by DATA_* index, in the
			// order the server listed them.
			goMarket( marketingDataLoader.marketingDatas[MarketingDataLoader.DATA_MAIN].storeUrl );
			clickReporter.report( id, marketingDataLoader.marketingDatas[MarketingDataLoader.DATA_MAIN].gameId );
		}
		
		/// <summary>
		/// On the clicked item1.
		/// </summary>
        public void onFirstSubImageClick() {
			goMarket( marketingDataLoader.marketingDatas[MarketingDataLoader.DATA_SUB_FIRST].storeUrl );
			clickReporter.report( id, marketingDataLoader.marketingDatas[MarketingDataLoader.DATA_SUB_FIRST].gameId );
		}
		
		/// <summary>
		/// On the clicked item2.
		/// </summary>
        public void onSecondSubImageClick() {
			goMarket( marketingDataLoader.marketingDatas[MarketingDataLoader.DATA_SUB_SECOND].storeUrl );
			clickReporter.report( id, marketingDataLoader.marketingDatas[MarketingDataLoader.DATA_SUB_SECOND].gameId );
		}
		
		/// <summary>
		/// On the clicked item3.
		/// </summary>
        public void onThirdSubImageClick() {
			goMarket( marketingDataLoader.marketingDatas[MarketingDataLoader.DATA_SUB_THIRD].storeUrl );
			clickReporter.report( id, marketingDataLoader.marketingDatas[MarketingDataLoader.DATA_SUB_THIRD].gameId );
		}

        public void onFourthSubImageClick() {
            goMarket( marketingDataLoader.marketingDatas[MarketingDataLoader.DATA_SUB_FOURTH].storeUrl );
            clickReporter.report( id, marketingDataLoader.marketingDatas[MarketingDataLoader.DATA_SUB_FOURTH].gameId );
        }
		private void goMarket( string marketUrl ) {
			Unity.Lang.Utils.isC4NOP( marketUrl );
		}
		#endregion

		#region PRIVATE_FUNCTION
		// Use this for initialization
		private void Awake()
		{
			// Loading starts in Awake so data and textures may be ready before show() is called;
			// an id of -1 disables the module.
			if(didCrossMarketingIDSet()) {
				initialize();
				marketingDataLoader.requestMarketingData( id, onMarketingDataLoad );
			} else {
                Logger.error( "Need to set cross marketing ID!!" );
			}
		}

		private bool didCrossMarketingIDSet() {
			if(id.Equals(-1 )) {
				return false;
			} 

			return true;
		}

		private void initialize() {
            if( instance == null ) {
                instance = this;
			}
			Logger.isDebugMode = debug; // set in/off console log
            // Keeps the whole popup hierarchy across scene loads, so the manager must sit under a
            // parent object.
            DontDestroyOnLoad(transform.parent.gameObject);

			animManager 			= GetComponentInChildren<AnimationManager>();
			// The loaders and reporter are added at runtime, while the animation and view managers
			// must already exist as children.
			marketingDataLoader 	= gameObject.AddComponent<MarketingDataLoader>();
			textureLoader 		= gameObject.AddComponent<TextureLoader>();
			clickReporter 		= gameObject.AddComponent<ClickReporter>();
			viewManager		 	= GetComponentInChildren<ViewManager>();

            // Counts this launch once per Awake while the countdown is above zero, e.g. 2 becomes
            // 1 and then 0.
            if( !isRetensionEnoughToShow() ) {
                decreaseShowAfterRetensionPref();
            }

			Logger.info ( "initialize.." );
        }

        private void decreaseShowAfterRetensionPref() {
            if( !PlayerPrefs.HasKey( PREF_SHOW_POPUP_AFTER_RETENSION ) ) {
                PlayerPrefs.SetInt( PREF_SHOW_POPUP_AFTER_RETENSION, VALUE_SHOW_POPUP_AFTER_RETENSION );
            }

            int decreasePref = PlayerPrefs.GetInt(PREF_SHOW_POPUP_AFTER_RETENSION) - 1;
            Logger.info("Cross marketing pop up will be showed after " + decreasePref + " retension.");
            PlayerPrefs.SetInt( PREF_SHOW_POPUP_AFTER_RETENSION, decreasePref );
        }

        /// <summary>
        /// A failure at either loading stage raises onLoadDataFail and tears the module down;
        /// success chains into the texture load.
        /// </summary>
        internal void onMarketingDataLoad( bool isSuccess ) {
            if( isSuccess ) {
				textureLoader.loadImageTexture ( marketingDataLoader.json, marketingDataLoader.marketingDatas, onTextureLoad );
			} else {
                if( onLoadDataFail != null ) {
                    onLoadDataFail();
                }

                Logger.error( "Could NOT Load Marketing Data. Auto destory module." );
				hideAndDestroy();
			}
		}

        internal void onTextureLoad( bool isSuccess ) {
            if(isSuccess) {
                isTextureLoad = true;

                if(onLoadDataSuccess != null) {
                    onLoadDataSuccess();
                }
                
                // Replays a show() that arrived before loading finished, but only in the scene
                // where it was called.
                if( didCalledShow() && isCurrentSceneSameWithCallingShowScene() ) {
					show();
				}
			} else {
                if( onLoadDataFail != null ) {
                    onLoadDataFail();
                }

                Logger.error( "Load all texture fail. Auto destory module." );
				hideAndDestroy();
			}
		}

		private bool didCalledShow() {
			if( levelOfCallShow.Equals( -1 ) ) {
				return false;
			}

			return true;
		}

		private bool isCurrentSceneSameWithCallingShowScene() {
			if(levelOfCallShow.Equals(currentLevel)) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Tracks the loaded scene's index so a pending show is not replayed in a different scene.
		/// </summary>
		private void OnLevelWasLoaded( int level ) {
			currentLevel = level;
		}

		void OnDestroy() {
			// Only an animated show saved a frame rate to restore.
			if(animationMode && isShowing) {
				Application.targetFrameRate = cacheFrameRate;
			}

			if( onDestroy != null ) {
                onDestroy();
			}
		}

		#endregion

		#region APIEVENTSET
		/// <summary>
		/// animation show callback.
		/// </summary>
		[HideInInspector]
		public UnityAction onShow;

		/// <summary>
		/// animation hide callback.
		/// </summary>
		[HideInInspector]
		public UnityAction onClose;

		/// <summary>
		/// On Destroy callback.
		/// </summary>
		[HideInInspector]
		public UnityAction onDestroy;

		/// <summary>
		/// On marked load data success
		/// </summary>
		[HideInInspector]
		public UnityAction onLoadDataSuccess;

		/// <summary>
		/// On marked load data fail
		/// </summary>
		[HideInInspector]
		public UnityAction onLoadDataFail;

		#endregion
	} // CrossMarketingCtrl
} // Percent
