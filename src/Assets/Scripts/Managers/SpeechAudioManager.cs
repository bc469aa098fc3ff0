/*
 * Loads speech sequences from tab-separated text assets and plays them one sentence at a time on
 * each speaker's AudioSource, driven by Update. PlaySequence either queues a name or starts it.
 * Update then plays "Audio/<SequenceName><index>", waits for the clip to end plus the sentence's
 * delay, dispatches sentence and finish events, and starts the next queued name. Per-sequence play
 * counts persist through DataRepository and steer GetSequence toward the least-heard variant of a
 * name. Mouth animation is driven from the clip's sample amplitudes in a coroutine. Start must run
 * before any lookup, and Initialize before play counts are read or written.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// There is one entry per speaker, and GetSpeakerDefinition returns the first whose SpeakerName
/// matches. Its AudioSource is shared by sequence sentences and one-off clips, so playing either on
/// a speaker replaces whatever that source held.
/// </summary>
[System.Serializable]
public class SpeakerDefinition
{
	public SpeakerNames SpeakerName;
	public string Voice;
	public int WordsPerMinute;
	public AudioSource AudioSource;
	public AudioMixerGroup MixerGroup;
	public ISpeechAnimator SpeechAnimator;
	/// <summary>
	/// GetSubtitleColorForSpeaker returns this and the subtitle field applies it.
	/// </summary>
	public Color SubtitleColor = Color.white;
}

public class SpeechAudioManager : Singleton<SpeechAudioManager> 
{
	public const string NAME_PREFIX = "Name_";

	public SpeakerDefinition[] SpeakerDefinitions;
	public string[] PathsUnderResources; // Relative to Resources folder
	/// <summary>
	/// Seconds inserted before the first sentence of a sequence that was started from the queue.
	/// </summary>
	public float TimeToWaitBetweenQueuedSequences;

	private List<SpeechSequence> _speechSequences;
	/// <summary>
	/// Set by PlaySequence, and cleared when Update finishes the last sentence or
	/// StopCurrentSequence runs. IsAnyoneSpeaking reports exactly whether this is set.
	/// </summary>
	private SpeechSequence _currentSequence;
	/// <summary>
	/// The speaker source of the most recent sentence. It is kept after its clip ends and only
	/// cleared by StopCurrentSequence.
	/// </summary>
	private AudioSource _currentAudioSource;
	/// <summary>
	/// Index of the next sentence to start. It advances right after SpeechSentenceStarted is
	/// dispatched, so listeners to that event see the sentence that began.
	/// </summary>
	private int _currentSentenceIndex;
	/// <summary>
	/// Counted down only while no sentence clip is playing, so a sentence's DelayBeforeNext starts
	/// after its clip ends.
	/// </summary>
	private float _timeToWaitBeforeNext;
	/// <summary>
	/// Keyed by full sequence name, and loaded and saved under "SequencePlayCounts".
	/// </summary>
	private Dictionary<string, int> _sequencePlayCounts;
	/// <summary>
	/// First-in, first-out list of names passed to PlaySequence while another sequence was active.
	/// </summary>
	private List<string> _queuedSequenceNames;

	/// <summary>
	/// Per-speaker replacements for SpeakerDefinition.SpeechAnimator. A null entry falls back to
	/// the definition's own animator.
	/// </summary>
	private Dictionary<SpeakerNames, ISpeechAnimator> _speechAnimatorOverrides;

	void Start()
	{
		_speechSequences = ReadSpreadsheetsFromDisk();
		_queuedSequenceNames = new List<string>();

		_speechAnimatorOverrides = new Dictionary<SpeakerNames, ISpeechAnimator>();

		for(int i = 0; i < SpeakerDefinitions.Length; i++)
		{
			if(SpeakerDefinitions[i].SpeechAnimator != null)
			{
				SpeakerDefinitions[i].SpeechAnimator.SetIntensity(0);
			}
		}
	}

	public void Initialize()
	{
		// Loads the saved counts, or creates and saves an empty dictionary when none exists.
		// Nothing else in this class creates the dictionary.
		if(Singleton<DataRepository>.Instance.TryLoad("SequencePlayCounts", out _sequencePlayCounts) == false)
		{
			_sequencePlayCounts = new Dictionary<string, int>();
			Singleton<DataRepository>.Instance.Save(_sequencePlayCounts, "SequencePlayCounts");
		}
	}

	public void StopCurrentSequence()
	{
		// The cancel event fires only when a clip is still sounding. The sequence is cleared
		// either way, while queued names are kept.
		if(_currentAudioSource != null && _currentAudioSource.isPlaying)
		{
			_currentAudioSource.Stop();
			_currentAudioSource = null;
			Singleton<GlobalEventManager>.Instance.Dispatch("SpeechSentenceCancelled");
		}

		_currentSequence = null;
	}

	public void PlaySequence(string sequenceName, bool queueIfTalking = true, float delayBeforeStart = 0)
	{
		// With the default queueIfTalking, a call during another sequence only appends the name.
		// With false, the current sequence is cut off and a cancel is dispatched if its clip was
		// playing.
		if(_currentSequence != null && queueIfTalking)
		{
			_queuedSequenceNames.Add(sequenceName);
			return;
		}

		StopCurrentSequence();

		_currentSequence = GetSequence(sequenceName);

		// An unknown name leaves no active sequence, so the sequence stopped above stays stopped.
		if(_currentSequence == null)
		{
			Debug.LogWarning("Unknown sequence: " + sequenceName);
			return;
		}

		_currentSentenceIndex = 0;
		// Applied before the first sentence, because Update counts this down while no clip plays.
		_timeToWaitBeforeNext = delayBeforeStart;

		incrementSequencePlayCount(_currentSequence.SequenceName);

		// Disable look-at-player if needed
		for(int i = 0; i < SpeakerDefinitions.Length; i++)
		{
			// A commentator animator stops looking at the player only if its speaker has a line in
			// this sequence. Every other commentator animator has look-at re-enabled.
			CommentatorAnimator commentatorAnimator = SpeakerDefinitions[i].SpeechAnimator as CommentatorAnimator;
			if(commentatorAnimator != null)
			{
				commentatorAnimator.SetLookAtPlayerEnabled(_currentSequence.ContainsSpeaker(SpeakerDefinitions[i].SpeakerName) == false);
			}
		}
	}

	private void incrementSequencePlayCount(string sequenceName)
	{
		// The whole dictionary is saved on every increment.
		if(_sequencePlayCounts.ContainsKey(sequenceName) == false)
		{
			_sequencePlayCounts[sequenceName] = 0;
		}

		_sequencePlayCounts[sequenceName]++;
		Singleton<DataRepository>.Instance.Save(_sequencePlayCounts, "SequencePlayCounts");
	}

	/// <summary>
	/// Overrides the current ISpeechAnimator with the new one specified
	/// </summary>
	/// <param name="speakerName">Speaker name.</param>
	/// <param name="speechAnimator">Speech animator.</param>
	public void SetSpeechAnimator(SpeakerNames speakerName, ISpeechAnimator speechAnimator)
	{
		// Takes effect from the next sentence, through getSpeechAnimator.
		_speechAnimatorOverrides[speakerName] = speechAnimator;
	}

	public void ClearSpeechAnimatorOverrides()
	{
		// The null check covers calls made before Start has created the dictionary.
		if(_speechAnimatorOverrides != null)
		{
			_speechAnimatorOverrides.Clear();
		}
	}

	/// <summary>
	/// Gets the time-remaining of current sentence. 
	/// This is useful in cases where you want an explicit time before cutting them off
	/// (such as programmatically turning off an object after speaking is done).
	/// </summary>
	/// 
	/// <returns>
	/// The time remaining of the current sentence.
	/// </returns>
	public float GetTimeRemainingOfCurrentSentence()
	{
		// Reads from the last sentence's source, which stays set after its clip ends. The method
		// returns 0 only when no source is held.
		if(_currentAudioSource != null)
		{
			return (_currentAudioSource.clip.length - _currentAudioSource.time);
		}
		else
		{
			return 0;
		}
	}

	public SpeechSentence GetCurrentSentence()
	{
		// Between sentences this index points at the upcoming sentence. After the last sentence it
		// is out of range, so the method returns null.
		if(_currentSequence != null && _currentSentenceIndex >= 0 && _currentSentenceIndex < _currentSequence.Sentences.Count)
		{
			return _currentSequence.Sentences[_currentSentenceIndex];
		}
		else
		{
			return null;
		}
	}

	public bool IsAnyoneSpeaking()
	{
		return _currentSequence != null;
	}
		
	public bool IsAnyoneElseSpeaking(SpeakerNames exceptThisOne)
	{
		// True only when a sequence is active and the given speaker has no sentence anywhere in
		// it, not just in the current sentence.
		return _currentSequence != null && _currentSequence.ContainsSpeaker(exceptThisOne) == false;
	}

	void Update()
	{
		if(_currentSequence != null)
		{
			if(_currentAudioSource == null || _currentAudioSource.isPlaying == false)
			{
				// This is checked before the countdown, so the last sentence's DelayBeforeNext is
				// never waited out: the sequence ends as soon as its clip stops.
				if(_currentSentenceIndex == _currentSequence.Sentences.Count)
				{
					// End of sequence
					_currentSequence = null;

					// Re-enable look-at-player if needed
					for(int i = 0; i < SpeakerDefinitions.Length; i++)
					{
						CommentatorAnimator commentatorAnimator = SpeakerDefinitions[i].SpeechAnimator as CommentatorAnimator;
						if(commentatorAnimator != null)
						{
							commentatorAnimator.SetLookAtPlayerEnabled(true);
						}
					}

					Singleton<GlobalEventManager>.Instance.Dispatch("SpeechSequenceFinished");

					if(_queuedSequenceNames.Count > 0)
					{
						// Passing false makes the queued name start instead of being queued again.
						// The current sequence is already null at this point.
						PlaySequence(_queuedSequenceNames[0], false);
						_queuedSequenceNames.RemoveAt(0);

						// Overrides the zero delay that PlaySequence just set, which spaces queued
						// sequences apart.
						_timeToWaitBeforeNext = TimeToWaitBetweenQueuedSequences;
					}
				}
				else
				{
					// Not done yet, we have more things to say
					if(_timeToWaitBeforeNext > 0)
					{
						_timeToWaitBeforeNext -= Time.deltaTime;
					}
					else
					{
						// Play next bite
						string clipName = _currentSequence.SequenceName + _currentSentenceIndex;
						// Example: sentence 2 of "Intro" loads Resources path "Audio/Intro2". The
						// index is appended with no separator.
						AudioClip nextClip = Resources.Load("Audio/" + clipName) as AudioClip;

						SpeechSentence sentence = _currentSequence.Sentences[_currentSentenceIndex];
						SpeakerDefinition speakerDef = GetSpeakerDefinition(sentence.SpeakerName);

						_currentAudioSource = speakerDef.AudioSource;
						_currentAudioSource.clip = nextClip;
						_currentAudioSource.Play();

						ISpeechAnimator speechAnimator = getSpeechAnimator(speakerDef);
						// Mouth animation runs only for an animator whose object is active in the
						// hierarchy. The clip plays either way.
						if(speechAnimator != null && speechAnimator.gameObject.activeInHierarchy)
						{
							speechAnimator.PlaySpeechAnimation(nextClip.length);

							List<float> audioAverages = getAudioSampleDataAverages(nextClip);
							audioAverages.RemoveAt(0);  // Get rid of the 0 at index 0 so the animation starts quickly

							// The pause between mouth steps is the same 0.1 s chunk length that
							// getAudioSampleDataAverages uses by default, multiplied by
							// Time.timeScale.
							StartCoroutine(animateSpeakerMouth(audioAverages, speechAnimator, 0.1f * Time.timeScale));
						}

						// Stored now and counted down once the clip ends.
						_timeToWaitBeforeNext = sentence.DelayBeforeNext;

						Singleton<GlobalEventManager>.Instance.Dispatch("SpeechSentenceStarted");

						_currentSentenceIndex++;

						if(_currentSentenceIndex == _currentSequence.Sentences.Count)
						{
							// Dispatched when the final sentence starts, before the finish event
							// that follows once its clip ends.
							Singleton<GlobalEventManager>.Instance.Dispatch("LastSpeechSentenceInSequenceStarted");
						}
					}
				}
			}
		}
	}

	public void PlayOneOffAudioClip(string sequenceName, float delay = 0)
	{
		// Resolves the name through GetSequence, so a prefix picks a least-played variant. The
		// sequence is not made current, so IsAnyoneSpeaking stays false while the clip plays.
		SpeechSequence sequence = GetSequence(sequenceName);

		int firstSentenceIndex = 0;
		string clipName = sequence.SequenceName + firstSentenceIndex;
		SpeechSentence targetSentence = sequence.Sentences[firstSentenceIndex];

		incrementSequencePlayCount(sequence.SequenceName);
		PlayOneOffAudioClip(clipName, targetSentence.SpeakerName, delay);
	}

	public void PlayOneOffAudioClip(string audioClipName, SpeakerNames speakerName, float delay = 0, System.Action finishedCallback = null, float callbackOffset = 0)
	{
		AudioClip clip = Resources.Load("Audio/" + audioClipName) as AudioClip;
		SpeakerDefinition speakerDef = GetSpeakerDefinition(speakerName);
		AudioSource source = speakerDef.AudioSource;

		source.clip = clip;
		
		if(delay <= 0)
		{
			source.Play();
		}
		else
		{
			source.PlayDelayed(delay);
		}

		if(finishedCallback != null)
		{
			// Example: a 2.5 s clip with delay 1 and offset -0.5 schedules the callback 3 seconds
			// after this call.
			Singleton<DelegateScheduler>.Instance.Schedule(finishedCallback, clip.length + delay + callbackOffset);
		}
	}

	public WorldAudioSource PlayClipAtTransform(string sequenceName, Transform targetTransform, float delay = 0)
	{
		// Uses only the first sentence's clip and speaker, like the one-off overload. The clip
		// plays at the transform through AudioManager on the speaker's mixer group, and no play
		// count is incremented.
		SpeechSequence sequence = GetSequence(sequenceName);

		int firstSentenceIndex = 0;
		string clipName = sequence.SequenceName + firstSentenceIndex;
		AudioClip clip = Resources.Load("Audio/" + clipName) as AudioClip;

		SpeechSentence targetSentence = sequence.Sentences[firstSentenceIndex];
		SpeakerDefinition speakerDef = GetSpeakerDefinition(targetSentence.SpeakerName);

		AudioClipDefinition clipDef = new AudioClipDefinition();
		clipDef.Clip = clip;
		clipDef.MixerGroup = speakerDef.MixerGroup;

		return Singleton<AudioManager>.Instance.PlayClipAtTransform(clipDef, targetTransform, delay);
	}

	/// <summary>
	/// Breaks down clips into chunks of audio and plays back approximate mouth movements to "lip-synch"
	/// </summary>
	/// <returns>The speaker mouth.</returns>
	/// <param name="audioAverages">Audio averages.</param>
	/// <param name="speechAnimator">Speech animator.</param>
	/// <param name="waitBetweenPulses">Wait between pulses.</param>
	private IEnumerator animateSpeakerMouth(List<float> audioAverages, ISpeechAnimator speechAnimator, float waitBetweenPulses)
	{
		for(int i = 0; i < audioAverages.Count; i++)
		{
			// Example: averages of 0.2 and 0.7 give intensities of 0.4 and 1.
			float mouthOpenAmount = Mathf.Min(1, audioAverages[i] * 2f); // Multiply by some scalar to open it more

			if(speechAnimator != null)
			{
				speechAnimator.SetIntensity(mouthOpenAmount);
			}

			yield return new WaitForSeconds(waitBetweenPulses);
		}
		
		if(speechAnimator != null)
		{
			// Closes the mouth after the last chunk.
			speechAnimator.SetIntensity(0);
		}
	}

	private ISpeechAnimator getSpeechAnimator(SpeakerDefinition speaker)
	{
		// An override wins only when it is set to a non-null animator.
		if(_speechAnimatorOverrides.ContainsKey(speaker.SpeakerName) 
		   && _speechAnimatorOverrides[speaker.SpeakerName] != null)
		{
			return _speechAnimatorOverrides[speaker.SpeakerName];
		}
		else
		{
			return speaker.SpeechAnimator;
		}
	}

	/// <summary>
	/// Returns a list of average audio magnitude chunks from the specified audio clip
	/// </summary>
	/// <returns>The audio sample data averages.</returns>
	/// <param name="audioClip">Audio clip.</param>
	/// <param name="averagePeriod">Average period.</param>
	private List<float> getAudioSampleDataAverages(AudioClip audioClip, float averagePeriod = 0.1f)
	{
		List<float> averages = new List<float>();
		// Interleaved data, with one float per channel for each sample frame.
		float[] audioData = new float[audioClip.samples * audioClip.channels];
		audioClip.GetData(audioData, 0);

		// This equals frequency times channels. For example, a 44100 Hz stereo clip gives 88200,
		// so a 0.1 s period gives 8820 floats per chunk.
		float samplesPerSecond = audioData.Length / audioClip.length;
		int numSamplePerAverage = Mathf.RoundToInt(samplesPerSecond * averagePeriod);

		// Only whole chunks are averaged. A 2.05 s clip of that kind has 180810 floats, which
		// gives 20 chunks and drops the last 4410 floats.
		int countToAverageUpTo = Mathf.FloorToInt((float)audioData.Length / numSamplePerAverage);

		for(int i = 0; i < countToAverageUpTo; i++)
		{
			float averageTotal = 0;
			int startingIndex = i * numSamplePerAverage;

			for(int j = startingIndex; j < startingIndex + numSamplePerAverage && j < audioData.Length; j++)
			{
				averageTotal += Mathf.Abs(audioData[j]);
			}

			// The mean absolute amplitude of the chunk, which falls between 0 and 1 for Unity's
			// float sample data.
			averages.Add(averageTotal / numSamplePerAverage);
		}

		return averages;
	}

	/// <summary>
	/// Determines whether the numbered test clip ([0-9]) with the specified id has been listened to
	/// </summary>
	/// <returns><c>true</c> if this instance has unheard speech with name; otherwise, <c>false</c>.</returns>
	/// <param name="sequenceName">Sequence name.</param>
	public bool HasUnheardSpeechWithNameVariant(string sequenceName)
	{
		SpeechSequence sequence = GetSequence(sequenceName);

		// True when the name resolves to a sequence with a play count of zero. Without an exact
		// match, GetSequence already prefers the least-played prefix variant, so this is true
		// while any such variant is still unheard.
		if(sequence != null && GetPlayCount(sequence.SequenceName) == 0)
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Determines whether there's speech with the specified numbered test clip ([0-9])
	/// </summary>
	/// <returns><c>true</c> if there's speech with name; otherwise, <c>false</c>.</returns>
	/// <param name="sequenceName">Sequence name.</param>
	public bool HasSpeechWithNameVariant(string sequenceName)
	{
		SpeechSequence sequence = GetSequence(sequenceName);

		if(sequence != null)
		{
			return true;
		}

		return false;
	}

	public int GetMinListenCountOfSequence(string sequenceName)
	{
		SpeechSequence sequence = GetSequence(sequenceName);
		// For a prefix without an exact match, this gives the lowest play count among the matching
		// variants, because GetSequence picks from those.
		return GetPlayCount(sequence.SequenceName);
	}

	public SpeechSequence GetSequence(string sequenceName)
	{
		// Exact match
		for(int i = 0; i < _speechSequences.Count; i++)
		{
			if(_speechSequences[i].SequenceName == sequenceName)
			{
				return _speechSequences[i];
			}
		}
	
		// Get lowest variant count
		List<SpeechSequence> potentialSequences = new List<SpeechSequence>();
		// Set this high so the first prefix match sets the minimum, unless its count reaches this
		// value.
		int lowestPlayCount = 1000000;
		
		for(int i = 0; i < _speechSequences.Count; i++)
		{
			// Example: with "Taunt1" played twice and "Taunt2" and "Taunt3" unplayed, asking for
			// "Taunt" returns Taunt2 or Taunt3 at random.
			if(_speechSequences[i].SequenceName.StartsWith(sequenceName))
			{
				int playCount = GetPlayCount(_speechSequences[i].SequenceName);

				if(playCount == lowestPlayCount)
				{
					potentialSequences.Add(_speechSequences[i]);
				}
				else if(playCount < lowestPlayCount)
				{
					lowestPlayCount = playCount;

					potentialSequences.Clear();
					potentialSequences.Add(_speechSequences[i]);
				}
			}
		}

		if(potentialSequences.Count > 0)
		{
			// Random.Range with int bounds excludes the upper bound, so the result is a valid
			// index.
			return potentialSequences[Random.Range(0, potentialSequences.Count)];
		}
		else
		{
			return null;
		}
	}

	private int GetPlayCount(string sequenceName)
	{
		if(_sequencePlayCounts.ContainsKey(sequenceName))
		{
			return _sequencePlayCounts[sequenceName];
		}
		else
		{
			return 0;
		}
	}

	public SpeakerDefinition GetSpeakerDefinition(SpeakerNames speakerName)
	{
		for(int i = 0; i < SpeakerDefinitions.Length; i++)
		{
			if(SpeakerDefinitions[i].SpeakerName == speakerName)
			{
				return SpeakerDefinitions[i];
			}
		}

		// A speaker with no definition raises an exception here instead of being skipped.
		throw new System.NotImplementedException("No voice defined for: " + speakerName);
	}

	public List<SpeechSequence> ReadSpreadsheetsFromDisk()
	{
		List<SpeechSequence> sequences = new List<SpeechSequence>();
		SpeechSequence currentSequence = null;

		for(int i = 0; i < PathsUnderResources.Length; i++)
		{
			string fileContents = (Resources.Load(PathsUnderResources[i]) as TextAsset).text;
			// Where NewLine is "\r\n", each character splits separately and leaves empty entries,
			// which the blank-line check below skips.
			string[] lines = fileContents.Split(System.Environment.NewLine.ToCharArray());

			for(int j = 1; j < lines.Length; j++) // Start at 1 to avoid headers
			{
				if(string.IsNullOrEmpty(lines[j].Trim()))
				{
					continue;
				}

				string[] lineParts = lines[j].Split("\t".ToCharArray());

				// New sequence
				if(string.IsNullOrEmpty(lineParts[0].Trim()) == false)
				{
					currentSequence = new SpeechSequence();
					currentSequence.Sentences = new List<SpeechSentence>();
					currentSequence.SequenceName = lineParts[0].Trim();
					sequences.Add(currentSequence);
				}

				if(string.IsNullOrEmpty(lineParts[1].Trim()) == false)
				{
					SpeechSentence sentence = new SpeechSentence();
					// Enum.Parse throws for a speaker name that is not in SpeakerNames.
					sentence.SpeakerName = (SpeakerNames) System.Enum.Parse(typeof(SpeakerNames), lineParts[1].Trim());
					sentence.SpeechText = lineParts[2].Trim();
					// A blank or non-numeric delay parses as 0.
					float.TryParse(lineParts[3].Trim(), out sentence.DelayBeforeNext);
					currentSequence.Sentences.Add(sentence);
				}
			}
		}

		return sequences;
	}

	public Color GetSubtitleColorForSpeaker(SpeakerNames speakerName)
	{
		// Throws through GetSpeakerDefinition for a speaker with no definition.
		return GetSpeakerDefinition(speakerName).SubtitleColor;
	}

}
