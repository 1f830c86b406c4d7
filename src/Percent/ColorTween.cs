/*
 * Tweens a RawImage's color from fromColor to toColor by overriding the PercentTween hooks;
 * toEndFrame jumps straight to the final color.
 */
using UnityEngine;

#region LIBRARY
using UnityEngine.UI;
#endregion

namespace Percent
{
	public class ColorTween : PercentTween
	{
		private RawImage image;

		public Color fromColor;
		public Color toColor;
		private Color deltaColor;

		void Awake()
		{
			image = GetComponent<RawImage>();
		}
		
		protected override void onTweenStart(float startTime)
		{
			deltaColor = fromColor - toColor;
		}

		protected override void onTween(float startTime)
		{
			// With delta = from − to, a curve value of 0 gives fromColor and 1 gives toColor.
			image.color = fromColor - (deltaColor * animCurve.Evaluate(getProgress(startTime)));
		}
		
		protected override void onTweenEnd(float startTime)
		{
			image.color = toColor;
		}

		internal override void toEndFrame() {
			image.color = toColor;
		}
	}
}
