/*
 * Animates a speaking commentator. Each frame the head eases toward the player within a pitch
 * limit. Speech intensity drives the eye glow and the jaw pose, and PlaySpeechAnimation starts a
 * randomly chosen speaking animation on the Animator.
 */
using UnityEngine;

public class CommentatorAnimator : ISpeechAnimator
{
	public Transform HeadTransform;
	public float MaxHeadXRotation;
	public CommentatorJawAnimator JawAnimator;
	public Material EyeGlowMaterial;
	public float EyeGlowMultiplier;
    public MinMaxRange JawRotationRange;
    public Vector3 JawStartPos;
    public Vector3 JawOpenPos;


    private Animator _animator;
	private int _maxSpeechVariants;
	private bool _isLookAtPlayerEnabled;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
		// The number of speech variants is read once from an Animator parameter, so the controller
		// must define it.
		_maxSpeechVariants = _animator.GetInteger("MaxSpeechVariants");
		_isLookAtPlayerEnabled = true;
	}

	public void SetLookAtPlayerEnabled(bool isEnabled)
	{
		_isLookAtPlayerEnabled = isEnabled;
	}

	void Update()
	{
        if (_isLookAtPlayerEnabled)
        {
            FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
            if (player != null)
            {
                Vector3 toPlayer = player.transform.position - transform.position;
                // Blends 10% of the way toward the player each frame, so the turning speed depends
                // on the frame rate.
                HeadTransform.forward = toPlayer.normalized * 0.1f + 0.9f * HeadTransform.forward;
                // DeltaAngle maps the 0 to 360 Euler value into ±180, so 350 becomes -10 and the
                // clamp works on signed pitch.
                float headXRotation = Mathf.DeltaAngle(0f, HeadTransform.localEulerAngles.x);
                if (Mathf.Abs(headXRotation) > MaxHeadXRotation)
                {
                    HeadTransform.localEulerAngles = new Vector3(Mathf.Clamp(headXRotation, -MaxHeadXRotation, MaxHeadXRotation), HeadTransform.localEulerAngles.y, HeadTransform.localEulerAngles.z);
                }
            }
        }
        else
        {
            HeadTransform.localEulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// mouthOpenAmount blends glow, jaw position and jaw X rotation between closed and open, and
    /// the jaw reaches the new pose over 0.1 s. Example: 0.5 puts the jaw halfway and its rotation
    /// at the middle of JawRotationRange.
    /// </summary>
    public override void SetIntensity(float mouthOpenAmount)
    {
        EyeGlowMaterial.SetFloat("_GlowAmount", EyeGlowMultiplier * mouthOpenAmount);
        JawAnimator.SetTargetPosition(JawStartPos * (1 - mouthOpenAmount) + JawOpenPos * mouthOpenAmount, 
            JawRotationRange.Min * (1 - mouthOpenAmount) + JawRotationRange.Max * mouthOpenAmount, 0.1f);
    }

    public override void PlaySpeechAnimation(float speechLength)
    {
        _animator.SetFloat("SentenceLength", speechLength);
        // Random.Range on ints excludes its upper bound, so the value runs from 1 to
        // _maxSpeechVariants.
        _animator.SetInteger("RandomSpeechValue", UnityEngine.Random.Range(0, _maxSpeechVariants) + 1);
        _animator.Play("Speak", 0, 0f);
    }
}
