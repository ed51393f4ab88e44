/*
 * Sends one GET to the url field and polls it once per frame, stopping on an exception or the
 * Finished state.
 */
using UnityEngine;
using System.Collections;

public class FetchStream : MonoBehaviour {

	string url = "http://nodes.sample.example:1337/";
		
	IEnumerator Start(){
		HTTP.Request r = new HTTP.Request("GET", url);
		r.Send();
		// The loop never times out.
		while(true){
			if(r.exception != null){
				Debug.Log(r.exception.ToString());
				break;
			}
			if(r.state == HTTP.Request.RequestState.Finished){
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		Debug.Log("Stream has finished");
	}
}
