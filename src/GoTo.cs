/*
 * Loads targetScene on Start when goOnStart is set, either directly or asynchronously with scene
 * activation held for loadSec seconds.
 */
using UnityEngine;
using System.Collections;

public class GoTo : MonoBehaviour {
	
	public string targetScene;

	public bool goOnStart = true;

	public bool isAsync;

	public float loadSec;

	private AsyncOperation async;

	void Start(){
		if(goOnStart){
			if(isAsync){
				StartCoroutine(loadSceneAsync());
			}else{
				Application.LoadLevel(targetScene);
			}
		}
	}

	private IEnumerator loadSceneAsync(){
		async = Application.LoadLevelAsync(targetScene);
		// Held back so the new scene cannot switch in before the wait ends; a loadSec of exactly
		// zero releases it at once.
		async.allowSceneActivation = false;
		if(!loadSec.Equals(0f)){
			yield return new WaitForSeconds(loadSec);

			async.allowSceneActivation = true;
	
		}else{
			async.allowSceneActivation = true;
		}




	}
}
