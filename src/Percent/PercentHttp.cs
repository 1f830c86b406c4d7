using UnityEngine;

namespace Percent
{
	/// <summary>
		/// request and response point.
		/// </summary>
	public class PercentHttp
	{
		/// <summary>
		/// resolve() appends every request path to this host, so each path starts with '/'.
		/// </summary>
		internal static string HOST = "https://www.crossmarketing.example";
		// request get
		internal static string POST_REQ_GET_MARKETING_DATA = 			"/get_marketing_data";
		// request post
		internal static string POST_REQ_CLICK = 					 	"/post_cross_click";
		// request parameter
		internal static string REQ_PARAM_GAME_ID = 						"id";
		/// <summary>
		/// Query keys sent with both requests. "id" carries the manager's id and "to_id" the
		/// clicked game.
		/// </summary>
		internal static string REQ_PARAM_OS = 							"os";
		internal static string REQ_PARAM_COUNTRY = 						"country";
		internal static string REQ_PARAM_CLICK_GAME_ID = 				"to_id";
		// response parameter
		internal static string RES_PARAM_RESULT = 						"success";
		/// <summary>
		/// Keys read from the JSON response. Each marketDataList item supplies these as strings,
		/// and game_id must be numeric text.
		/// </summary>
		internal static string RES_PARAM_HEAD_TITLE_IMG_URL = 			"headTitle";
		internal static string RES_PARAM_SUB_TITLE_IMG_URL = 			"subTitle";
		internal static string RES_PARAM_DATA_LIST = 					"marketDataList";
		internal static string RES_PARAM_GAME_ID = 					"game_id";
		internal static string RES_PARAM_STORE_URL = 					"store_url";
		internal static string RES_PARAM_IMG_URL = 						"image_url";
		internal static string RES_PARAM_ICON_URL = 					"icon_url";

		/// <summary>
		/// resolve protocol, host only
		/// </summary>
		/// <returns>The protocol host.</returns>
		/// <param name="url">URL.</param>
		internal static string resolve( string url ) {
			return HOST + url;
		}

		/// <summary>
		/// Determines whether this instance is request error the specified www.
		/// </summary>
		/// <returns><c>true</c> if this instance is request error the specified www; otherwise, <c>false</c>.</returns>
		/// <param name="www">Www.</param>
		internal static bool isRequestError( WWW www ) {
			// WWW sets error only when the request failed; null means the body can be parsed.
			if( www.error == null ) {
				return false;
			}
				
			return true;
		}

		/// <summary>
		/// Determines whether this instance is request success the specified json.
		/// </summary>
		/// <returns><c>true</c> if this instance is request success the specified json; otherwise, <c>false</c>.</returns>
		/// <param name="json">Json.</param>
		internal static bool isRequestSuccess( Boomlagoon.JSON.JSONObject json ) {
			// The response's "success" flag decides success, so a delivered response with false
			// still counts as a failure.
			if( json.GetBoolean( RES_PARAM_RESULT ) ) {
				return true;
			}

			return false;
		}
	}
}
