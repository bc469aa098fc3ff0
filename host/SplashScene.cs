// Builds the "Splash" scene: the Allador logo with its three sounds. Its animation is not simulated: the events that
// play the sounds and go on to the Gameplay scene come from the host's `anim` command.
using UnityEngine;

namespace CloneDroneHost
{
    public static class SplashScene
    {
        public const string RootName = "Splash";

        public static GameObject Build()
        {
            GameObject root = new GameObject(RootName);
            root.SetActive(false);
            AlladorSplashAnimation splash = Kit.Add<AlladorSplashAnimation>("AlladorSplash", root.transform);
            splash.WhooshAudio = Sound("Whoosh", splash.transform);
            splash.BarkAudio = Sound("Bark", splash.transform);
            splash.ZapAudio = Sound("Zap", splash.transform);
            root.SetActive(true);
            return root;
        }

        static AudioSource Sound(string name, Transform parent)
        {
            AudioSource source = Kit.Add<AudioSource>(name, parent);
            source.clip = Kit.Clip(name, 0.5f);
            return source;
        }
    }
}
