// Builds the "Gameplay" scene the way Unity loads one: everything is made under an inactive root and wired, then the
// root is activated so that every Awake sees its fields set. Art is placeholder; only values the rules read are set.
using UnityEngine;

namespace CloneDroneHost
{
    public class HostSettings
    {
        public string DataFolder;
        public string UpdateUrl;
    }

    public static partial class GameplayScene
    {
        public const string RootName = "Gameplay";

        public static GameObject Build(Prefabs prefabs, HostSettings settings)
        {
            GameObject root = new GameObject(RootName);
            root.SetActive(false);
            GameUIRoot ui = BuildUI(root.transform, prefabs);
            BuildManagers(root.transform, prefabs, ui, settings);
            BuildSetPieces(root.transform, prefabs, ui);
            root.SetActive(true);
            return root;
        }
    }
}
