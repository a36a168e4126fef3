/*
 * On each Fire1 press, looks up one collider within 0.5 units of the cursor's world point.
 * Clicking a pole snaps this body onto it and makes it kinematic. Clicking an object named 9 while
 * hanging releases the hang. Clicking playerSprite, when not hanging and not already jumped,
 * pushes that sprite upward.
 */
using UnityEngine;

public class click : MonoBehaviour {

	private Vector3 aimPoint;
	private bool hang = false;
	private bool jumped = false;

	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetButtonDown("Fire1")){
			
			aimPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// The z value is zeroed to put the point on the 2D plane before the overlap test.
			aimPoint.z = 0;
			Collider2D coll = Physics2D.OverlapCircle(aimPoint, 0.5f);
			
			if(coll != null&&coll.name=="pole"){
				GetComponent<Rigidbody2D>().position=coll.transform.position;
				GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				hang = true;
				// Grabbing a pole clears jumped, which allows one push per grab.
				jumped = false;
				GetComponent<Rigidbody2D>().isKinematic = true;
			}else if(coll != null&&coll.name=="9"&&hang==true){
				hang = false;
				GetComponent<Rigidbody2D>().isKinematic = false;
			}else if(coll != null&&coll.name=="playerSprite"&&hang==false&&jumped==false){
				jumped = true;
				// The push goes to the clicked collider's body, not this object's. Its velocity is
				// cleared first, so each push starts from rest.
				coll.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				coll.GetComponent<Rigidbody2D>().AddForce(Vector2.up*10000);
			}
		}
	}
}
