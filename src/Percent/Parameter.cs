using UnityEngine;

namespace Percent
{
	/// <summary>
	/// Builds a query string by appending. Values go in unescaped, so they must already be
	/// query-safe.
	/// </summary>
	public class Parameter : MonoBehaviour
	{
		private string url;
		private bool isFirstParameter = true;

		internal Parameter(string prefix) {
			url = prefix;
		}

		/// <summary>
		/// Adds the paramater string
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="paramValue">Parameter value.</param>
		internal void addParamater(string key, string paramValue) {
			
			// The first pair gets '?' and later ones '&'; for example, "/x" plus a=1 and b=2 gives
			// "/x?a=1&b=2".
			if( isFirstParameter ) {
				url += "?" + key + "=" + paramValue;
				isFirstParameter = false;
			} else {
				url += "&" + key + "=" + paramValue;
			}
		}

		/// <summary>
		/// Adds the paramater int
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="paramValue">Parameter value.</param>
		internal void addParamater(string key, int paramValue) {
			addParamater( key, paramValue.ToString() );
		}

		/// <summary>
		/// Gets the UR.
		/// </summary>
		/// <returns>The UR.</returns>
		internal string getURL() {
			return url;
		}
	}
}
