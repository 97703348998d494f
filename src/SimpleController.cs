/*
 * Drives one car, human or AI, through a rigidbody. Each physics step reads input from the
 * keyboard, a gamepad or waypoint steering, then turns the body, bends the velocity toward the
 * nose and pushes the car forward. WayPoint updates the waypoint, lap and score fields, and
 * RaceMode sets finished and finishTime. For PlayerUI placement, CompareTo ranks cars by score,
 * then by distance to their active waypoint. Every car adds itself to GameMaster.carList on Start.
 */
using UnityEngine;

public class SimpleController : MonoBehaviour, System.IComparable<SimpleController>
{
	public Player myPlayer;

	public bool carIsStopped = true;

	public float acceleration = 1;
	public float topSpeed = 100;

	public float forwardCorrecting = 0.2f;

	float brakes;

	public float maxSteer = 30;

	public float speed;

	public Rigidbody rigid;

	public Transform centerOfMass;
	public Transform carFront;

	public bool grounded;

	public AudioSource myAudio;

	public float verticalInput, horizontalInput;

	public int collectedWayPoints;
	public int nrOfLastWayPoint;
	public int collectedLaps;
	public int score;

	public Transform activeWayPoint;

	public bool aiDrive;

	RaycastHit hit;

	public bool finished;
	public float finishTime;

	protected virtual void Start()
	{
		// Slots with playerNr above 0 also join playerCars.
		if (myPlayer.playerNr > 0)
			GameMaster.singleton.playerCars.Add(this);
		GameMaster.singleton.carList.Add(this);
		if (activeWayPoint == null && WayPointMaster.singleton != null)
			activeWayPoint = WayPointMaster.singleton.waypointList[0].transform;
		// The center of mass comes from a child transform's local position.
		rigid.centerOfMass = centerOfMass.localPosition;
		GetComponentInChildren<Renderer>().material.color = myPlayer.playerColor;
	}

	void FixedUpdate()
	{
		ReadControls();
		//calculates speed
		speed = rigid.velocity.magnitude;

		// While airborne, the car gets a small extra downward force and no steering or drive this
		// step.
		if (!grounded)
		{
			rigid.AddForce(Vector3.down * 1.5f);
			return;
		}

		if (rigid.velocity.magnitude > 0.1f)
		{
			// Steers by maxSteer times input degrees per physics step, e.g. 30 * 0.8 = 24°, and
			// only while moving faster than 0.1.
			transform.Rotate(Vector3.up, maxSteer * horizontalInput);
		}

		if (rigid.velocity.normalized != transform.forward && verticalInput >= 0)
		{
			float angle = Vector3.Angle(rigid.velocity, this.transform.forward);
			float currentAngle = IsTargetLeftOrRight(transform.forward, rigid.velocity);

			// Each step turns the velocity by forwardCorrecting times its angle to the nose, e.g.
			// 2° when it is 10° off at 0.2, which keeps the car from sliding sideways. This is
			// skipped while braking or reversing.
			rigid.velocity = Quaternion.AngleAxis(angle * forwardCorrecting, Vector3.up * -currentAngle) * rigid.velocity;
		}

		// Above topSpeed, only force against the car's motion (braking) is applied.
		rigid.AddForce(transform.forward * acceleration * verticalInput * (rigid.velocity.magnitude > topSpeed && Vector3.Dot(rigid.velocity, transform.forward) * verticalInput > 0 ? 0 : 1));
	}

	protected virtual void ReadControls()
	{
		// A stopped car keeps its last inputs, which start at 0.
		if (carIsStopped)
			return;

		if (aiDrive)
		{
			// The sign of this dot product tells which side the waypoint lies on; exactly 0 keeps
			// the previous steering.
			direction = Vector3.Dot(transform.right, activeWayPoint.position - transform.position);

			if (direction > 0)
				horizontalInput = 0.8f;
			else if (direction < 0)
				horizontalInput = -0.8f;

			// Full throttle until the car stands exactly on the waypoint.
			if(transform.position != activeWayPoint.position)
			{
				verticalInput = 1;
			}
			return;
		}

		if (GameMaster.singleton.amountOfPlayers <= 1)
		{
			verticalInput = Input.GetAxis("Vertical");
			// A positive VerticalNeg axis overrides forward input as reverse.
			verticalInput = Input.GetAxis("VerticalNeg") > 0 ? -Input.GetAxis("VerticalNeg") : verticalInput;
			horizontalInput = Input.GetAxis("Horizontal");

		}
		else if (myPlayer.gamePad)
		{
			verticalInput = GamepadManager.singleton.GetGamepad(myPlayer.gamePadNr).GetTrigger_R();
			verticalInput = GamepadManager.singleton.GetGamepad(myPlayer.gamePadNr).GetButton("A") ? 1 : verticalInput;

			brakes = -GamepadManager.singleton.GetGamepad(myPlayer.gamePadNr).GetTrigger_L();
			brakes = GamepadManager.singleton.GetGamepad(myPlayer.gamePadNr).GetButton("B") ? -1 : brakes;
			// Braking takes over only past 0.2, so a left trigger at 0.1 leaves the throttle value
			// in place.
			if (brakes < -0.2f)
				verticalInput = brakes;
			horizontalInput = GamepadManager.singleton.GetGamepad(myPlayer.gamePadNr).GetStick_L().X;
		}
		else
		{
			verticalInput = Input.GetKey(myPlayer.gas) ? 1 : 0;
			// The brake key overrides gas, and the right key overrides left.
			verticalInput = Input.GetKey(myPlayer.brakes) ? -1 : verticalInput;
			horizontalInput = Input.GetKey(myPlayer.left) ? -1 : 0;
			horizontalInput = Input.GetKey(myPlayer.right) ? 1 : horizontalInput;
		}

	}

	float IsTargetLeftOrRight(Vector3 oPoint, Vector3 targetV)
	{
		// Returns 1 when the velocity points right of the nose; the caller then turns it about the
		// down axis, back toward the nose.
		Vector3 cross = Vector3.Cross(transform.forward, rigid.velocity);
		float dot = Vector3.Dot(cross, Vector3.up);

		if (dot > 0)
		{
			return 1;
		}
		if (dot < 0)
		{
			return -1;
		}
		return 0;
	}

	private void OnCollisionExit(Collision coll)
	{
		grounded = false;

		if (coll.contacts.Length > 0)
		{
			grounded = true;
		}
	}
	private void OnCollisionStay(Collision coll)
	{
		// Any collider with contacts counts as ground, walls and other cars included.
		grounded = false;

		if (coll.contacts.Length > 0)
		{
			grounded = true;
		}
	}

	protected virtual void OnCollisionEnter(Collision coll)
	{
		grounded = false;

		if (coll.contacts.Length > 0)
		{
			grounded = true;
		}

		foreach (ContactPoint contact in coll.contacts)
		{
			if (contact.otherCollider.CompareTag("AI_Car") || contact.otherCollider.CompareTag("Building"))
			{
				// The crash sound plays only when not already playing, at a random pitch between
				// 0.8 and 1.2.
				if (!myAudio.isPlaying)
				{
					myAudio.pitch = Random.Range(0.8f, 1.2f);
					myAudio.Play();
				}
			}
		}
	}

	protected float direction;


	/// <summary>
	/// A higher score ranks ahead; on equal scores, the car nearer its active waypoint is ahead.
	/// For example, with both cars at 205 and 4 m versus 9 m to go, the 4 m car returns 1.
	/// </summary>
	public int CompareTo(SimpleController other)
	{
		if (this.score > other.score)
		{
			return 1;

		}
		else if (this.score == other.score)
		{
			if(Vector3.Distance(this.transform.position, this.activeWayPoint.position) < Vector3.Distance(other.transform.position, other.activeWayPoint.position))
			{
				return 1;
			}
			else if(Vector3.Distance(this.transform.position, this.activeWayPoint.position) == Vector3.Distance(other.transform.position, other.activeWayPoint.position))
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}

			return -1;
		
	}
}
