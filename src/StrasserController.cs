/*
 * Drives the player character: Update reads input for horizontal force, facing, jumps and dropping
 * through branches, clamps speed and feeds the Animator. OnTriggerEnter2D turns pickups and
 * harmful ghosts into stress, which is shown on an HP bar. Grounding comes from three short
 * downward raycasts in isGrounded, which also updates the double-jump state and the collider
 * underfoot, and is called several times per frame. When stress reaches 1 the item and ghost
 * spawners are cancelled, a dying animation plays and MenuScript.GameOver is called. Sounds go
 * through playAudio, which uses the enum order of AudioClipCat as a priority.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StrasserController : MonoBehaviour {
	// balancing/modifyable values
	public float MoveForce;                // if you don't use damping, this is your max speed
	public float MaxGroundSpeed;           // this is your max speed
    public float MaxAirSpeed;              // this is your max speed
    public float JumpForce;
    public float DoubleJumpFactor;
    public float GroundDetectorStart;
    public float GroundDetectorDepth;
    public float AnimationSpeed;
    public float IdleChangeChance;         // per second

	// private stuff
	private Rigidbody2D rb;
    private bool canMove = true;
    private bool isFacingRight = true;
    /// <summary>
    /// Set on a grounded jump, used up by the air jump, and cleared by isGrounded on landing.
    /// </summary>
    private bool canDoubleJump = false;
    /// <summary>
    /// Grounded result from the previous isGrounded call, used to detect the calls where ground
    /// contact starts or ends.
    /// </summary>
    private bool wasGrounded = false;
    private bool hasLeftGround = false;

	// optional extra forces for faster acceleration/deceleration
	public bool DrawDebug;                 // display the ray for isGrounded()
	public float Acceleration;
	public float Deceleration;

	Animator animator;

	// Stress, health bar, damage
	public MenuScript MenuScript;
	public Transform HPbarImage, HPbarFill;
	public float DamagePerHit;
    public float DamageCooldown;
    private float timeLastDamageTaken;
	/// <summary>
	/// 0 is unhurt and 1 ends the game; drives the HP bar width and the stress sprite.
	/// </summary>
	public float stress = 0.0f;            // percent
	private float maxWidth;                
  	public List<Sprite> StressSprites;

    public List<string> IdleAnimationSwitches;
    public List<float> IdleAnimationChances;
    private List<float> idleCumulativeChances;
	public List<string> DyingAnimationSwitches;
	public List<float> DyingAnimationChances;
	private List<float> dyingCumulativeChances;

	public GameObject DamageIndicator;

    public List<AudioClip> JumpClips;
    public List<AudioClip> HurtClips;
    public List<AudioClip> HealClips;
    public List<AudioClip> BurningClips;
    public List<AudioClip> CryingClips;
	public List<AudioClip> IdlePantsClips;
	public List<AudioClip> IdleScratchClips;
	public List<AudioClip> IdleSheepClips;
    public List<AudioClip> ScoreClips;

    public enum AudioClipCat { deathCry, deathBurn, hurt, heal, score, jump, idleScratch, idlePants, idleSheep }

    AnimationEvent animCheckEvent;
    public AudioSource AudioSource;
    Collider2D colliderBelowFeet;
    AudioClipCat currentAudio;

    void Awake()
    {
        animator = GetComponent<Animator>();
        // The static score is reset here, so each scene load starts a run at 0.
        FallingItemScript.Score = 0;
		AudioSource = GetComponent<AudioSource>();
		rb = GetComponent<Rigidbody2D>();
		canDoubleJump = false;
        wasGrounded = false;
        hasLeftGround = false;

        animator.speed = AnimationSpeed;

        // An event calling the empty checkAnimation is added to every clip of the animator
        // controller.
        animCheckEvent = new AnimationEvent();
        animCheckEvent.functionName = "checkAnimation";

        foreach(var clip in animator.runtimeAnimatorController.animationClips) {
            clip.AddEvent(animCheckEvent);
        }

        timeLastDamageTaken = Time.time;

		calculateCumulativeIdleChances();

        // Full width of the HP fill, scaled down by stress in OnTriggerEnter2D.
        maxWidth = HPbarFill.GetComponent<RectTransform>().rect.width;
    }

	void checkAnimation()
    {
    }

    void Update () {
		if (Input.GetKey(KeyCode.Escape)) {
			this.MenuScript.save();
			Application.Quit();   
		}

        // This would normally be in FixedUpdate(), because it's called repeatedly based on the physics engine's schedule, and it involves physics forces. 
        // However, if you place the Input.GetButtonDown code there, there's a chance that the physics update will detect a button down, 
        // but the main Update() won't detect it because it runs at a separate rate to FixedUpdate(). 
        // Therefore, it's important that the player's jump button is always checked for in Update() and not in FixedUpdate().
        if (canMove)
        {
            // Input only adds force; limitSpeed later in this frame clamps the horizontal result.
            rb.AddForce(Vector2.right * Input.GetAxis("Horizontal") * MoveForce);
        }

        if (canMove && Input.GetAxis("Horizontal") > 0)
        {
			isFacingRight = true;
        }

        if (canMove && Input.GetAxis("Horizontal") < 0)
        {
			isFacingRight = false;
        }

		var tempScale = transform.localScale;
		// Mirrors the sprite through negative x scale; with no horizontal input the last facing
		// stays.
		tempScale.x = isFacingRight ? 1 : -1;
		transform.localScale = tempScale;

        // Jump Input
        if (canMove && Input.GetKeyDown(KeyCode.Space)) {
            float targetSpeed = 0;
            if (isGrounded()) {
                animator.SetTrigger("jump");
                targetSpeed = JumpForce;
                canDoubleJump = true;

                playAudio(AudioClipCat.jump);
            }
            else if (canDoubleJump)
            {
                animator.SetTrigger("jump");
                targetSpeed = JumpForce * DoubleJumpFactor;
                canDoubleJump = false;
            }

            // targetSpeed stays 0 when neither jump is allowed, so the key press is ignored.
            if (targetSpeed > 0) {
                // adjust y velocity to always have the same y velocity when jumping
                var newVelocity = rb.velocity;
                newVelocity.y = targetSpeed;
                rb.velocity = newVelocity;
            }
        }

        // colliderBelowFeet was just set by the isGrounded call in this condition; holding down on
        // a branch hands that collider to HeadTrigger.TempDisableCollider.
        if (isGrounded() && Input.GetKey(KeyCode.DownArrow) && colliderBelowFeet && colliderBelowFeet.tag == "Branch")
        {
            GetComponentInChildren<HeadTrigger>().TempDisableCollider(colliderBelowFeet);
        }

        rb.velocity = limitSpeed();

		animator.SetFloat("speed_x", Mathf.Abs(rb.velocity.x));
        animator.SetBool("isGrounded", isGrounded());

        if(shouldWeChangeIdleAnimation()) {
            // Indices 0, 1 and 2 pick the scratch, pants and sheep sounds, played one second later
            // by method name; IdleAnimationSwitches must list its triggers in the same order.
            var index = getRandomIndex(idleCumulativeChances);
			if (index == 0) {
				Invoke("playScratch", 1f);
			}
	        if (index == 1)
	        {
	            Invoke("playPants", 1f);
	        }
	        if (index == 2) {
	            Invoke("playSheep", 1f);		
	        }

			animator.SetTrigger(IdleAnimationSwitches[index]);
        }
    }
    public void playAudio(AudioClipCat desiredCategory) {
        // Lower enum values win: while a clip plays, a request with the same or a later category
        // is dropped, so hurt (2) cuts off jump (5) but idleScratch (6) does not.
        if (AudioSource.isPlaying && desiredCategory >= currentAudio)
        {
            return;
        }

        var clips = new List<AudioClip>();
        switch (desiredCategory)
        {
            case AudioClipCat.idlePants:
                clips = IdlePantsClips;
                break;
            case AudioClipCat.idleScratch:
                clips = IdleScratchClips;
                break;
            case AudioClipCat.idleSheep:
                clips = IdleSheepClips;
                break;
            case AudioClipCat.jump:
                clips = JumpClips;
                break;
            case AudioClipCat.hurt:
                clips = HurtClips;
            	break;
            case AudioClipCat.heal:
                clips = HealClips; 
                break;
            case AudioClipCat.score:
                clips = ScoreClips;
                break;
            case AudioClipCat.deathBurn:
                clips = BurningClips;
                break;
            case AudioClipCat.deathCry:
                clips = CryingClips;
                break;
            default:
                break;
        }

        // The int overload of Random.Range excludes the upper bound, so any clip in the list can
        // be chosen.
        var index = Random.Range(0, clips.Count);
        AudioSource.clip = clips[index];
        AudioSource.Play();

        currentAudio = desiredCategory;
    }

	void playScratch() {
        playAudio(AudioClipCat.idleScratch);
	}
    
	void playPants() {
        playAudio(AudioClipCat.idlePants);
	}

	void playSheep() {
        playAudio(AudioClipCat.idleSheep);
	}

    void calculateCumulativeIdleChances() {
		// Both lists are assigned, not copied, so the inspector chance lists themselves become
		// running sums, e.g. [0.2, 0.5, 0.3] becomes [0.2, 0.7, 1.0].
		idleCumulativeChances = IdleAnimationChances;
		for (var i = 1; i < idleCumulativeChances.Count; i++)
		{
			idleCumulativeChances[i] += idleCumulativeChances[i - 1];
		}

		dyingCumulativeChances = DyingAnimationChances;
		for (var i = 1; i < dyingCumulativeChances.Count; i++)
		{
			dyingCumulativeChances[i] += dyingCumulativeChances[i - 1];
		}
    }

    bool shouldWeChangeIdleAnimation() {
        if (canMove && animator.GetCurrentAnimatorStateInfo(0).IsName("Strasser_Idle_v_0"))
        {
            // Random.value times clip length over deltaTime is compared to IdleChangeChance; with
            // a 2 s idle clip and 0.02 s frames the switch fires when Random.value is at most
            // IdleChangeChance / 100.
            return Random.value * animator.GetCurrentAnimatorStateInfo(0).length / Time.deltaTime <= IdleChangeChance;
        }
        else
        {
            return false;
        }
    }

    int getRandomIndex(List<float> chances)
    {
        var randomValue = Random.value;
		int randomIndex;
        // Returns the first index whose running sum exceeds the random value, else the last index;
        // with [0.2, 0.7, 1.0] and 0.55 the result is 1.
        for (randomIndex = 0; randomIndex < chances.Count - 1; randomIndex++)
        {
            if(chances[randomIndex] > randomValue) {
                break;
            }
        }
        return randomIndex;
    }

    void OnTriggerEnter2D(Collider2D collider) {
        if (!canMove) {
			return;
        }

        if (collider.tag == "LIFE") {
			stress = 0;
            Destroy(collider.gameObject);

            playAudio(AudioClipCat.heal);
        }
        else if (collider.tag == "DEATH" && collider.GetComponent<GhostController>().Harms)
        {
            // Hits within DamageCooldown seconds of the last accepted hit are ignored; the timer
            // starts in Awake, so the first seconds of a level are covered too.
            if(Time.time - timeLastDamageTaken < DamageCooldown) {
                return;
            }
            timeLastDamageTaken = Time.time;

            // Clamped so the HP bar width never goes negative.
            stress = Mathf.Min(stress + DamagePerHit, 1f);
            DamageIndicator.GetComponent<DamageIndicatorScript>().Show();

            playAudio(AudioClipCat.hurt);

            if (stress >= 1f) {
                GameObject.Find("Items").GetComponent<ItemDropper>().CancelInvoke();
                GameObject.Find("Ghosts").GetComponent<GhostSpawnScript>().CancelInvoke();

                // Dying index 0 plays the crying sound and 1 the burning sound;
                // DyingAnimationSwitches must follow that order.
                var index = getRandomIndex(dyingCumulativeChances);
                if (index == 0)
                {
                    playAudio(AudioClipCat.deathCry);
                }
                if (index == 1)
                {
                    playAudio(AudioClipCat.deathBurn);
                }

                animator.SetTrigger(DyingAnimationSwitches[index]);
                canMove = false;
				MenuScript.GameOver();
			}
        }

        // Reached for any trigger while canMove is true, including tags that change nothing.
        HPbarImage.GetComponent<Image>().overrideSprite = getSpriteForStress();
        var rectTransform = HPbarFill.GetComponent<RectTransform>();
		// With maxWidth 200 and stress 0.25 the fill becomes 150 wide.
		rectTransform.sizeDelta = new Vector2(maxWidth * (1.0f-stress), rectTransform.rect.height);
    }

    Sprite getSpriteForStress() {
        int count = StressSprites.Count;
        float interval = 1.0f / (count - 1f);
        // Stress is split into count - 1 equal steps; with 5 sprites the step is 0.25, so stress
        // 0.6 gives index 2 and 1.0 gives index 4.
        int index = (int)Mathf.Floor(stress / interval);
        if (index > count-1) {
            index = count-1;
        }
        return StressSprites[index];
    }

    Vector2 limitSpeed()
    {
        var newVelocity = rb.velocity;
        var maxSpeed = isGrounded() ? MaxGroundSpeed : MaxAirSpeed;

        if (Mathf.Abs(rb.velocity.x) > maxSpeed)
        {
            // Only x is clamped and its sign kept; vertical speed is left to the physics.
            newVelocity.x = maxSpeed * Mathf.Sign(rb.velocity.x);
        }

        return newVelocity;
    }

    bool isGrounded()
    {
		bool result = false;
        foreach(var startingPoint in getRayCastStartPointArray()) {
            var raycastHit = Physics2D.Raycast(startingPoint, Vector2.down, GroundDetectorDepth);
            // A hit from any of the three rays counts; the last ray that hits sets
            // colliderBelowFeet.
            if(raycastHit) {
				result = true;
                colliderBelowFeet = raycastHit.collider;
            }
        }

        // This runs before hasLeftGround is updated, so on the landing call it is still true and
        // the spare air jump is cleared.
        if(result && hasLeftGround) {
			canDoubleJump = false;
        }

        if(wasGrounded && !result) {
            hasLeftGround = true;
        }
        if(!wasGrounded && result) {
            hasLeftGround = false;
        }

        wasGrounded = result;
        return result;
    }

    void OnDrawGizmos()
    {
        if (!DrawDebug)
        {
            return;
        }

        // Debug tint: gray when grounded, red when an air jump is still available, white
        // otherwise.
        GetComponent<Renderer>().sharedMaterial.color = isGrounded() ? Color.gray : canDoubleJump ? Color.red : Color.white;

        Gizmos.color = Color.green;
        foreach (Vector2 startingPoint in getRayCastStartPointArray()) {
            Gizmos.DrawLine(startingPoint, new Vector2(startingPoint.x , startingPoint.y - GroundDetectorDepth));
        }
    }

    Vector2[] getRayCastStartPointArray() {
        var bounds = GetComponent<Renderer>().bounds;

        var shortenedBounds = bounds;
        var effectiveExtends = shortenedBounds.extents;
        // Rays start across only the middle 40% of the renderer width; with a width of 2 the three
        // points lie at center -0.4, center and center +0.4.
        effectiveExtends.x *= 0.4f;
        shortenedBounds.extents = effectiveExtends;

        float startX = shortenedBounds.center.x - shortenedBounds.extents.x;
        float startY = shortenedBounds.center.y - shortenedBounds.extents.y;
        startY += GroundDetectorStart;

        int pointCount = 3;
        var startPointArray = new Vector2[pointCount];

        float interval = shortenedBounds.size.x / (pointCount - 1);

        for (int i = 0; i < pointCount; i++)
        {
            startPointArray[i] = new Vector2(startX + i * interval, startY);
        }

        return startPointArray;
    }
}
