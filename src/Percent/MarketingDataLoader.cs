/*
 * Fetches cross-marketing data for a game id with a GET request built by Parameter, parses the
 * JSON reply, fills five MarketData slots and reports success or failure through a one-argument
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Percent
{
	/// <summary>
	/// Marketing data parser.
	/// </summary>
	public class MarketingDataLoader : MonoBehaviour
	{
		/// <summary>
		/// Five slots read with the DATA_ constants as indices; Awake allocates them before any
		/// request.
		/// </summary>
		internal MarketData[] marketingDatas;
		/// <summary>
		/// Kept after parsing so callers can read the raw response once the callback reports
		/// success.
		/// </summary>
		internal Boomlagoon.JSON.JSONObject json;
		private UnityAction< bool > onDataLoadAction;

		private int id;

		public static int DATA_MAIN = 0;
		public static int DATA_SUB_FIRST = 1;
		public static int DATA_SUB_SECOND = 2;
		public static int DATA_SUB_THIRD = 3;
        public static int DATA_SUB_FOURTH = 4;

		// PRIVATE_FUNCTION 

		/// <summary>
		/// default initialize.
		/// use to cache.
		/// </summary>
		private void Awake() {
			// The size must cover every DATA_ index, and setMarketingDataFromJson reads exactly
			// this many list entries.
			marketingDatas = new MarketData[ 5 ];
		}

		/// <summary>
		/// Requests the marketing data.
		/// </summary>
		/// <param name="id">Identifier on zenmeRex</param>
		/// <param name="onDataLoadAction">Callback On data load action.</param>
		internal void requestMarketingData( int id, UnityAction< bool > onDataLoadAction ) {
			this.id = id;
			this.onDataLoadAction = onDataLoadAction;
			// The id and callback are stored first because the coroutine reads them after the
			// request returns.
			StartCoroutine( sendGETMarketingData() );
		}

		/// <summary>
		/// Requests the marketing data.
		/// </summary>
		/// <returns>Marketing data</returns>
		private IEnumerator sendGETMarketingData() {
			Parameter param = getRequestParameter();

			WWW www = new WWW( PercentHttp.resolve( param.getURL() ) );
			yield return www;

			// A network error gives false, a reply whose success flag is false gives false, and
			// only a successful reply fills the slots and then gives true.
			if( !PercentHttp.isRequestError( www ) ) {
				json = Boomlagoon.JSON.JSONObject.Parse( www.text );
				
				if( PercentHttp.isRequestSuccess( json ) ) {
					setMarketingDataFromJson();

					if( onDataLoadAction != null ) {
						onDataLoadAction (true);
					}

					Logger.info( "marketing data request result is SUCCESS" );
				} else {
					if( onDataLoadAction != null ) {
						onDataLoadAction( false );
					}
					Logger.error( "marketing data request result is FAIL, See request parameter is valid." );
				}
			} else {
				if( onDataLoadAction != null ) {
					onDataLoadAction( false );
				}
				Logger.error( "WWW Error: " + www.error );
				Logger.error( "request error" );
			}

			// The request is disposed on every path, after the callback has run.
			www.Dispose();
		}

		private Parameter getRequestParameter() {
			Parameter param = new Parameter( PercentHttp.POST_REQ_GET_MARKETING_DATA );
			param.addParamater( PercentHttp.REQ_PARAM_OS,		Util.getPlatform() );
			param.addParamater( PercentHttp.REQ_PARAM_GAME_ID,	id );
			param.addParamater( PercentHttp.REQ_PARAM_COUNTRY,	Util.getRegion() );

			return param;
		}

		private void setMarketingDataFromJson() {
			Boomlagoon.JSON.JSONArray jsonArray = json.GetArray( PercentHttp.RES_PARAM_DATA_LIST );

			for( int i = 0; i < marketingDatas.Length; i++ ) {
				// The game id arrives as a string and is parsed, so a non-numeric value throws;
				// the list needs at least five entries.
				marketingDatas[ i ].gameId   = int.Parse( jsonArray[ i ].Obj.GetString( PercentHttp.RES_PARAM_GAME_ID ) );
				marketingDatas[ i ].storeUrl = 		 	  jsonArray[ i ].Obj.GetString( PercentHttp.RES_PARAM_STORE_URL );
				marketingDatas[ i ].imageUrl = 		 	  jsonArray[ i ].Obj.GetString( PercentHttp.RES_PARAM_IMG_URL );
				marketingDatas[ i ].iconUrl = 		 	  jsonArray[ i ].Obj.GetString( PercentHttp.RES_PARAM_ICON_URL );
			}
		}
	}
}
