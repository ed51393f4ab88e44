/*
 * Builds a form with one text field and one binary field, sends it as a request, then polls once
 * per frame until an exception or Finished.
 */
using UnityEngine;
using System.Collections;

public class WWWFormTest : MonoBehaviour {

	string url = "http://www.sample.example/";

	IEnumerator Start(){
		WWWForm w = new WWWForm();
		w.AddField("hello", "world");
		w.AddBinaryData("file", new byte[]{0x41, 0x41, 0x41, 0x41});
		
		// This constructor takes the url and the form instead of a method string.
		HTTP.Request r = new HTTP.Request(url, w);
		r.Send();
		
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
