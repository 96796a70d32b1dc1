using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// What the start builds its scenes and prefabs with, as the Unity editor's files held them: named objects,
/// the reference fields a scene file wired filled with the children named after those fields, and the blank
/// placeholder art, sounds and clips.
/// </summary>
public static class StartTool
{
    /// <summary>A new object under parent (none: a scene root), at the parent's origin.</summary>
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
        }
        return go;
    }

    /// <summary>A new object holding T: a button gets its collider, a tween starts disabled.</summary>
    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        return Add<T>(Child(parent, name));
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return (T)Add(go, typeof(T));
    }

    static Component Add(GameObject go, Type type)
    {
        Component component = go.GetComponent(type);
        if (component == null)
        {
            component = go.AddComponent(type);
        }
        if (component is UIEventListener && go.GetComponent<BoxCollider>() == null)
        {
            go.AddComponent<BoxCollider>();
        }
        if (component is UITweener)
        {
            ((UITweener)component).enabled = false;
        }
        return component;
    }

    /// <summary>count objects named name0, name1, ... under parent, each holding T.</summary>
    public static T[] Children<T>(GameObject parent, string name, int count) where T : Component
    {
        T[] children = new T[count];
        for (int i = 0; i < count; i++)
        {
            children[i] = Child<T>(parent, name + i);
        }
        return children;
    }

    /// <summary>
    /// Fills the empty serialized reference fields of component with the child named after the field, made
    /// when there is none: objects, engine and NGUI parts, and the game's own panels (UI_...), which are wired
    /// the same way. Arrays and assets (prefabs, settings, art) are set by the scene itself.
    /// </summary>
    public static T Wire<T>(T component) where T : Component
    {
        for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                if (field.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
                if (field.GetValue(component) as UnityEngine.Object != null) continue;
                Type fieldType = field.FieldType;
                bool isPart = fieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(fieldType) && (fieldType.Assembly == typeof(Component).Assembly || fieldType.Name.StartsWith("UI_")));
                if (!isPart) continue;
                GameObject child = Find(component.gameObject, field.Name);
                bool made = child == null;
                if (made)
                {
                    child = Child(component.gameObject, field.Name);
                }
                if (fieldType == typeof(GameObject))
                {
                    field.SetValue(component, child);
                    continue;
                }
                Component part = Add(child, fieldType);
                field.SetValue(component, part);
                if (made && fieldType.Assembly != typeof(Component).Assembly)
                {
                    Wire(part);
                }
            }
        }
        return component;
    }

    /// <summary>The first object named name under parent, at any depth.</summary>
    static GameObject Find(GameObject parent, string name)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.name == name) return child.gameObject;
            GameObject found = Find(child.gameObject, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>The loading cover each scene holds: its "LoadingAnimation" clip and the collider that blocks input.</summary>
    public static UI_LoadingUI LoadingCover(GameObject parent)
    {
        GameObject cover = Child(parent, "LoadingUI");
        Animation animation = Add<Animation>(cover);
        animation.clip = Clip("LoadingAnimation", 1f);
        animation.AddClip(animation.clip, animation.clip.name);
        UI_LoadingUI loading = Add<UI_LoadingUI>(cover);
        loading.boxCollider = Add<BoxCollider>(cover);
        loading.boxCollider.size = new Vector3(Screen.width, Screen.height, 1f);
        return loading;
    }

    public static Texture2D Texture(string name)
    {
        Texture2D texture = new Texture2D();
        texture.name = name;
        return texture;
    }

    public static AudioClip Sound(string name)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        return clip;
    }

    public static AnimationClip Clip(string name, float length)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }
}
