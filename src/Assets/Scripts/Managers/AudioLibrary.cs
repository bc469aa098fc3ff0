/*
 * Defines a serializable pair of a clip and a mixer group, and a singleton library of such entries
 * that is filled in the inspector and read by gameplay code. Entries declared as arrays go to play
 * calls that accept a set of clips, and single entries go to the one-clip overloads.
 */
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Pairs a clip with the mixer group it is routed to. SpeechAudioManager also builds these at
/// runtime from a speaker's clip and mixer group.
/// </summary>
[System.Serializable]
public class AudioClipDefinition
{
	public AudioClip Clip;
	public AudioMixerGroup MixerGroup;
}

/// <summary>
/// Holds no logic. Other code reaches these fields through Singleton&lt;AudioLibrary&gt;.Instance,
/// so each entry must be assigned in the scene before it is played.
/// </summary>
public class AudioLibrary : Singleton<AudioLibrary>
{
	public AudioClipDefinition[] CombatMusic;
	public AudioClipDefinition[] VictoryMusic;
	public AudioClipDefinition[] UpgradeRoomMusic;
	public AudioClipDefinition EmperorSpeechMusic;
	public AudioClipDefinition EmperorSpeechEndRiser;
	public AudioClipDefinition GhostSpeechMusic;
	public AudioClipDefinition[] BeginSwordSwings;
	public AudioClipDefinition[] SwordSwingsVertical;
	public AudioClipDefinition SwordSwingHorizontal;
	public AudioClipDefinition SwordSwingAirCleave;
	public AudioClipDefinition[] SwordImpacts;
	public AudioClipDefinition[] SwordBlocks;
	public AudioClipDefinition SwordHitGround;
	public AudioClipDefinition[] BodyPartsHitGround;
	public AudioClipDefinition JumpUp;
	public AudioClipDefinition[] ArrowFlyBy;
	public AudioClipDefinition BowDraw;
	public AudioClipDefinition BowRelease;
	public AudioClipDefinition[] ArrowImpactCut;
	public AudioClipDefinition[] ArrowImpactGround;
	public AudioClipDefinition[] ArrowHitSword;
	public AudioClipDefinition[] Footstep;
	public AudioClipDefinition[] FootstepMetal;
	public AudioClipDefinition[] FootstepRobot;
	public AudioClipDefinition RoundStart;
	public AudioClipDefinition RoundVictory;
	public AudioClipDefinition RoundDefeat;
	public AudioClipDefinition[] MortarProjectileLand;
	public AudioClipDefinition[] MortarExplosion;
	public AudioClipDefinition[] MortarFire;
	public AudioClipDefinition[] MortarWalkerExplosion;
	public AudioClipDefinition LiftTravel;
	public AudioClipDefinition LiftArrived;
	public AudioClipDefinition LiftStarted;
	public AudioClipDefinition ForcefieldHum;
	public AudioClipDefinition ForcefieldRepulse;
	public AudioClipDefinition ForcefieldOverload;
	public AudioClipDefinition GarbageHelicopterLoop;
	public AudioClipDefinition EmperorLand;
	public AudioClipDefinition SpiderLand;
	public AudioClipDefinition GhostWin1HumansEscapedSound;
	public AudioClipDefinition ActivateClone;
	public AudioClipDefinition[] Welding;
	public AudioClipDefinition PushEnergy;
	public AudioClipDefinition CloneDroneRiser;
	public AudioClipDefinition CloneDroneIntro;
	public AudioClipDefinition[] UpgradeButtonClicked;
	public AudioClipDefinition JetpackActivate;
	public AudioClipDefinition JetpackLoop;
	public AudioClipDefinition JetpackDisengage;

	public AudioClipDefinition DifficultyShiftHorn;

	/// <summary>
	/// SettingsMenu plays this through PlayClipGlobal when the sound volume slider moves, at most
	/// once per MinWaitBetweenSoundTests.
	/// </summary>
	public AudioClipDefinition[] SoundVolumeTest;
}
