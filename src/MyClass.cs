/*
 * Three MonoBehaviours for a ball game. BallTrigger moves the ball each physics step: with an
 * Owner it sits just in front of the owner and spins with the owner's speed; otherwise it is
 * pulled toward a followObject and given to a player on contact. In both cases it is then pushed
 * back inside a bounded area. ColliderDestroy and FootTrigger pass trigger contacts to
 * UIGame.Get.Game.
 */
using UnityEngine;

public class BallTrigger : MonoBehaviour {

	TrailRenderer BlackLine;
	bool mlineSwitch;
	//trace id
	public GameObject Owner,followObject;
	public float Timer = 0.0f;
	public bool LineEnable{
		set{mlineSwitch = value; SetLineShow(mlineSwitch) ;}
		get{return mlineSwitch;}
	}
	
	// Use this for initialization
	void Start () {
	
		BlackLine = (TrailRenderer)gameObject.GetComponent("TrailRenderer");
		// The trail is optional; SetLineShow skips it when no TrailRenderer is found.
		SetLineShow(true);
	}
	
	void SetLineShow(bool IsShow){
		if (BlackLine)
			BlackLine.enabled = IsShow;
	}
	
	void followTarget(){
		if (gameObject.activeInHierarchy && followObject && followObject.gameObject.activeInHierarchy){
			float distance = Vector3.Distance(gameObject.transform.position,followObject.transform.position);
			// Within 0.5 units the ball goes to the player through SetBall. A Position 4 player
			// waiting for GKCatch first plays that action and then moves to GKDirecting.
			if (distance <= 0.5){
				if (followObject.tag == "Player"){
					PlayerBehaviour player =followObject.GetComponent<PlayerBehaviour>();
					if (player){
							if (player.Attribute.Position==4 && player.WantState==PlayerState.GKCatch){
							player.Action(PlayerState.GKCatch);
							player.WantState = PlayerState.GKDirecting;
						}
						UIGame.Get.Game.SetBall(ref player);
					}				
				}
			}else if (distance <= 8 && distance > 0.5){
				// The pull grows as the ball nears. At 2 units the force factor is (8-2)*10 = 60,
				// and at 7 units it is 10. It is then multiplied by the offset vector, whose
				// length is the distance.
				distance = 8-distance;
				float force = distance*10;
				Vector3 targetPos = followObject.transform.position;
				targetPos.y = 0.2f;
				Vector3 toTarget = targetPos-transform.position;
				GetComponent<Rigidbody>().AddForce(toTarget*force);
			}
		}
	}
	public void SetFollowObject(GameObject obj){
		followObject = obj;
		// Clearing the target makes the body non-kinematic and stops it, so it starts from rest.
		if (obj == null){
			GetComponent<Rigidbody>().isKinematic = false;
			GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
	}
	void FixedUpdate () {
		if (Timer>0.0f) Timer-=Time.deltaTime;
		if (Owner!=null) {			
			// Dividing forward by 1.5 places the ball about 0.67 units ahead of the owner at
			// height 0.2. It is then turned around the owner's right axis by ten times the owner's
			// speed.
			Vector3 tarpos= Owner.transform.position + Owner.transform.forward/1.5f;
			tarpos.y = 0.2f;
			transform.position = tarpos;
			float ownerSpeed = Owner.GetComponent<Rigidbody>().velocity.magnitude;
			transform.RotateAround(Owner.transform.right, ownerSpeed *10); 
	
		}else if (followObject)
			followTarget();
		if (transform.position.y<0f)
			transform.localPosition = new Vector3(transform.position.x, 0.2f, transform.position.z);
		
		// A ball past |x| 12 or |z| 22 is set back to 9 or 18 on that side, for example x 12.5
		// becomes 9, and its height is reset to 0.2.
		if (transform.position.x < -12f)
		{
			transform.localPosition = new Vector3(-9f, 0.2f, transform.position.z);
		}
		else if (transform.position.x > 12f)
		{
			transform.localPosition = new Vector3(9f, 0.2f, transform.position.z);
		}
		
		if (transform.position.z < -22f)
		{
			transform.localPosition = new Vector3(transform.position.x, 0.2f, -18f);
		}
		else if (transform.position.z > 22f)
		{
			transform.localPosition = new Vector3(transform.position.x, 0.2f, 18f);
		}
	}
}

public class ColliderDestroy : MonoBehaviour {
	public string ActivityTag;
	void OnTriggerEnter(Collider collisionInfo){
		// Reports only while UIGame is visible and the entering object's tag equals ActivityTag,
		// passing this object's name along.
		if (UIGame.Visible && collisionInfo.gameObject.tag == ActivityTag){
             UIGame.Get.Game.PlayerEnterTarget(collisionInfo.gameObject,gameObject.name);
		}
	}
}

public class FootTrigger:MonoBehaviour{
	public PlayerBehaviour Player;
	void OnTriggerEnter(Collider other){
		if (other.gameObject.tag == "RealBall"){
			UIGame.Get.Game.SetBall(ref Player);
		}
	}
	/// <summary>
	/// Repeats the SetBall call on every step the ball stays inside the trigger, not only on entry.
	/// </summary>
	void OnTriggerStay(Collider other){
		if (other.gameObject.tag == "RealBall"){
			UIGame.Get.Game.SetBall(ref Player);	
		}
	}
}
