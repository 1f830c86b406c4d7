using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace Percent
{
	/// <summary>
	/// Downloads the popup's textures: the head title, the sub title, and each entry's image and
	/// icon.
	/// </summary>
	public class TextureLoader : MonoBehaviour
	{
		/// <summary>
		/// Filled only once every download has arrived; ViewManager reads them in showTexture().
		/// imageTextures and iconTextures follow the MarketData order (DATA_* indexes).
		/// </summary>
		internal Texture2D headTitleTexture;
		internal Texture2D subTitleTexture;
		internal Texture2D[] imageTextures;
		internal Texture2D[] iconTextures;

		private UnityAction< bool > onTextureLoadAction;

		/// <summary>
		/// Loads the image textures.
		/// </summary>
		/// <param name="json">The marketing data response, holding the title image urls.</param>
		/// <param name="datas">Entries holding the image and icon urls.</param>
		/// <param name="onLoad">Gets true once all textures arrived, false at the first failure.</param>
		internal void loadImageTexture( Boomlagoon.JSON.JSONObject json, MarketData[] datas, UnityAction< bool > onLoad ) {
			this.onTextureLoadAction = onLoad;
			string headTitleUrl = json.GetString( PercentHttp.RES_PARAM_HEAD_TITLE_IMG_URL );
			string subTitleUrl = json.GetString( PercentHttp.RES_PARAM_SUB_TITLE_IMG_URL );

			StartCoroutine( sendGETTextures( headTitleUrl, subTitleUrl, datas ) );
		}

		/// <summary>
		/// Starts every download at once, then waits for each in turn: the titles, then each
		/// entry's image and icon.
		/// </summary>
		private IEnumerator sendGETTextures( string headTitleUrl, string subTitleUrl, MarketData[] datas ) {
			int count = datas.Length;

			// 0: head title, 1: sub title, then image and icon of each entry.
			string[] urls = new string[ 2 + count * 2 ];
			urls[ 0 ] = headTitleUrl;
			urls[ 1 ] = subTitleUrl;
			for( int i = 0; i < count; i++ ) {
				urls[ 2 + i * 2 ] = datas[ i ].imageUrl;
				urls[ 3 + i * 2 ] = datas[ i ].iconUrl;
			}

			WWW[] wwws = new WWW[ urls.Length ];
			for( int i = 0; i < urls.Length; i++ ) {
				wwws[ i ] = new WWW( urls[ i ] );
			}

			Texture2D[] textures = new Texture2D[ urls.Length ];
			for( int i = 0; i < wwws.Length; i++ ) {
				yield return wwws[ i ];

				if( PercentHttp.isRequestError( wwws[ i ] ) ) {
					Logger.error( "WWW Error: " + wwws[ i ].error );
					Logger.error( "texture request error: " + urls[ i ] );

					disposeAll( wwws );

					if( onTextureLoadAction != null ) {
						onTextureLoadAction( false );
					}
					yield break;
				}

				textures[ i ] = wwws[ i ].texture;
				Logger.info( "texture loaded: " + urls[ i ] );
			}

			disposeAll( wwws );

			headTitleTexture = textures[ 0 ];
			subTitleTexture = textures[ 1 ];
			imageTextures = new Texture2D[ count ];
			iconTextures = new Texture2D[ count ];
			for( int i = 0; i < count; i++ ) {
				imageTextures[ i ] = textures[ 2 + i * 2 ];
				iconTextures[ i ] = textures[ 3 + i * 2 ];
			}

			Logger.info( "texture request result is SUCCESS" );

			if( onTextureLoadAction != null ) {
				onTextureLoadAction( true );
			}
		}

		private void disposeAll( WWW[] wwws ) {
			for( int i = 0; i < wwws.Length; i++ ) {
				wwws[ i ].Dispose();
			}
		}
	}
}
