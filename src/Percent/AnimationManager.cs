using UnityEngine;

namespace Percent
{
	/// <summary>
	/// Animation manager.
	/// </summary>
	public class AnimationManager : MonoBehaviour
	{
		/// <summary>
		/// Set in the Inspector; the show and hide sets are separate, and each set's tweens start
		/// together in one loop.
		/// </summary>
		public PercentTween[] showTweens;
		public PercentTween[] hideTweens;

		internal void playShowAnimation() {
			for(int i=0; i < showTweens.Length; i++) {
				showTweens[i].play();
			}
		}

		internal void playHideAnimation() {
			for(int i=0; i < hideTweens.Length; i++) {
				hideTweens[i].play();
			}
		}

		/// <summary>
		/// if Animation mode is false, animation state will be jump to last fram
		/// </summary>
		internal void showAnimationToEnd() {
			// Used when FPS is too low: every tween is set to its final state at once.
			for( int i=0; i < showTweens.Length; i++ ) {
				showTweens[i].toEndFrame();
			}
		}

		/// <summary>
		/// if Animation mode is false, animation state will be jump to last fram
		/// </summary>
		internal void hideAnimationToEnd() {
			for( int i=0; i < hideTweens.Length; i++ ) {
				hideTweens[i].toEndFrame();
			}
		}
	}
}
