/*
 * Holds the plain data for one parsed speech line and for a named, ordered list of such lines,
 * with a scan for whether a speaker has any line.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeechSentence 
{
	public SpeakerNames SpeakerName;
	public string SpeechText;
	public float DelayBeforeNext;
}

public class SpeechSequence
{
	public string SequenceName;
	public List<SpeechSentence> Sentences;

	/// <summary>
	/// Sentences must be assigned before this is called, because the scan reads it directly.
	/// </summary>
	public bool ContainsSpeaker(SpeakerNames speakerName)
	{
		for(int i = 0; i < Sentences.Count; i++)
		{
			if(Sentences[i].SpeakerName == speakerName)
			{
				return true;
			}
		}

		return false;
	}
}
