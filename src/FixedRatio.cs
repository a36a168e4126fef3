using UnityEngine;

public class FixedRatio : MonoBehaviour 
{
	public float referenceWidth;    // reference width in pixels
	public float referenceHeight;   // reference height in pixels
	
	/// <summary>
	/// Example: with a 16:9 reference on a 4:3 screen, scaleheight is 0.75, giving bars above and
	/// below.
	/// </summary>
	void Start()
	{
		float targetaspect = referenceWidth / referenceHeight;          // target aspect ratio from the reference size
		float windowaspect = (float)Screen.width / (float)Screen.height;// current aspect ratio of the screen
		float scaleheight = windowaspect / targetaspect;                // obtained scale height by dividing current aspect ratio by target aspect ratio
		Camera camera = GetComponent<Camera>();                         // obtain component of this camera
	
		// The viewport rect stays centred, so the leftover margin is split equally on both sides.
		if (scaleheight < 1.0f)                                         // if scaled height is less than current height, add letterbox
		{  
		    Rect rect = camera.rect;
		    rect.width = 1.0f;
		    rect.height = scaleheight;
		    rect.x = 0;
		    rect.y = (1.0f - scaleheight) / 2.0f;
		    camera.rect = rect; 
		}
		else                                                        // add pillarbox
		{ 
		    // Example: with scaleheight 1.25, the width is 0.8 and x is 0.1.
		    float scalewidth = 1.0f / scaleheight;
		    Rect rect = camera.rect;
		    rect.width = scalewidth;
		    rect.height = 1.0f;
		    rect.x = (1.0f - scalewidth) / 2.0f;
		    rect.y = 0;
		    camera.rect = rect;
		}
	}
}
