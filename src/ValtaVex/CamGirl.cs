/*
 * One shared orthographic camera looking straight down, plus static access to an XInput gamepad.
 * Reset creates the camera object on its first call and reorients it on every call. SetSize,
 * SetPos and SetZoom expect Reset to have run, while SetActive does nothing before then. The
 * component's OnGUI draws the onboard camera window while that view is active.
 */
using SharpDX.XInput;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class CamGirl : MonoBehaviour
    {
        public static CamGirl camgirl;
        public Camera cam;
        public static Controller controller = new Controller();

        public static bool HasGamepad => controller.IsConnected;

        public static Gamepad GetPad()
        {
            controller.GetState(out var state);
            return state.Gamepad;
        }

        public static void Reset()
        {
            if (camgirl == null)
            {
                var obj = new GameObject("CamGirl");
                camgirl = obj.AddComponent<CamGirl>();
                camgirl.cam = obj.AddComponent<Camera>();
            }
            camgirl.cam.orthographic = true;
            // A 90 degree turn about x points the camera's forward along negative y, down onto the
            // map's x-z ground plane.
            camgirl.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        }

        public static void SetActive(bool on)
        {
            if (camgirl != null)
            {
                camgirl.cam.enabled = on;
            }
        }

        public static void SetSize(float x, float y, float w, float h)
        {
            // The rect is in viewport fractions, so 0, 0, 0.5, 0.5 fills the lower-left quarter of
            // the screen.
            camgirl.cam.rect = new Rect(x, y, w, h);
        }

        public static void SetPos(Vector3 groundPos)
        {
            // Only x and z follow the ground point; the camera keeps its height.
            var pos = camgirl.transform.position;
            pos.x = groundPos.x;
            pos.z = groundPos.z;
            camgirl.transform.position = pos;
        }

        public static void SetZoom(float size)
        {
            // For an orthographic camera this is half the visible height in world units.
            camgirl.cam.orthographicSize = size;
        }

        public void OnGUI()
        {
            if (OnboardCam.ViewingOnboard)
            {
                OnboardCam.DoWindowContents();
            }
        }
    }
}
