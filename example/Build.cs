/*
 * Creates GameObjects and components in code, so that scene and prefab builders can assemble
 * hierarchies without editor data. Obj is the base constructor. Ui adds a RectTransform to an Obj,
 * and Rect, Text, Image and Button are all built on Ui, so each UI helper returns an object
 * already parented under the given transform. At and Set are extension methods that return their
 * target, which lets builders place an object and fill its fields in one chained expression.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Small helpers for making the objects that the game's scenes and prefabs hold.</summary>
public static class Build
{
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // Passing false for worldPositionStays keeps the local transform at its defaults under the
        // new parent, so a later At sets a position relative to that parent.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        var go = Obj(name, parent, components);
        // Rect casts go.transform to RectTransform, so it depends on this added component becoming
        // the object's transform.
        go.AddComponent<RectTransform>();
        return go;
    }

    public static RectTransform Rect(string name, Transform parent) => (RectTransform)Ui(name, parent).transform;

    public static Text Text(string name, Transform parent, string text = "")
    {
        var t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent) => Ui(name, parent).AddComponent<Image>();

    /// <summary>A button whose onClick calls handler, wired as a scene wires it.</summary>
    public static Button Button(string name, Transform parent, UnityAction handler, string label = null)
    {
        var b = Ui(name, parent, typeof(Image)).AddComponent<Button>();
        // A null handler leaves onClick empty; the idle UI's buttons are built this way.
        if (handler != null) b.onClick.AddPersistentListener(handler);
        // The label is a child named "Text", and Host paths such as Shop/Back/Text reach it.
        if (label != null) Text("Text", b.transform, label);
        return b;
    }

    public static MeshRenderer Renderer(string name, Transform parent, params string[] materials)
    {
        var r = Obj(name, parent).AddComponent<MeshRenderer>();
        // Makes one new Material per name, in the order given. An empty list gives a renderer with
        // no materials.
        r.materials = Array.ConvertAll(materials, m => new Material(m));
        return r;
    }

    public static Collider Trigger(GameObject go)
    {
        var c = go.AddComponent<BoxCollider>();
        c.isTrigger = true;
        return c;
    }

    public static GameObject At(this GameObject go, float x, float y, float z)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>Sets a serialized field, private or not, as a scene's loader does.</summary>
    public static T Set<T>(this T target, string field, object value)
    {
        FieldInfo f = null;
        // The loop walks up the base types because GetField with NonPublic does not return private
        // fields declared on a base class. It stops at the first type that declares the name.
        for (var t = target.GetType(); f == null && t != null; t = t.BaseType)
            f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // A misspelt field name fails here, while the scene is being built, rather than leaving
        // the field null.
        if (f == null) throw new ArgumentException(target.GetType().Name + " has no field " + field);
        f.SetValue(target, value);
        return target;
    }
}
