/*
 * Once per second, shows in a text field whether internet reachability has been verified.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectionTester : MonoBehaviour {

	public Text txt;
	
	void Start () {
		InvokeRepeating("Upd", 0f, 1.0f);
	}

	private void Upd()
	{
		bool isConnected = 
			InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;
		txt.text = string.Empty + isConnected;
	}
}
