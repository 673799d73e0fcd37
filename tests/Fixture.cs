using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Host
    {
        static Host()
        {
            GenFilePaths.ConfigFolderPath = Path.Combine(Path.GetTempPath(), "program-tests-" + System.Guid.NewGuid().ToString("N"));
            Start.Boot();
        }

        public static void Boot() { }

        public static Map NewMap(int colonists = 0)
        {
            Boot();
            return Start.NewGame(30, colonists);
        }

        // Draws the window's contents once, then clicks the control drawn with this label and draws again.
        public static void Click(System.Action<Rect> draw, string label)
        {
            var rect = new Rect(0, 0, 900, 700);
            Event.current = new Event { type = EventType.Repaint };
            Widgets.drawn.Clear();
            draw(rect);
            Rect target = Widgets.drawn.First(d => d.label == label).rect;
            Event.current = new Event { type = EventType.MouseDown, mousePosition = target.center };
            Widgets.drawn.Clear();
            draw(rect);
            Event.current = new Event { type = EventType.Repaint };
        }
    }
}
