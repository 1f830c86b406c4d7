/*
 * Requests the popup at scene start unless it has already shown.
 */
using UnityEngine;

public class TestCaller : MonoBehaviour
{
	void Start() {
		if( !Percent.CrossMarketingManager.DidShowed ) {
			Percent.CrossMarketingManager.Instance.show();
		}
	}
}
