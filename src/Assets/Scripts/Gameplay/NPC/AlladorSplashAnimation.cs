/*
 * Public methods that each play one of three audio sources, plus one that loads the scene named
 * Gameplay with Application.LoadLevel.
 */
using UnityEngine;

public class AlladorSplashAnimation : MonoBehaviour {
    public AudioSource WhooshAudio;
    public AudioSource BarkAudio;
    public AudioSource ZapAudio;

    public void PlayWhooshSound()
    {
        WhooshAudio.Play();
    }
    public void PlayBarkSound()
    {
        BarkAudio.Play();
    }
    public void PlayZapSound()
    {
        ZapAudio.Play();
    }


    public void GoToNextScene()
    {
        Application.LoadLevel("Gameplay");
    }

}
