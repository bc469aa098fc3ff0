// Helpers the host uses to lay out the placeholder scene: plain objects, labels, silent clips, blank sprites, blocks.
using PicaVoxel;
using UnityEngine;
using UnityEngine.UI;

namespace CloneDroneHost
{
    /// <summary>
    /// Every helper parents the new object with local coordinates, so positions are relative to the
    /// given parent.
    /// </summary>
    public static class Kit
    {
        public static GameObject Make(string name, Transform parent, Vector3 localPosition = default(Vector3))
        {
            GameObject made = new GameObject(name);
            // Passing false to SetParent keeps local rather than world values, so the
            // localPosition set next is relative to the parent.
            made.transform.SetParent(parent, false);
            made.transform.localPosition = localPosition;
            return made;
        }

        public static T Add<T>(string name, Transform parent, Vector3 localPosition = default(Vector3)) where T : Component
        {
            return Make(name, parent, localPosition).AddComponent<T>();
        }

        /// <summary>
        /// Only a yaw is set, in degrees around the vertical axis, which is enough for spawn and
        /// facing points.
        /// </summary>
        public static Transform Point(string name, Transform parent, Vector3 localPosition, float yRotation = 0f)
        {
            Transform point = Make(name, parent, localPosition).transform;
            point.localEulerAngles = new Vector3(0f, yRotation, 0f);
            return point;
        }

        public static RectTransform Panel(string name, Transform parent)
        {
            // The RectTransform is added when the object is created, so UI helpers get a
            // RectTransform instead of a plain Transform.
            GameObject panel = new GameObject(name, typeof(RectTransform));
            panel.transform.SetParent(parent, false);
            return (RectTransform)panel.transform;
        }

        /// <summary>
        /// The default text is empty, and GameSession.Show skips empty texts until something fills
        /// them.
        /// </summary>
        public static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Panel(name, parent).gameObject.AddComponent<Text>();
            label.text = text;
            return label;
        }

        public static Image Picture(string name, Transform parent)
        {
            Image image = Panel(name, parent).gameObject.AddComponent<Image>();
            image.sprite = BlankSprite(name);
            return image;
        }

        public static T Control<T>(string name, Transform parent) where T : Component
        {
            return Panel(name, parent).gameObject.AddComponent<T>();
        }

        public static AudioClip Clip(string name, float seconds)
        {
            const int frequency = 8000;
            // These are mono 8000 Hz clips with round(seconds × 8000) samples and never fewer than
            // 1. For example, 0.5 s gives 4000 samples and 0 s gives 1.
            return AudioClip.Create(name, Mathf.Max(1, Mathf.RoundToInt(seconds * frequency)), 1, frequency, false);
        }

        public static AudioClipDefinition Sound(string name, float seconds = 0.5f)
        {
            AudioClipDefinition definition = new AudioClipDefinition();
            definition.Clip = Clip(name, seconds);
            return definition;
        }

        public static AudioClipDefinition[] Sounds(string name, int count, float seconds = 0.5f)
        {
            AudioClipDefinition[] definitions = new AudioClipDefinition[count];
            for (int i = 0; i < count; i++)
            {
                // Numbering starts at 1, so ("Hit", 3) makes Hit1, Hit2 and Hit3.
                definitions[i] = Sound(name + (i + 1), seconds);
            }
            return definitions;
        }

        public static Sprite BlankSprite(string name)
        {
            // This makes a 4×4 texture covering the whole sprite, with the pivot at its centre.
            Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        public static ITweenHash Hash(float seconds)
        {
            ITweenHash hash = new ITweenHash();
            hash.TimeToTravel = seconds;
            return hash;
        }

        public static MinMaxRange Range(float min, float max)
        {
            MinMaxRange range = new MinMaxRange();
            range.Min = min;
            range.Max = max;
            return range;
        }

        // Plain walls (no art) 10 m thick round a floor whose top is centred at `top` (size x by z), from 2 m below the
        // top to `height` above it; on the east side `eastGap` metres at the middle are left open.
        public static void Walls(Transform parent, Vector3 top, float x, float z, float height, float eastGap = 0f)
        {
            // The walls centre at y = top.y + (height − 2)/2 with a height of height + 2. For
            // example, top.y 0 and height 6 give centre 2 and height 8, spanning −2 to 6.
            // eastLength is half of what is left of the east side after the gap. For example, z 20
            // and gap 4 give (40 − 4)/2 = 18.
            float y = top.y + (height - 2f) * 0.5f, h = height + 2f, eastLength = (z + 20f - eastGap) * 0.5f;
            // The west wall runs z + 20, reaching 10 m past each end so it covers the corners of
            // the north and south walls.
            wall(parent, new Vector3(top.x - x * 0.5f - 5f, y, top.z), new Vector3(10f, h, z + 20f));
            // North and south walls span only x and fit between the west and east walls.
            wall(parent, new Vector3(top.x, y, top.z - z * 0.5f - 5f), new Vector3(x, h, 10f));
            wall(parent, new Vector3(top.x, y, top.z + z * 0.5f + 5f), new Vector3(x, h, 10f));
            // The two east pieces sit (gap + length)/2 from the middle. With gap 4 and length 18,
            // the offset is 11, so they cover −20 to −2 and 2 to 20, leaving z −2 to 2 open.
            wall(parent, new Vector3(top.x + x * 0.5f + 5f, y, top.z - (eastGap + eastLength) * 0.5f), new Vector3(10f, h, eastLength));
            wall(parent, new Vector3(top.x + x * 0.5f + 5f, y, top.z + (eastGap + eastLength) * 0.5f), new Vector3(10f, h, eastLength));
        }

        static void wall(Transform parent, Vector3 center, Vector3 size)
        {
            // This makes a collider-only object named "Wall", with no renderer.
            BoxCollider box = Add<BoxCollider>("Wall", parent, center);
            box.size = size;
        }

        public static Volume Block(string name, Transform parent, int x, int y, int z, Color32 color, float voxelSize = 0.1f)
        {
            // The voxel size defaults to 0.1 per voxel.
            Volume volume = Volume.CreateBlock(name, x, y, z, voxelSize, color, parent);
            return volume;
        }
    }
}
