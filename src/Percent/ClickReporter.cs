using UnityEngine;
using System.Collections;

namespace Percent
{
	/// <summary>
	/// Click reporter for cross marketing
	/// </summary>
	public class ClickReporter : MonoBehaviour
	{
		/// <summary>
		/// Report the specified sendID and clickedGameID.
		/// </summary>
		/// <param name="sendId">Send identifier.</param>
		/// <param name="clickedGameId">Clicked game identifier.</param>
		internal void report( int sendId, int clickedGameId ) {
			// Fire and forget: the response is ignored, and the coroutine stops if this object is
			// destroyed first.
			StartCoroutine( sendGETClick( sendId, clickedGameId ) );
		}

		/// <summary>
		/// Request the specified sendID and clickedGameID.
		/// </summary>
		/// <returns>The GE t click.</returns>
		/// <param name="sendId">Send identifier.</param>
		/// <param name="clickedGameId">Clicked game identifier.</param>
		private IEnumerator sendGETClick( int sendId, int clickedGameId ) {
			// Builds HOST/post_cross_click?os=..&id=<sendId>&country=..&to_id=<clickedGameId> and
			// sends it as a plain WWW GET.
			Parameter param = new Parameter( PercentHttp.POST_REQ_CLICK );
			param.addParamater( PercentHttp.REQ_PARAM_OS,						Util.getPlatform() );
			param.addParamater( PercentHttp.REQ_PARAM_GAME_ID,				sendId );
			param.addParamater( PercentHttp.REQ_PARAM_COUNTRY,				Util.getRegion() );
			param.addParamater( PercentHttp.REQ_PARAM_CLICK_GAME_ID,		clickedGameId );
			
			WWW www = new WWW( PercentHttp.resolve( param.getURL() ) );
			yield return www;

			www.Dispose();
		}
	}
}
