using UnityEngine;

/// <summary>
/// Script controlling the functionality of the main camera.
/// Camera will smoothly follow a transform called "Target".
/// Camera will follow the player around and will lead the character a bit on 
/// longer runs.
/// </summary>
public class CameraController : MonoBehaviour 
{
	/// <summary>
	/// The amount of shake recieved by the camera when the character
	/// performs a ground pound.
	/// </summary>
	public float shakeMagnitude;

	/// <summary>
	/// The amount of distance added and subtracted from the x axis based on
	/// which direction the player is facing.
	/// </summary>
	public float			offsetX;

	/// <summary>
	/// The amount of distance added and subtracted from the y axis based on
	/// which direction the player is facing.
	/// </summary>
	public float			offsetY;

	/// <summary>
	/// The bounds of the camera, and if it should use the bounds at all.
	/// </summary>
	public bool 			limitCamera;

	/// <summary>
	/// Temporary viewing of the camera bounds
	/// </summary>
	public bool				displayBounds;

	private Transform 	transform;
	private Camera 		camera;

	/// <summary>
	/// The position of the target the camera is focusing on at
	/// the current time.
	/// </summary>
	private Transform		target;				
	
	/// <summary>
	/// The amount of time it takes for the camera to reach
	/// from one point to another.
	/// </summary>
	public float			dampTime = 0.15f;	
	
	private bool			facingRight;

	private float			left;
	private float			right;
	private float			top;
	private float			bottom;

	private Vector3			shakeVector = Vector3.zero;
	private Vector3			velocity = Vector3.zero;


	/// <summary>
	/// Get and store a reference to the transform and camera.
	/// Additionally determine the default target, the player.
	/// </summary>
	void Awake()
	{
		camera = this.GetComponent<Camera>();
		transform = this.GetComponent<Transform>();
		target = GameObject.Find("player").GetComponent<Transform>();
		
		transform.position = new Vector3 (
			target.position.x + offsetX,
			target.position.y + offsetY,
			transform.position.z);
	}


	/// <summary>
	/// Store the camera bounds by retrieving any object with a tag of
	/// "Background_Back_Child".
	/// 
	/// Performing this on "Start()" instead of "Awake()" because the gameManager
	/// needs to initially destroy any child border objects before they can be
	/// retrieved.
	/// </summary>
	void Start()
	{
		//If there are no borders, do not limit the camera.
		GameObject[] borders = GameObject.FindGameObjectsWithTag("Background_Back_Child");
		if(borders.Length == 0)
		{
			limitCamera = false;
		}
		else
		{
			// Top and bottom come only from the first border found, while left and right are
			// widened over all of them.
			SpriteRenderer borderRenderer = borders[0].GetComponent<SpriteRenderer>();
			top = borderRenderer.bounds.max.y;
			bottom = borderRenderer.bounds.min.y;
			right = borderRenderer.bounds.max.x;
			left = borderRenderer.bounds.min.x;

			//Find the furthest left_border and the furthest right_border
			foreach(GameObject border in borders)
			{
				borderRenderer = border.GetComponent<SpriteRenderer>();
				if(borderRenderer.bounds.min.x < left)
				{
					left = borderRenderer.bounds.min.x;
				}
				if(borderRenderer.bounds.max.x > right)
				{
					right = borderRenderer.bounds.max.x;
				}
			}
		}
	}


	/// <summary>
	/// Update the camera's position to smoothly transition to its new position,
	/// while also providing shake, offset, and bounds.
	/// </summary>
	void LateUpdate()
	{
		//Only update the camera's position if the target is active.
		if(target)
		{
			//Smoothly transitions the player
			Vector3 point = camera.WorldToViewportPoint(target.position);
			// Delta is the world offset from the viewport centre to the target, so adding it to
			// the camera position centres the target before any offset is applied.
			Vector3 delta = target.position - camera.ViewportToWorldPoint(new Vector3(0.5F, 0.5F, point.z));
			Vector3 newTransformPos = transform.position + delta;

			//Add an offset depending on which direction the player is facing
			if(facingRight)
			{
				// The horizontal lead flips sign with facing, so the camera shows more space ahead
				// of the player.
				newTransformPos.x += offsetX;
			}
			else
			{
				newTransformPos.x -= offsetX;
			}
			newTransformPos.y += offsetY;

			//Create a shake vector when the player performs a ground pound
			if(shakeMagnitude > 0)
			{
				shakeVector = Vector3.zero;
				// The value is uniform in the range from -shakeMagnitude to +shakeMagnitude and is
				// vertical only; for example, a magnitude of 0.2 gives a value between -0.2 and
				// 0.2.
				shakeVector.y = Random.value * shakeMagnitude * 2 - shakeMagnitude;
				
				newTransformPos += shakeVector;
			}

			//Keep the camera within border bounds
			if(limitCamera)
			{
				// The margins of 5 units vertically and 10 units horizontally are fixed and do not
				// follow the camera size; a level narrower than 20 units ends with the left clamp
				// winning.
				if(newTransformPos.y > top - 5.0f)
				{
					newTransformPos.y = top - 5.0f;
				}
				if(newTransformPos.y < bottom + 5.0f)
				{
					newTransformPos.y = bottom + 5.0f;
				}
				if(newTransformPos.x > right - 10.0f)
				{
					newTransformPos.x = right - 10.0f;
				}
				if(newTransformPos.x < left + 10.0f)
				{
					newTransformPos.x = left + 10.0f;
				}
			}

			//Update the camera's position with the final vector position.
			transform.position = Vector3.SmoothDamp(transform.position, newTransformPos, ref velocity, dampTime);
		}
	}

	/// <summary>
	/// DEBUG
	/// </summary>
	void OnDrawGizmos()
	{
		if(displayBounds)
		{
			//Draw the camera bounds
			Gizmos.color = Color.blue;
			Vector3 leftBottom = new Vector3(left, bottom, 0);
			Vector3 leftTop = new Vector3(left, top, 0);
			Vector3 rightBottom = new Vector3(right, bottom, 0);
			Vector3 rightTop = new Vector3(right, top, 0);
			
			Gizmos.DrawLine(leftBottom, rightBottom);
			Gizmos.DrawLine(leftTop, rightTop);
			Gizmos.DrawLine(leftBottom, leftTop);
			Gizmos.DrawLine(rightBottom, rightTop);
		}
	}

	/// <summary>
	/// Set which direction the player is pointing.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void SetFacingRight(bool value)
	{
		facingRight = value;
	}

	/// <summary>
	/// Set a new target for the camera to follow.
	/// </summary>
	/// <param name="newTarget">New target for the camera to follow.</param>
	public void SetTarget(Transform newTarget)
	{
		target = newTarget;
	}

	/// <summary>
	/// The order is left, top, right, bottom.
	/// </summary>
	public float[] GetBounds()
	{
		return new float[]{left, top, right, bottom};
	}
}
