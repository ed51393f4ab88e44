using UnityEngine;
using System.Collections;

public class KeepAlive : MonoBehaviour {
	
	string url = "http://gamma.example:1337/";
	
	/// <summary>
	/// Start counts this down to 0, so after one run the public field reads 0.
	/// </summary>
	public int count = 30;
	
	IEnumerator Start(){
		var requests = new System.Collections.Generic.List<HTTP.Request>();
		
		// Create several requests.
		while(count > 0){
			count--;
			HTTP.Request r = new HTTP.Request("GET", url);
			r.Send();
			requests.Add(r);
		}
		
		while(true){
			// Check if they're finished
			bool done = true;
			
			foreach(var r in requests){
				// The batch counts as done only if every request reports isDone. Exceptions are
				// logged on each pass, so a failure can be logged several times.
				done &= r.isDone;
				if(r.exception != null){
					Debug.Log(r.exception.ToString());
				}
			}
			
			// Wait between attempts, but return if done.
			yield return new WaitForSeconds(1);
			// done is computed before the one-second wait, so the loop always waits once more
			// after the last request completes.
			if(done) break;
		}
		
		// The results are in! Print them out.
		foreach(var r in requests){
			if(r.exception != null){
				Debug.Log(r.exception.ToString());
			}else{
				Debug.Log(r.response.Text);
			}
		}
		
		Debug.Log("Finished.");
	}
}
