using UnityEngine;
using UnityEngine.UI;

public class MapScreen_BottomPanel_LifeText : MonoBehaviour 
{
	// Use this for initialization
	private Text text;

	void Start () 
	{
	    text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () 
	{
	    // Rebuilt every frame, so the label follows the life count without any event, e.g. "X 3".
	    text.text = "X " + GameManager.Instance.GetLives();
	}
}
