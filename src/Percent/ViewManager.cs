using UnityEngine;

#region LIBRARY
using UnityEngine.UI;
#endregion

namespace Percent
{
	/// <summary>
	/// Puts the loaded textures on the popup and switches the popup and the UI it covers. Sits
	/// under the CrossMarketingManager object, whose TextureLoader it reads.
	/// </summary>
	public class ViewManager : MonoBehaviour
	{
		/// <summary>
		/// Set in the Inspector. The main image shows entry DATA_MAIN's image; the four sub items
		/// show the icons of entries DATA_SUB_FIRST..DATA_SUB_FOURTH.
		/// </summary>
		public RawImage headTitleImage;
		public RawImage subTitleImage;
		public RawImage mainImage;
		public RawImage firstSubImage;
		public RawImage secondSubImage;
		public RawImage thirdSubImage;
		public RawImage fourthSubImage;

		/// <summary>
		/// Root of the popup, inactive until showTexture().
		/// </summary>
		public GameObject popup;

		/// <summary>
		/// Game UI the popup covers: switched off while it shows, back on when it closes.
		/// </summary>
		public GameObject[] nonCrossMarketingUI;

		/// <summary>
		/// Puts the loaded textures on the RawImages, shows the popup and switches off the UI it
		/// covers. Call only after the TextureLoader reported success.
		/// </summary>
		internal void showTexture() {
			TextureLoader textureLoader = GetComponentInParent<TextureLoader>();

			headTitleImage.texture	= textureLoader.headTitleTexture;
			subTitleImage.texture	= textureLoader.subTitleTexture;
			mainImage.texture		= textureLoader.imageTextures[ MarketingDataLoader.DATA_MAIN ];
			firstSubImage.texture	= textureLoader.iconTextures[ MarketingDataLoader.DATA_SUB_FIRST ];
			secondSubImage.texture	= textureLoader.iconTextures[ MarketingDataLoader.DATA_SUB_SECOND ];
			thirdSubImage.texture	= textureLoader.iconTextures[ MarketingDataLoader.DATA_SUB_THIRD ];
			fourthSubImage.texture	= textureLoader.iconTextures[ MarketingDataLoader.DATA_SUB_FOURTH ];

			popup.SetActive( true );
			setNonCrossMarketingUIActive( false );

			Logger.info( "cross marketing popup is shown" );
		}

		/// <summary>
		/// Switches the covered UI back on when the popup closes.
		/// </summary>
		internal void enableNonCrossMarketingUI() {
			setNonCrossMarketingUIActive( true );
		}

		private void setNonCrossMarketingUIActive( bool active ) {
			if( nonCrossMarketingUI == null ) {
				return;
			}

			for( int i = 0; i < nonCrossMarketingUI.Length; i++ ) {
				// Skips entries that are unset or were destroyed with their scene.
				if( nonCrossMarketingUI[ i ] != null ) {
					nonCrossMarketingUI[ i ].SetActive( active );
				}
			}
		}
	}
}
