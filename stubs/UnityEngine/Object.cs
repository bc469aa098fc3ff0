// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, Transform:
// the plain object model that the game's scripts run on. Not Unity; only the members the game and host call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public sealed class GameObject : Object
    {
        public Transform transform { get; internal set; }
    }

    public class Transform : Component
    {
    }
}
