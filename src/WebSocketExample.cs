/*
 * Waits one frame, then opens a WebSocket, starts its Dispatcher coroutine, logs incoming text and
 * sends three messages.
 */
using UnityEngine;
using System.Collections;

public class WebSocketExample : MonoBehaviour {
	IEnumerator Start(){
		// wait for continue
		yield return null;
		
		HTTP.WebSocket ws = new HTTP.WebSocket();
		StartCoroutine(ws.Dispatcher());
		Debug.Log(ws);
		ws.Connect("http://socket.example:8080/");
		ws.OnTextMessageRecv += (e)=>{Debug.Log("Reply came from server -> " + e);};
		ws.Send("Hello");
		ws.Send("Hello again!");
		ws.Send("Goodbye");	
	}
}
