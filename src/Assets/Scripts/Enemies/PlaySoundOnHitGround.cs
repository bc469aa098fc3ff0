/*
 * Plays an impact sound when the object hits something tagged Environment. A clip pool takes
 * precedence over a single clip, and repeated contacts close together are suppressed.
 */
using UnityEngine;

public class PlaySoundOnHitGround : MonoBehaviour 
{
	private AudioClipDefinition _audioClip;
	private AudioClipDefinition[] _audioClips;
	private Vector3 _positionOfLastCollision;
	private bool _hasCollided;

	public void SetClip(AudioClipDefinition audioClipToPlay)
	{
		_audioClip = audioClipToPlay;
	}

	public void SetClip(AudioClipDefinition[] audioClipsToPlay)
	{
		_audioClips = audioClipsToPlay;
	}

	void OnCollisionEnter(Collision collision)
	{
		if(collision.gameObject.tag == "Environment")
		{
			// Check to see if its the same collision run again
			if(_hasCollided)
			{
				// Distance is measured from the last contact, which is updated even when a sound
				// is suppressed. Contacts at y 0, 0.2 and 0.5 play only once, because each step is
				// under 0.33.
				if((transform.position - _positionOfLastCollision).magnitude < 0.33f)
				{
					_positionOfLastCollision = transform.position;
					return;
				}
			}

			_positionOfLastCollision = transform.position;
			_hasCollided = true;

			if(_audioClips != null)
			{
				Singleton<AudioManager>.Instance.PlayClipAtTransform(_audioClips, transform, 0);
			}
			else if(_audioClip != null)
			{
				Singleton<AudioManager>.Instance.PlayClipAtTransform(_audioClip, transform, 0);
			}
		}
	}
}
