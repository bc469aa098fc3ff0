// The running game: the Gameplay scene, the frame loop and the typed commands of DESIGN.md. Program and the tests
// drive it the same way. Prints a line for each sound started, URL opened, error logged, and quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CloneDroneHost
{
    /// <summary>
    /// Start must be called once before Execute, Frame or any query. It subscribes the handlers,
    /// builds the prefabs and the Gameplay scene, and runs one frame. Dispose removes the same
    /// handlers and resets EngineLoop, so a later session does not print through this one's writer.
    /// </summary>
    public class GameSession : IDisposable
    {
        private readonly HostSettings _settings;
        private readonly TextWriter _output;
        /// <summary>
        /// Built once in Start and passed to every Gameplay rebuild, so prefab templates are shared
        /// across level loads.
        /// </summary>
        private Prefabs _prefabs;
        /// <summary>
        /// The root of the current scene. loadRequestedLevel replaces it, and Find and PathOf
        /// resolve paths against it.
        /// </summary>
        private GameObject _scene;
        /// <summary>
        /// A pending level name set by onLevelLoadRequested, applied only after a frame or a
        /// delivered action finishes.
        /// </summary>
        private string _levelToLoad;

        /// <summary>
        /// Set by onQuitRequested and never cleared, so it stays true for the rest of the session.
        /// </summary>
        public bool HasQuit { get; private set; }

        public GameSession(HostSettings settings, TextWriter output)
        {
            _settings = settings;
            _output = output;
        }

        public void Start()
        {
            // Resetting the loop first keeps frames or objects left by an earlier session out of
            // this one.
            EngineLoop.Reset();
            // The data folder is set before the scene is built, so anything that reads
            // persistentDataPath while the scene is made or wakes sees the chosen folder; a null
            // DataFolder keeps the default.
            if (_settings.DataFolder != null)
            {
                Application.persistentDataPath = _settings.DataFolder;
            }
            Resources.Missing = makeMissingAsset;
            // Handlers are subscribed before Prefabs.Build and the scene build, so sounds, errors
            // and level loads raised while building are already printed or recorded.
            AudioSource.SoundStarted += onSoundStarted;
            Application.URLOpened += onURLOpened;
            Application.QuitRequested += onQuitRequested;
            Application.LevelLoadRequested += onLevelLoadRequested;
            Application.logMessageReceived += onLogMessageReceived;
            _prefabs = Prefabs.Build();
            _scene = GameplayScene.Build(_prefabs, _settings);
            // One frame runs here so the new scene gets its first update, and any level load
            // requested while building is applied.
            Frame();
        }

        public void Dispose()
        {
            AudioSource.SoundStarted -= onSoundStarted;
            Application.URLOpened -= onURLOpened;
            Application.QuitRequested -= onQuitRequested;
            Application.LevelLoadRequested -= onLevelLoadRequested;
            Application.logMessageReceived -= onLogMessageReceived;
            // Clearing the hook stops later asset lookups from calling into this disposed session.
            Resources.Missing = null;
            EngineLoop.Reset();
        }

        public void Frame()
        {
            EngineLoop.Frame();
            // A level load requested during the frame is applied only after EngineLoop.Frame
            // returns, so the scene is never swapped in the middle of a frame.
            loadRequestedLevel();
        }

        public void RunFrames(int count)
        {
            // A count of zero or less runs no frames.
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        // Runs frames for a time of the real world (unscaled), letting web requests of the game finish as it goes.
        public void Wait(float seconds)
        {
            // The count is rounded up, so at least the asked time passes. With a step of 0.02 s,
            // 0.05 s gives ceil(2.5) = 3 frames, and 0 or a negative time gives none.
            int frames = Mathf.CeilToInt(seconds / EngineLoop.FrameStep);
            for (int i = 0; i < frames; i++)
            {
                // Before each frame, pending web requests get a bounded wait, so their results can
                // be seen by that frame's updates.
                WWW.WaitAll(50);
                Frame();
            }
        }

        public void Execute(string line)
        {
            // Everything from the first '#' on is dropped, even inside quotes. The regex then
            // takes either a quoted run or a run of non-spaces, and the quotes are trimmed.
            // Example: click "Menu/Play Button" OnClick gives click, Menu/Play Button, OnClick. An
            // unclosed "abc matches as a plain word, and trimming leaves abc.
            int comment = line.IndexOf('#');
            // Words are split at spaces; a path with spaces in it goes in double quotes.
            string[] words = Regex.Matches(comment >= 0 ? line.Substring(0, comment) : line, "\"[^\"]*\"|\\S+")
                .Cast<Match>().Select(match => match.Value.Trim('"')).ToArray();
            // A blank line, or one that is only a comment, yields no words and does nothing.
            if (words.Length == 0)
            {
                return;
            }
            // Missing arguments are null. Commands that parse them then throw, int.Parse and
            // float.Parse with ArgumentNullException and Enum.Parse likewise, while unknown
            // command names are only printed.
            string arg1 = words.Length > 1 ? words[1] : null;
            string arg2 = words.Length > 2 ? words[2] : null;
            switch (words[0])
            {
                case "frames": RunFrames(int.Parse(arg1)); break;
                case "wait": Wait(parseFloat(arg1)); break;
                // A key press runs one frame at once, so that frame sees the press. hold and
                // release only change input state and wait for a later frame.
                case "key": Input.Press(parseKey(arg1)); Frame(); break;
                case "hold": Input.Hold(parseKey(arg1)); break;
                case "release": Input.Release(parseKey(arg1)); break;
                // The mouse delta and the button press are each followed by a frame for the same
                // reason as key.
                case "mouse": Input.SetMouseDelta(parseFloat(arg1), parseFloat(arg2)); Frame(); break;
                case "button": Input.PressMouseButton(int.Parse(arg1)); Frame(); break;
                // The optional fourth word is the single argument passed to the invoked method.
                case "click": click(Find(arg1), arg2, words.Length > 3 ? words[3] : null); break;
                case "set": setValue(Find(arg1), arg2); break;
                // Find runs before deliver, so a bad path throws at once instead of inside the
                // delivered action.
                case "anim": GameObject animated = Find(arg1); deliver(() => animated.SendMessage(arg2, SendMessageOptions.DontRequireReceiver)); break;
                case "play": Animator animator = Find(arg1).GetComponent<Animator>() ?? throw new ArgumentException(arg1 + " has no animator"); deliver(() => animator.Play(arg2)); break;
                // Each object gets the message with the other's collider, first A and then B.
                // collide wraps that collider in a Collision instead.
                case "trigger": sendBothWays(arg1, arg2, "OnTriggerEnter", (a, b) => collider(b)); break;
                case "untrigger": sendBothWays(arg1, arg2, "OnTriggerExit", (a, b) => collider(b)); break;
                case "collide": sendBothWays(arg1, arg2, "OnCollisionEnter", (a, b) => new Collision(collider(b))); break;
                case "show": Show(); break;
                case "state": State(); break;
                // Going through deliver means the LevelLoadRequested raised by LoadLevel is
                // applied right after, without waiting for a frame.
                case "load": deliver(() => Application.LoadLevel(arg1)); break;
                default: _output.WriteLine("unknown command: " + words[0]); break;
            }
        }

        // Finds an object by its path of names from the scene root; "Player" is the player.
        public GameObject Find(string path)
        {
            // "Player" skips the path walk and asks CharacterTracker, so it works wherever the
            // player object sits in the hierarchy.
            if (path == "Player")
            {
                FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
                if (player == null)
                {
                    throw new ArgumentException("there is no player");
                }
                return player.gameObject;
            }
            // The walk starts at the scene root, so the first segment names a child of the root,
            // not the root itself.
            Transform found = _scene.transform;
            foreach (string segment in path.Split('/'))
            {
                // "Name[i]" is the i-th child of that name, where copies of one prefab share a name.
                int bracket = segment.EndsWith("]") ? segment.LastIndexOf('[') : -1;
                // A segment that ends in ']' but has no '[' gives a bracket index of -1, so a
                // segment like "A]" is taken whole as a name with index 0.
                string name = bracket < 0 ? segment : segment.Substring(0, bracket);
                // The index counts from zero among same-named siblings. In "UI/Menu[1]", Menu[1]
                // is the second child named Menu under UI. Non-numeric text between the brackets
                // throws FormatException.
                int index = bracket < 0 ? 0 : int.Parse(segment.Substring(bracket + 1, segment.Length - bracket - 2));
                // ElementAtOrDefault returns null when there are fewer matching children than the
                // index, which the check below turns into an ArgumentException naming the full
                // path.
                found = found.Cast<Transform>().Where(child => child.name == name).ElementAtOrDefault(index);
                if (found == null)
                {
                    throw new ArgumentException("no object at " + path);
                }
            }
            return found.gameObject;
        }

        public void Show()
        {
            List<string> panels = new List<string>();
            // The Splash scene has no GameUIRoot: the last Gameplay scene's is destroyed.
            if (GameUIRoot.Instance != null)
            {
                // Only direct children of GameUIRoot are listed, and only those whose own active
                // flag is set.
                foreach (Transform panel in GameUIRoot.Instance.transform)
                {
                    if (panel.gameObject.activeSelf)
                    {
                        panels.Add(PathOf(panel));
                    }
                }
            }
            // The panels line is printed even when empty, so the output always starts with it.
            _output.WriteLine("panels: " + string.Join(", ", panels));
            foreach (Text text in _scene.GetComponentsInChildren<Text>())
            {
                if (text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    // Newlines become " / ", so each text stays on one output line.
                    _output.WriteLine(PathOf(text.transform) + ": " + text.text.Replace("\n", " / "));
                }
            }
        }

        public void State()
        {
            // The lines always come out in this order; optional lines are left out, not printed
            // empty. Floats use the invariant culture, so output does not depend on the machine's
            // locale.
            GameMode mode = GameFlowManager.Instance.GetCurrentGameMode();
            _output.WriteLine("mode: " + mode);
            _output.WriteLine("level: " + (LevelManager.Instance.GetLastSpawnedLevelID() ?? "none"));
            _output.WriteLine("lift: " + ArenaLiftManager.Instance.GetLiftTarget());
            _output.WriteLine("time scale: " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            if (player == null)
            {
                _output.WriteLine("player: none");
            }
            else
            {
                EnergySource energy = player.GetEnergySource();
                // Energy shows one decimal of the current value and none of the maximum. For
                // example, current 1.26 and maximum 3 print "energy 1.3/3". If the player has no
                // energy source, that part is left off.
                _output.WriteLine("player: position " + player.transform.position + ", " + (player.IsAlive() ? "alive" : "dead")
                    + ", weapon " + player.GetEquippedWeaponType()
                    + (energy == null ? "" : ", energy " + energy.GetCurrentEnergy().ToString("0.0", CultureInfo.InvariantCulture)
                        + "/" + energy.GetMaxEnergy().ToString("0", CultureInfo.InvariantCulture)));
            }
            _output.WriteLine("enemies alive: " + CharacterTracker.Instance.GetEnemyCharacters().Count);
            SawBlade[] sawBlades = Object.FindObjectsOfType<SawBlade>();
            if (sawBlades.Length > 0)
            {
                // Each blade is shown by its world position, with " stopped" added when its
                // component is disabled.
                _output.WriteLine("saw blades: " + string.Join(", ", sawBlades.Select(sawBlade => sawBlade.transform.position + (sawBlade.enabled ? "" : " stopped"))));
            }
            int floorSpikes = Object.FindObjectsOfType<FloorSpike>().Length;
            if (floorSpikes > 0)
            {
                _output.WriteLine("floor spikes up: " + floorSpikes);
            }
            // A living robot is a GarbageTarget too, to be garbage when it dies.
            GarbageTarget[] garbage = Object.FindObjectsOfType<GarbageTarget>()
                .Where(target => target.GetComponent<Character>() == null || !target.GetComponent<Character>().IsAlive()).ToArray();
            if (garbage.Length > 0)
            {
                // Each remaining target prints its path from the scene root followed by its State
                // value.
                _output.WriteLine("garbage: " + string.Join(", ", garbage.Select(target => PathOf(target.transform) + " " + target.State)));
            }
            // Clones and skill points are printed only when the current game mode is not None.
            if (mode != GameMode.None)
            {
                _output.WriteLine("clones: " + CloneManager.Instance.GetNumClones());
                _output.WriteLine("skill points: " + UpgradeManager.Instance.GetAvailableSkillPoints());
            }
        }

        private void click(GameObject target, string methodName, string argument)
        {
            // Components are tried in the order GetComponents returns them. The first with an
            // instance method of that name, public or not, is invoked, and the rest are skipped.
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                // If a component declares overloads of that name, GetMethod throws
                // AmbiguousMatchException.
                MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (method == null)
                {
                    continue;
                }
                ParameterInfo[] parameters = method.GetParameters();
                Type parameterType = parameters.Length == 0 ? null : parameters[0].ParameterType;
                // Only the first parameter is filled. Enums parse case-insensitively; for example,
                // "knockaside" matches KnockAside. Other types go through Convert.ChangeType with
                // the invariant culture, so "1.5" becomes a float 1.5. A parameterless method
                // ignores the argument, and a method with two or more parameters makes Invoke
                // throw for the count.
                object[] arguments = parameters.Length == 0 ? new object[0]
                    : new[] { parameterType.IsEnum ? Enum.Parse(parameterType, argument, true) : Convert.ChangeType(argument, parameterType, CultureInfo.InvariantCulture) };
                deliver(() => method.Invoke(behaviour, arguments));
                return;
            }
            // Reached only when no component on the object has a method of that name.
            throw new ArgumentException("no method " + methodName + " on " + target.name);
        }

        private void setValue(GameObject target, string value)
        {
            // Slider, then toggle, then dropdown: the first one present takes the value. These
            // setters run directly, with no deliver and no frame.
            Slider slider = target.GetComponent<Slider>();
            Toggle toggle = target.GetComponent<Toggle>();
            Dropdown dropdown = target.GetComponent<Dropdown>();
            if (slider != null)
            {
                slider.value = parseFloat(value);
            }
            else if (toggle != null)
            {
                // bool.Parse accepts "true" or "false" in any letter case and throws on anything
                // else.
                toggle.isOn = bool.Parse(value);
            }
            else if (dropdown != null)
            {
                dropdown.value = int.Parse(value);
            }
            else
            {
                throw new ArgumentException(target.name + " has no slider, toggle or dropdown");
            }
        }

        private void sendBothWays(string pathA, string pathB, string message, Func<GameObject, GameObject, object> argument)
        {
            GameObject a = Find(pathA);
            GameObject b = Find(pathB);
            // Both arguments are built before either message is sent. A missing collider on either
            // object throws before anything is delivered, so neither side gets a one-sided
            // trigger.
            object toA = argument(a, b);
            object toB = argument(b, a);
            deliver(() => a.SendMessage(message, toA, SendMessageOptions.DontRequireReceiver));
            deliver(() => b.SendMessage(message, toB, SendMessageOptions.DontRequireReceiver));
        }

        private static Collider collider(GameObject target)
        {
            Collider found = target.GetComponent<Collider>();
            // The object's own collider wins, and children are searched only when it has none.
            found = found != null ? found : target.GetComponentInChildren<Collider>();
            if (found == null)
            {
                throw new ArgumentException(target.name + " has no collider");
            }
            return found;
        }

        private void deliver(Action action)
        {
            // Reflection wraps thrown exceptions in TargetInvocationException. Rethrowing the
            // inner one through ExceptionDispatchInfo gives the caller the original exception with
            // its stack trace.
            EngineLoop.Deliver(() =>
            {
                try
                {
                    action();
                }
                catch (TargetInvocationException invocation)
                {
                    ExceptionDispatchInfo.Capture(invocation.InnerException).Throw();
                }
            });
            // A level load requested by the action is applied at once, the same way Frame applies
            // one after a frame.
            loadRequestedLevel();
        }

        private void loadRequestedLevel()
        {
            if (_levelToLoad == null)
            {
                return;
            }
            string levelName = _levelToLoad;
            // The field is cleared before building, so a load requested while the new scene builds
            // is kept for the next call rather than wiped.
            _levelToLoad = null;
            EngineLoop.UnloadScene();
            // onLevelLoadRequested lets only the Splash and Gameplay names through, so any name
            // other than Splash rebuilds Gameplay with the same prefabs and settings.
            _scene = levelName == SplashScene.RootName ? SplashScene.Build() : GameplayScene.Build(_prefabs, _settings);
        }

        // A speech clip lasts as long as its sentence takes its speaker to say; other missing clips are short.
        private static Object makeMissingAsset(string path)
        {
            if (!path.StartsWith("Audio/"))
            {
                return null;
            }
            // For example, "Audio/Intro3" gives clip name "Intro3".
            string clipName = path.Substring("Audio/".Length);
            return Kit.Clip(clipName, speechSeconds(clipName));
        }

        private static float speechSeconds(string clipName)
        {
            SpeechAudioManager speech = SpeechAudioManager.Instance;
            // This tries ever longer runs of trailing digits as the sentence index. For "Intro12",
            // it first tries sequence "Intro1" index 2, then "Intro" index 12. It stops at a
            // non-digit, or when only one character would be left for the name. The first existing
            // sequence with that many sentences wins. Without a SpeechAudioManager, for example in
            // the Splash scene, it returns 0.6 s straight away.
            for (int digits = 1; speech != null && digits < clipName.Length && char.IsDigit(clipName[clipName.Length - digits]); digits++)
            {
                string sequenceName = clipName.Substring(0, clipName.Length - digits);
                // A run of digits too long for an int makes int.Parse throw OverflowException.
                int index = int.Parse(clipName.Substring(clipName.Length - digits));
                // The spreadsheets are read again on every try.
                SpeechSequence sequence = speech.ReadSpreadsheetsFromDisk().FirstOrDefault(s => s.SequenceName == sequenceName);
                if (sequence != null && index < sequence.Sentences.Count)
                {
                    SpeechSentence sentence = sequence.Sentences[index];
                    int words = sentence.SpeechText.Split(' ').Length;
                    // Words times 60 over words per minute, with a floor of 0.5 s. At the 150 wpm
                    // that BuildSpeech gives every speaker, 10 words last 4 s, and 1 word gives
                    // 0.4, raised to 0.5.
                    return Mathf.Max(0.5f, words * 60f / speech.GetSpeakerDefinition(sentence.SpeakerName).WordsPerMinute);
                }
            }
            return 0.6f;
        }

        private void onSoundStarted(AudioSource source, AudioClip clip)
        {
            // Volume prints with up to two decimals and no trailing zeros, so 0.8 prints "0.8" and
            // 1 prints "1".
            _output.WriteLine("sound " + (clip == null ? "(none)" : clip.name) + " volume " + source.volume.ToString("0.##", CultureInfo.InvariantCulture));
        }

        private void onURLOpened(string url)
        {
            _output.WriteLine("url " + url);
        }

        private void onQuitRequested()
        {
            HasQuit = true;
            _output.WriteLine("quit");
        }

        private void onLevelLoadRequested(string levelName)
        {
            // An unknown name is logged as an error, which onLogMessageReceived prints as an
            // "error:" line, and no load is queued.
            if (levelName != GameplayScene.RootName && levelName != SplashScene.RootName)
            {
                Debug.LogError("Scene '" + levelName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            _levelToLoad = levelName;
        }

        private void onLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            // Warnings and plain logs are dropped. An exception prints as "exception: " followed
            // by its message.
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                _output.WriteLine(type.ToString().ToLowerInvariant() + ": " + condition);
            }
        }

        public string PathOf(Transform target)
        {
            List<string> names = new List<string>();
            // The path stops below the scene root, matching what Find expects. An object outside
            // the scene gives the full path from its top-level ancestor. No [i] index is added, so
            // same-named siblings print alike.
            for (Transform current = target; current != null && current != _scene.transform; current = current.parent)
            {
                names.Insert(0, current.name);
            }
            return string.Join("/", names);
        }

        private static KeyCode parseKey(string name)
        {
            // Matching ignores letter case, so "space" gives KeyCode.Space, and an unknown name
            // throws ArgumentException.
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        private static float parseFloat(string text)
        {
            // The invariant culture means "0.5" parses the same on every machine, whatever its
            // decimal separator.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
