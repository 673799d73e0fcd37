// Stand-in for the game host (Verse): only what this program calls; debug tools, preferences and screen state.
using System;
using UnityEngine;

namespace Verse
{
    [AttributeUsage(AttributeTargets.Field)]
    public partial class TweakValueAttribute : Attribute
    {
        public string category;
        public float min, max;
        public TweakValueAttribute(string category, float min = 0f, float max = 100f) { this.category = category; this.min = min; this.max = max; }
    }

    public enum DebugActionType { Action, ToolMap, ToolMapForPawns, ToolWorld }

    [Flags]
    public enum AllowedGameStates { Invalid = 0, Entry = 1, Playing = 2, WorldRenderedNow = 4, IsCurrentlyOnMap = 8, HasGameCondition = 16, PlayingOnMap = Playing | IsCurrentlyOnMap }

    [AttributeUsage(AttributeTargets.Method)]
    public partial class DebugActionAttribute : Attribute
    {
        public string category, name;
        public DebugActionType actionType;
        public AllowedGameStates allowedGameStates = AllowedGameStates.Playing;
        public DebugActionAttribute(string category = null, string name = null) { this.category = category; this.name = name; }
    }

    public static partial class DebugSettings
    {
        public static bool godMode, fastResearch;
    }

    public static partial class DebugViewSettings
    {
        public static bool drawSnow = true;
    }

    public static partial class Prefs
    {
        public static bool DevMode;
        public static float UIScale = 1f;
    }

    public static partial class UnityData
    {
        /// <summary>
        /// Always false in this stub, where the game reports whether it runs in the Unity editor.
        /// </summary>
        public static bool isEditor => false;
    }

    public static partial class UI
    {
        public static int screenWidth = 1920, screenHeight = 1080;
        /// <summary>
        /// Uses raw GUI pixel coordinates as the cell, unlike the game, which projects the mouse
        /// through the camera onto the map.
        /// </summary>
        public static IntVec3 MouseCell() => new IntVec3((int)Event.current.mousePosition.x, 0, (int)Event.current.mousePosition.y);
    }

    public static partial class Mouse
    {
        public static bool IsOver(Rect rect) => rect.Contains(Event.current.mousePosition);
    }
}
