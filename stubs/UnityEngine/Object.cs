// Stand-in for the engine's Object: engine null semantics (a destroyed object equals null), Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// This gives just the name, whereas Unity adds the type in brackets after it.
        /// </summary>
        public override string ToString() => name;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        // Inside a frame step the object goes at the end of the frame, as in the engine; outside one at once.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (Engine.InStep)
            {
                Engine.QueueDestroy(obj);
            }
            else
            {
                Engine.DestroyNow(obj);
            }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    Component found = go.GetComponent(type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        // The clone keeps its local position under the new parent, as the engine's Instantiate(original, parent) does.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // An object outside a GameObject tree is copied member-wise only, so its lists and
                // arrays stay shared with the original, whereas Unity's copy gets its own.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (Object made in map.Values)
            {
                if (made is Component c && !(made is Transform))
                {
                    RemapFields(c, map);
                }
            }
            if (parent != null)
            {
                root.transform.SetParentSilently(parent, false);
            }
            if (root.activeInHierarchy)
            {
                Engine.Activate(root);
            }
            return (T)map[original];
        }

        // Copies the object tree with fresh transforms; the components are member-wise copies whose engine state is reset.
        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.activeSelf, source.transform is RectTransform);
            map[source] = copy;
            Transform from = source.transform;
            Transform to = copy.transform;
            to.CopyLocalFrom(from);
            map[from] = to;
            for (int i = 1; i < source.components.Count; i++)
            {
                Component c = (Component)source.components[i].MemberwiseClone();
                c.Attach(copy);
                map[source.components[i]] = c;
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentSilently(to, false);
            }
            return copy;
        }

        // Fields that point into the copied tree point at the copies; lists, arrays and UnityEvents are copied so the clone owns them.
        private static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    // The engine does not copy delegates (event subscriptions) into a clone.
                    object remapped = value is Delegate ? null : Remap(value, map);
                    if (!ReferenceEquals(value, remapped))
                    {
                        f.SetValue(c, remapped);
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Events.UnityEvent e:
                    return e.Copy();
                case Array array:
                    Array arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < arrayCopy.Length; i++)
                    {
                        arrayCopy.SetValue(Remap(arrayCopy.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(Remap(item, map));
                    }
                    return listCopy;
                default:
                    return value;
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            // The new instance is named after its type here, while in Unity it starts with an
            // empty name.
            instance.name = typeof(T).Name;
            return instance;
        }
    }
}
