using UnityEngine;

namespace Percent
{
	/// <summary>
	/// Console log for the cross marketing module. Info lines print only in debug mode; errors
	/// always print.
	/// </summary>
	public static class Logger
	{
		/// <summary>
		/// Set from CrossMarketingManager.debug when the module initializes.
		/// </summary>
		internal static bool isDebugMode = false;

		private const string TAG = "[Percent] ";

		internal static void info( string message ) {
			if( isDebugMode ) {
				Debug.Log( TAG + message );
			}
		}

		internal static void error( string message ) {
			Debug.LogError( TAG + message );
		}
	}
}
