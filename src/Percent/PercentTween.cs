using UnityEngine;
using System.Collections;

namespace Percent
{
	/// <summary>
	/// Base of the popup tweens. play() runs onTweenStart, then onTween once a frame while the
	/// progress is below 1, then onTweenEnd.
	/// </summary>
	public abstract class PercentTween : MonoBehaviour
	{
		/// <summary>
		/// Maps the progress (0..1) to the tween's weight (0 = from, 1 = to).
		/// </summary>
		public AnimationCurve animCurve;

		/// <summary>
		/// Length of the tween in seconds (scaled time).
		/// </summary>
		public float duration = 0.5f;

		internal void play() {
			StartCoroutine( runTween() );
		}

		private IEnumerator runTween() {
			float startTime = Time.time;

			onTweenStart( startTime );

			while( getProgress( startTime ) < 1.0f ) {
				onTween( startTime );
				yield return null;
			}

			onTweenEnd( startTime );
		}

		/// <summary>
		/// Elapsed part of the tween, from 0 at startTime to 1 once duration has passed. A duration
		/// of zero or less counts as already finished.
		/// </summary>
		protected float getProgress( float startTime ) {
			if( duration <= 0.0f ) {
				return 1.0f;
			}

			float progress = ( Time.time - startTime ) / duration;

			if( progress < 0.0f ) {
				return 0.0f;
			}

			if( progress > 1.0f ) {
				return 1.0f;
			}

			return progress;
		}

		protected abstract void onTweenStart( float startTime );

		protected abstract void onTween( float startTime );

		protected abstract void onTweenEnd( float startTime );

		/// <summary>
		/// Sets the final state at once, without animating.
		/// </summary>
		internal abstract void toEndFrame();
	}
}
