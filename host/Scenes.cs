/*
 * Registers a builder for every scene name that the game loads. Each builder makes only what the
 * scripts look up or dereference, plus a camera tagged MainCamera; the builders live in the
 * Scenes*.cs files beside this one.
 */
using UnityEngine;

internal static partial class Scenes
{
    public static void Register()
    {
        RegisterFront();
        RegisterEquip();
        RegisterNight();
        RegisterDay();
        Engine.RegisterScene("Menu", () => new GameObject("Menu").AddComponent<MenuGUI>());
    }
}
