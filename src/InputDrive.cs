/*
 * Drives a CharacterController hero from keyboard and mouse each frame. Update reads weapon keys,
 * attack, turning, strafing, forward motion, running and jumping, builds a velocity from them, and
 * moves the controller. The collision flags from that move set grounded and canJumpNow, which the
 * next frame reads, so most choices follow the physics by one frame. Vertical speed carries across
 * airborne frames so gravity accumulates, while ground or water contact resets it. Running drains
 * stamina on Hero, and water is detected from the height of a Waterline object or forced by
 * OnEnterWater.
 */
using UnityEngine;

public class InputDrive : MonoBehaviour
{
	/// <summary>
	/// Set by each Start call, so with several instances the last one started wins.
	/// </summary>
	public static InputDrive instance = null;
	/// <summary>
	/// Static, so mouse-turn mode is shared by every InputDrive instance.
	/// </summary>
	protected static bool isMouseTurning;

	public float speed = 10.0f;
	public float turboSpeed = 20.0f;
	public float jumpSpeed = 8.0f;
	public float jumpBurstDuration = 0.5f;
	public float strafeSpeed = 4.0f;
	public float gravity = 20.0f;
	public float turnSpeed = 200.0f;
	public float mouseTurnSpeed = 400.0f;
	public bool turnInAir;
	public float underwaterFallSpeed = 2.0f;

	private Vector3 moveDirection = Vector3.zero;
	private bool grounded;
	/// <summary>
	/// Cleared when the previous move hit something at the sides; a jump started then gets no
	/// forward speed.
	/// </summary>
	private bool canJumpNow = true;
	private bool underwaterOverride;
	private bool underwater;
	private float timeInAir;
	/// <summary>
	/// Forward input of -1, 0 or 1 captured at takeoff or on the last grounded frame, and reused as
	/// forwardSpeed while airborne.
	/// </summary>
	private float jumpDirection;
	private bool wasRunningAtStartOfJump;
	/// <summary>
	/// Seconds of turbo left; while positive, turboSpeed applies without draining stamina.
	/// </summary>
	public float turboSpeedDuration;
	private bool wasTryingToUseRunKey;
	private float curJumpDuration;
	private float waterlineY;

	public int controlsEnabled = 1;

	private GameObject appearanceObject;

	// Use this for initialization
	void Start()
	{
		// Defaults to this object, so the pose copy at the end of Update changes nothing until
		// SetAppearanceObject is called.
		appearanceObject = gameObject;

		GameObject waterLine = GameObject.Find("Waterline");
		if (waterLine)
			waterlineY = waterLine.transform.position.y;
		else
			waterlineY = -100.0f;

		instance = this;
	}

	// Update is called once per frame
	void Update()
	{
		// Only the first weapon axis above the dead zone is checked, and a weapon the hero lacks
		// leaves the current one unchanged.
		if (Input.GetAxis("Weapon1") > 0.01) {
			if (Hero.instance.hasWeapon1)
				Hero.instance.curWeaponID = 1;
		}
		else if (Input.GetAxis("Weapon2") > 0.01) {
			if (Hero.instance.hasWeapon2)
				Hero.instance.curWeaponID = 2;
		}
		else if (Input.GetAxis("Weapon3") > 0.01) {
			if (Hero.instance.hasWeapon3)
				Hero.instance.curWeaponID = 3;
		}

		// Counted down before the early return, so the turbo timer keeps running while a usage is
		// in progress or controls are off.
		if (turboSpeedDuration > 0)
			turboSpeedDuration -= Time.deltaTime;

		// Returning here also skips the move, so grounded and canJumpNow keep their values from
		// the last driven frame.
		if (Usage.isUsing || controlsEnabled < 1)
			return;

		underwater = (underwaterOverride || appearanceObject.transform.position.y < waterlineY);
		// Floating needs two units below the waterline, so the swim animation starts deeper than
		// the water slowdown.
		bool floating = (underwaterOverride || appearanceObject.transform.position.y < waterlineY - 2.0f);

		if (!isDead()) {
			// The fire axis counts in either direction, and an attack is requested on every frame
			// it is held.
			bool shootKeyIsDown = (Input.GetAxis("Fire1") > 0.01f || Input.GetAxis("Fire1") < -0.01f);
			if (shootKeyIsDown)
				Hero.instance.DoAttack();
		}

		// A right button press starts mouse turning with a locked cursor unless the pointer is
		// over GUI; release ends it, and holding keeps the current mode.
		if (Input.GetMouseButtonDown(1) && !MyGUI.IsMouseOverGUI) {
			Screen.lockCursor = true;
			isMouseTurning = true;
		}
		else if (!Input.GetMouseButton(1)) {
			Screen.lockCursor = false;
			isMouseTurning = false;
		}

		float sideSpeed = 0.0f;
		if (grounded || turnInAir) {
			if (!isDead()) {
				float horzAxisValue = Input.GetAxis("Horizontal");
				if (isMouseTurning) {
					float mouseAxisValue = Input.GetAxis("Mouse X");
					if (mouseAxisValue != 0.0f) {
						transform.Rotate(0, mouseTurnSpeed * mouseAxisValue * Time.deltaTime, 0);
					}
				}
				else {
					float horzKeyboard = 0.0f;
					// Keyboard input is quantized to -1 or 1, so turning runs at a fixed turnSpeed
					// degrees per second: 200 at 60 frames per second is about 3.3 degrees per
					// frame.
					if (horzAxisValue > 0.01) {
						horzKeyboard = 1.0f;
					}
					else if (horzAxisValue < -0.01) {
						horzKeyboard = -1.0f;
					}
					if (horzKeyboard != 0.0f) {
						transform.Rotate(0, turnSpeed * horzKeyboard * Time.deltaTime, 0);
					}
				}

				float strafeValue = Input.GetAxis("Strafe");
				// While the mouse turns, the horizontal keys no longer turn, so they strafe unless
				// the Strafe axis is already in use.
				if (isMouseTurning && strafeValue < 0.01f && strafeValue > -0.01f) {
					strafeValue = horzAxisValue;
				}
				if (grounded) {
					if (strafeValue > 0.01f || strafeValue < -0.01f) {
						sideSpeed = (strafeValue > 0.0f ? 1 : -1);
					}
				}
			}
		} // grounded

		if (grounded || underwater) {
			// An impact sound plays only after more than half a second airborne; touching water
			// counts as landing too.
			if (timeInAir > 0.5) {
				SoundPlayer sp = GetComponent(typeof(SoundPlayer)) as SoundPlayer;
				if (sp)
					sp.playImpact(gameObject.audio);
			}
			timeInAir = 0.0f;
		}

		float forwardSpeed = 0.0f;
		if (grounded || underwater) {
			float axisValue = Input.GetAxis("Vertical");
			if (axisValue > 0.01) {
				forwardSpeed = 1.0f;
			}
			else if (axisValue < -0.01) {
				forwardSpeed = -1.0f;
			}
			else {
				// Precedence reads this as (left and right) or button 4, so both main buttons
				// together or button 4 walk forward.
				if (Input.GetMouseButton(0) && Input.GetMouseButton(1) || Input.GetMouseButton(4)) {
					forwardSpeed = 1.0f;
				}
				else if (Input.GetMouseButton(3)) {
					forwardSpeed = -1.0f;
				}
			}
		}
		else {
			// In the air the direction from takeoff is kept and input is ignored.
			forwardSpeed = jumpDirection;
		}

		bool isJumping = !isDead() && (grounded || underwater) && Input.GetKeyDown(KeyCode.Space);

		// Jumping against a wall zeroes forward speed, so the stored jump direction becomes 0 and
		// the jump goes straight up.
		if (isJumping && !canJumpNow)
			forwardSpeed = 0;


		bool isTurboPressed = (turboSpeedDuration > 0);

		// In the air the run intent from takeoff carries over; the check below can only raise it
		// to true.
		wasTryingToUseRunKey = (!grounded && wasRunningAtStartOfJump);

		// Running needs forward or backward motion and either the Run axis or a run carried from
		// takeoff; stamina drains by frame time and clamps at 0, after which normal speed applies
		// while the run intent still reads true.
		if (!isDead() && (grounded || underwater || wasRunningAtStartOfJump) && ((!grounded && wasRunningAtStartOfJump) || Input.GetAxis("Run") != 0) && forwardSpeed != 0) {
			if (Hero.instance.curStamina > 0) {
				Hero.instance.curStamina -= Time.deltaTime;
				if (Hero.instance.curStamina < 0)
					Hero.instance.curStamina = 0;
				isTurboPressed = true;
			}
			wasTryingToUseRunKey = true;
		}

		// Set default movement direction; in the air the vertical speed of the last frame is kept
		float fallSpeed = (grounded || underwater) ? 0 : moveDirection.y;
		// Local forward of length 1 turned into world space, then scaled: speed 10 gives 10 units
		// per second, turboSpeed 20 twice that.
		moveDirection = transform.TransformDirection(new Vector3(0, 0, forwardSpeed));

		float curSpeed;
		if (isDead())
			curSpeed = 0.0f;
		else if (isTurboPressed)
			curSpeed = turboSpeed;
		else
			curSpeed = speed;

		moveDirection = moveDirection * curSpeed;
		moveDirection.y = fallSpeed;

		if (sideSpeed != 0) {
			// Strafing adds strafeSpeed sideways regardless of running, so running plus strafing
			// moves faster than either alone.
			moveDirection += transform.TransformDirection(new Vector3(sideSpeed * strafeSpeed, 0, 0));
		}

		// The largest world axis component reads lower on diagonal headings, 20 at 45 degrees
		// giving about 14.1, and the run check below compares this figure with speed.
		var maxMoveAxis = Mathf.Max(Mathf.Abs(moveDirection.x), Mathf.Abs(moveDirection.z));
		if (isDead() || isAttacking()) {
			// no anims
		}
		else if (floating) {
			if (maxMoveAxis > 0.1) {
				PlayAnimation("swim");

				var snd = GetComponent(typeof(SoundPlayer)) as SoundPlayer;
				if (snd)
					snd.playWaterMove(gameObject.audio);
			}
			else
				PlayAnimation("idle");
		}
		else if (!grounded) {
			PlayAnimation("jump");
		}
		else if (isTurboPressed && maxMoveAxis >= speed) {
			PlayAnimation("run");
		}
		else if (maxMoveAxis > 0.1 && sideSpeed == 0) {
			if (forwardSpeed < -0.01)
				PlayAnimation("walkback");
			else
				PlayAnimation("walk");
		}
		else if (sideSpeed > 0.01 || sideSpeed < -0.01) {
			PlayAnimation("sidestep");
		}
		else if (!isAttacking()) {
			PlayAnimation("idle");
		}

		if (isJumping) {
			PlayAnimation("jump");
			// Capturing run intent and direction here fixes the airborne speed and heading for the
			// whole jump.
			wasRunningAtStartOfJump = wasTryingToUseRunKey;
			curJumpDuration = jumpBurstDuration;
			jumpDirection = forwardSpeed;
		}
		else if (grounded) {
			// Walking off a ledge keeps the direction and run state of the last step on the ground.
			wasRunningAtStartOfJump = wasTryingToUseRunKey;
			jumpDirection = forwardSpeed;
		}

		if (curJumpDuration > 0) {
			// During the burst the upward speed falls linearly from jumpSpeed to 0, replacing any
			// carried fall speed; with 8 and 0.5 seconds, 0.25 seconds in it is 4.
			moveDirection.y = Mathf.Lerp(jumpSpeed, 0, 1.0f - (curJumpDuration / jumpBurstDuration));
			curJumpDuration -= Time.deltaTime;
		}

		if (underwater) {
			// Water halves all velocity, vertical included, then adds a fixed sink speed; since
			// fallSpeed resets in water each frame, sinking does not accelerate.
			moveDirection *= 0.5f;
			moveDirection.y -= underwaterFallSpeed;
		}
		else if (!grounded) {
			timeInAir += Time.deltaTime;
		}

		// Gravity accumulates on the vertical speed kept while in the air.
		moveDirection.y -= gravity * Time.deltaTime;

		// Move the controller
		CharacterController controller = GetComponent<CharacterController>();
		// Move takes a displacement, hence the frame time factor on the velocity.
		CollisionFlags flags = controller.Move(moveDirection * Time.deltaTime);

		// These flags drive the next frame's landing, impact sound, turning, strafing and jump
		// checks.
		grounded = ((flags & CollisionFlags.CollidedBelow) != 0);
		canJumpNow = ((flags & CollisionFlags.Sides) == 0);

		// apply result to appearance object!
		transform.position = appearanceObject.transform.position;
		// The pose is read from the appearance object onto this transform, which changes nothing
		// while the two are the same object.
		transform.rotation = appearanceObject.transform.rotation;
	}

	public void OnEnterWater() {
		// Forces both underwater and floating whatever the height, until OnExitWater.
		underwaterOverride = true;
	}

	public void OnExitWater() {
		underwaterOverride = false;
	}

	public void SetAppearanceObject(GameObject obj) {
		appearanceObject = obj;
	}

	public bool isDead() {
		// Without a Hero component the character never counts as dead.
		var hero = GetComponent<Hero>();
		if (hero)
			return hero.GetHealth() <= 0;
		return false;
	}

	public bool isAttacking() {
		return false;
	}

	public void PlayAnimation(string animName) {
		// Searches this object and its children; the first Animation found plays.
		var theAnimation = GetComponentInChildren<Animation>();
		theAnimation.Play(animName);
	}

	public bool WasTryingToUseTheRunKey() {
		// Stays true even when stamina is empty.
		return wasTryingToUseRunKey;
	}
}
