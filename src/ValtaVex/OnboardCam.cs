/*
 * Draws an onboard-camera HUD for one registered lander as an IMGUI overlay and turns keyboard,
 * mouse and gamepad input into throttle and steering values on that lander. RegisterShip stores
 * the lander and opens the camera through CamGirl. DeregisterShip closes it only when the same
 * lander is passed. DoWindowContents is the entry point for each GUI event: it rebuilds the
 * viewport rect from the tweak fractions, draws warnings, reticles, fuel, altimeter and engine
 * gauges on repaint, and then runs DoControls. The static Lander, onboardRect and drag flags are
 * shared by all drawing and input methods, so onboardRect has to be set before any of them run.
 */
using System;
using UnityEngine;
using RimWorld;
using Verse;
using ValtaVex;
using static System.Math;
using SharpDX.XInput;

namespace ValtaVex
{
	/// <summary>
	/// The attribute makes the game run the static initializers at startup, so every HUD texture
	/// below is looked up once, before any drawing, and a missing asset is reported then.
	/// </summary>
	[StaticConstructorOnStartup]
	public static class OnboardCam
	{
		public static Texture2D DpadTx = ContentFinder<Texture2D>.Get("UI/dpad", true);
		public static Texture2D Datamosh = ContentFinder<Texture2D>.Get("UI/datamosh", true);
		public static Texture2D LandingRet = ContentFinder<Texture2D>.Get("UI/LandingRet", true);
		public static Texture2D AccelRet = ContentFinder<Texture2D>.Get("UI/AccelRet", true);
		public static Texture2D AltimFloor = ContentFinder<Texture2D>.Get("UI/AltimFloor", true);
		public static Texture2D GamepadIco = ContentFinder<Texture2D>.Get("UI/gamepad", true);
		/// <summary>
		/// Built on every read, so a change to the Opacity tweak value shows up in the next drawn
		/// frame.
		/// </summary>
		public static Color HudCol
		{
			get
			{
				Color color = Color.cyan;
				color.a = Opacity;
				return color;
			}
		}
		public static bool ViewingOnboard;
		public static float CurrentAlt;
		public static int LandingDuration;
		public static bool MouseDragging;
		public static Vector3 MouseStartPos;
		/// <summary>
		/// The four viewport values are fractions of the screen: X2 is the left edge, Y2 is the gap
		/// from the screen bottom to the viewport bottom, and W2 and H2 are the size.
		/// </summary>
		[TweakValue("_Mars_Cam", 0f, 1f)]
		public static float ViewportX2 = 0.08f;
		[TweakValue("_Mars_Cam", 0f, 1f)]
		public static float ViewportY2 = 0.33f;
		[TweakValue("_Mars_Cam", 0f, 1f)]
		public static float ViewportW2 = 0.25f;
		[TweakValue("_Mars_Cam", 0f, 1f)]
		public static float ViewportH2 = 0.4f;
		[TweakValue("_Mars_Cam", 0f, 1f)]
		public static float Opacity = 0.75f;
		/// <summary>
		/// Width in pixels of the black control strip, which is right-aligned under the viewport.
		/// </summary>
		[TweakValue("__valtavex", 0f, 1000f)]
		public static float controlwidth = 310f;
		public static Fleet_ShipLander Lander;
		/// <summary>
		/// Screen-space rect of the viewport, rebuilt at the start of each DoWindowContents call
		/// and read by every drawing helper.
		/// </summary>
		private static Rect onboardRect;
		/// <summary>
		/// Set while the left button stays held after a press on the throttle handle, and cleared
		/// in DoWindowContents once the button is up.
		/// </summary>
		private static bool draggingThrottle;
		/// <summary>
		/// Replaces any earlier lander without calling PostClose for it, then opens the view for
		/// the new one.
		/// </summary>
		public static void RegisterShip(Fleet_ShipLander current)
		{
			Lander = current;
			PostOpen();
		}
		/// <summary>
		/// A deregistration from a lander that is not the current one is ignored, so it cannot
		/// close another ship's view.
		/// </summary>
		public static void DeregisterShip(Fleet_ShipLander current)
		{
			if (Lander == current)
			{
				Lander = null;
				PostClose();
			}
		}
		public static void SetInitialSizeAndPosition()
		{
			// Mathf.Lerp(H, 0, Y2) equals H*(1-Y2), the viewport bottom. Example on a 1920x1080
			// screen with the defaults: x 153.6, bottom 723.6, height 432, top 291.6, width 480.
			onboardRect = new Rect(UI.screenWidth * ViewportX2, Mathf.Lerp(UI.screenHeight, 0f, ViewportY2) - UI.screenHeight * ViewportH2, UI.screenWidth * ViewportW2, UI.screenHeight * ViewportH2);
		}
		public static void PostClose()
		{
			CamGirl.SetActive(false);
			ViewingOnboard = false;
		}
		/// <summary>
		/// With no lander it logs an error and leaves ViewingOnboard false. Otherwise it resets and
		/// activates the camera and lifts it 50 units above the MetaOverlays altitude.
		/// </summary>
		public static void PostOpen()
		{
			if (Lander == null)
			{
				Verse.Log.Error("Tried opening onboard cam with no lander");
				return;
			}
			ViewingOnboard = true;
			CamGirl.Reset();
			CamGirl.SetActive(true);
			if (CamGirl.HasGamepad)
			{
				Verse.Log.Warning("Controller IsConnected");
			}
			Vector3 position = CamGirl.camgirl.gameObject.transform.position;
			position.y = Altitudes.AltitudeFor(AltitudeLayer.MetaOverlays) + 50f;
			CamGirl.camgirl.gameObject.transform.position = position;
		}
		public static void DoWindowContents()
		{
			if (Lander == null)
			{
				return;
			}
			// Rebuilt on every call, so screen resizes and tweak edits apply without reopening the
			// view.
			SetInitialSizeAndPosition();
			CamGirl.SetSize(ViewportX2, ViewportY2, ViewportW2, ViewportH2);
			// While either drag runs, every non-repaint event is consumed so nothing else reacts
			// to the held mouse. Repaint events must pass through or nothing would be drawn.
			if (MouseDragging || draggingThrottle)
			{
				if (Event.current.type != EventType.Repaint)
				{
					Event.current.Use();
				}
			}
			// Releasing the left button ends both drags and undoes the hidden, confined cursor set
			// at the start of a sidestick drag.
			if (!Input.GetMouseButton(0))
			{
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
				draggingThrottle = false;
				MouseDragging = false;
			}
			// A destroyed ship shows only the datamosh texture in a frame and returns early, so no
			// controls run for it.
			if (Lander.shipref.missionState == missionStatus.Destroyed)
			{
				Widgets.DrawTexturePart(onboardRect, new Rect(0f, 0f, 1f, 1f), Datamosh);
				GUI.color = Color.black;
				Widgets.DrawBox(onboardRect, 3);
				GUI.color = Color.white;
				return;
			}
			if (Lander != null)
			{
				LandingDuration = Lander.LandingDuration;
				CurrentAlt = Lander.currentAltitude;
			}
			// Drawing happens only on repaint, but the control code below runs for every event
			// type, because clicks and drags arrive as non-repaint events.
			if (Event.current.type == EventType.Repaint)
			{
				WarningStack();
				GUI.color = HudCol;
				if (Lander == null)
				{
					VelocityBox(onboardRect, 0f, 0f);
					AxisBox(onboardRect, 0f, 0f);
				}
				else
				{
					// A fixed 100x100 box centered in the viewport marks the neutral point for
					// both reticles.
					Rect rect = onboardRect;
					Rect innerRect = new Rect(0f, 0f, 100f, 100f);
					innerRect.center = rect.center;
					Widgets.DrawBox(innerRect, 1);
					VelocityBox(onboardRect, Lander.VelocityOffset.x, Lander.VelocityOffset.z);
					// While the sidestick is dragged, the raw PilotOffset is shown for direct
					// feedback; otherwise the smoothed value is used.
					if (MouseDragging)
					{
						AxisBox(onboardRect, Lander.PilotOffset.x, Lander.PilotOffset.z);
					}
					else
					{
						AxisBox(onboardRect, Lander.PilotOffsetInterp.x, Lander.PilotOffsetInterp.z);
					}
				}
				GUI.color = HudCol;
				Text.Anchor = TextAnchor.UpperCenter;
				// The landing duration is kept in ticks and is shown as seconds, centered at the
				// top of the viewport.
				Widgets.Label(onboardRect, LandingDuration.ToStringSecondsFromTicks());
				Text.Anchor = TextAnchor.UpperLeft;
				Fuel();
				Altimeter();
				EngineGauges();
				GUI.color = Color.black;
				Widgets.DrawBox(onboardRect, 3);
				GUI.color = Color.white;
			}
			// The gamepad button sits at a fixed screen position (70, 5), independent of the
			// viewport, and appears only while a pad is connected.
			Rect rect2 = new Rect(0f, 0f, 40f, 40f);
			rect2.y = 5f;
			rect2.x = 70f;
			if (CamGirl.HasGamepad && Widgets.ButtonImageFitted(rect2, GamepadIco))
			{
				Find.WindowStack.Add(new Dialog_GamepadControls());
			}
			GUI.color = Color.white;
			if (Lander == null)
			{
				return;
			}
			DoControls();
			// Clicks inside the viewport are consumed so they do not fall through to the map
			// below.
			if (Event.current.type == EventType.MouseDown && Mouse.IsOver(onboardRect))
			{
				Event.current.Use();
			}
		}
		/// <summary>
		/// Maps x and z from -1..1 to clip-local pixels inset 10 px, with z inverted because screen
		/// y grows downward. Example on a 480-wide viewport: x -1 maps to 10, 0 maps to 240, and 1
		/// maps to 470. Values outside the range clamp to the edges.
		/// </summary>
		private static void AxisBox(Rect atThis, float x, float z)
		{
			GUI.BeginClip(atThis);
			atThis = atThis.AtZero();
			Widgets.DrawBox(new Rect(0f, 0f, 10f, 10f)
			{
				center = atThis.center
			}, 1);
			Vector2 vector = default(Vector2);
			vector.x = GenMath.LerpDoubleClamped(-1f, 1f, 10f, atThis.xMax - 10f, x);
			vector.y = GenMath.LerpDoubleClamped(1f, -1f, 10f, atThis.yMax - 10f, z);
			Widgets.DrawTextureFitted(new Rect(0f, 0f, 40f, 40f)
			{
				center = vector
			}, LandingRet, 1f);
			GUI.EndClip();
		}
		/// <summary>
		/// Maps the velocity offset across the whole viewport with no inset and draws a magenta
		/// crosshair whose arms reach 50 px each way from that point.
		/// </summary>
		private static void VelocityBox(Rect atThis, float x, float z)
		{
			GUI.BeginClip(atThis);
			atThis = atThis.AtZero();
			Rect rect = atThis.ContractedBy(30f);
			Vector2 vector = default(Vector2);
			vector.x = GenMath.LerpDoubleClamped(-1f, 1f, atThis.x, atThis.xMax, x);
			vector.y = GenMath.LerpDoubleClamped(1f, -1f, atThis.y, atThis.yMax, z);
			rect.center = vector;
			Widgets.DrawLine(new Vector2(vector.x, vector.y - 50f), new Vector2(vector.x, vector.y + 50f), Color.magenta, 1f);
			Widgets.DrawLine(new Vector2(vector.x - 50f, vector.y), new Vector2(vector.x + 50f, vector.y), Color.magenta, 1f);
			GUI.EndClip();
		}
		/// <summary>
		/// Stacks warnings in 25 px rows, starting 50 px below the viewport top. Each active
		/// warning moves the next one down, so inactive warnings leave no gaps.
		/// </summary>
		private static void WarningStack()
		{
			Rect rect = onboardRect.TopPartPixels(25f);
			rect.y += 50f;
			if (Lander.collisionWarning)
			{
				GUI.color = Color.red;
				Text.Anchor = TextAnchor.MiddleCenter;
				Widgets.Label(rect, "WARNING COLLISION");
				Text.Anchor = TextAnchor.UpperLeft;
				GUI.color = Color.white;
				rect.y += 25f;
			}
			// Overspeed triggers on a horizontal velocity magnitude above 0.35, or on a fall rate
			// below -3, meaning descending faster than 3 m/s.
			if (Lander.VelocityOffset.magnitude > 0.35f || Lander.FallRate < -3f)
			{
				GUI.color = Color.red;
				Text.Anchor = TextAnchor.MiddleCenter;
				Widgets.Label(rect, "OVERSPEED");
				Text.Anchor = TextAnchor.UpperLeft;
				GUI.color = Color.white;
				rect.y += 25f;
			}
			if (Lander.FuelWarning)
			{
				GUI.color = Color.red;
				Text.Anchor = TextAnchor.MiddleCenter;
				Widgets.Label(rect, "FUEL");
				Text.Anchor = TextAnchor.UpperLeft;
				GUI.color = Color.white;
				rect.y += 25f;
			}
			if (Lander.EngineCutoff)
			{
				GUI.color = Color.magenta;
				Text.Anchor = TextAnchor.MiddleCenter;
				Widgets.Label(rect, "ENGINE CUTOFF");
				Text.Anchor = TextAnchor.UpperLeft;
				GUI.color = Color.white;
				rect.y += 25f;
			}
			if (Lander.ContactLight)
			{
				GUI.color = Color.green;
				Text.Anchor = TextAnchor.MiddleCenter;
				Widgets.Label(rect, "SURFACE CONTACT");
				Text.Anchor = TextAnchor.UpperLeft;
				GUI.color = Color.white;
				rect.y += 25f;
			}
		}
		/// <summary>
		/// Draws three gauges 40 px apart, centered under the viewport and 90 px above its bottom.
		/// All three read the same EnginePower.
		/// </summary>
		private static void EngineGauges()
		{
			void DoEngineGauge(Rect re, float power, string n)
			{
				GUI.BeginGroup(re);
				re = re.AtZero();
				Text.Font = GameFont.Tiny;
				Widgets.DrawBox(re, 1);
				// The needle runs from the left middle to the right edge at a height set by power.
				// Power 0 ends at the bottom, 1 at the top, and 0.5 gives a flat line at 25 px.
				Widgets.DrawLine(new Vector2(re.x, re.y + re.height * 0.5f), new Vector2(re.xMax, GenMath.LerpDoubleClamped(0f, 1f, re.yMax, re.y, power)), HudCol, 2f);
				Text.Anchor = TextAnchor.UpperLeft;
				Widgets.Label(re, n);
				Text.Anchor = TextAnchor.LowerLeft;
				// Power 0..1 is shown as a percentage with one decimal, for example 0.734 becomes
				// "73.4".
				Widgets.Label(re, " " + (power * 100f).ToString("0.0"));
				Text.Anchor = TextAnchor.UpperLeft;
				GUI.color = HudCol;
				Text.Font = GameFont.Small;
				GUI.EndGroup();
			}
			Rect re2 = new Rect(0f, onboardRect.yMax - 90f, 35f, 50f);
			re2 = re2.CenteredOnXIn(onboardRect);
			re2.x -= 40f;
			DoEngineGauge(re2, Lander.EnginePower, "ENG1");
			re2.x += 40f;
			DoEngineGauge(re2, Lander.EnginePower, "ENG2");
			re2.x += 40f;
			DoEngineGauge(re2, Lander.EnginePower, "ENG3");
		}
		/// <summary>
		/// Draws a scrolling altitude tape on the viewport's right edge. The displayed altitude is
		/// CurrentAlt*10, at one pixel per displayed unit, and the current reading always sits at
		/// the tape's vertical center.
		/// </summary>
		private static void Altimeter()
		{
			Rect rect = new Rect(onboardRect.xMax - 60f, onboardRect.y + 20f, 60f, onboardRect.height - 40f);
			Rect rect2 = rect.TopPartPixels(15f);
			rect2.y -= 15f;
			Text.Font = GameFont.Tiny;
			Widgets.Label(rect2, "ALT");
			Text.Font = GameFont.Small;
			Widgets.DrawLineHorizontal(rect.x, rect.y, rect.width);
			Widgets.DrawLineHorizontal(rect.x, rect.yMax, rect.width);
			Widgets.DrawLineVertical(rect.x, rect.y, rect.height);
			GUI.BeginGroup(rect);
			Rect rect3 = new Rect(0f, 0f, 60f, 5000f);
			// The zero tick sits CurrentAlt*10 px below the center. Example: tape height 392 and
			// CurrentAlt 5 put zero at 246, 50 px below center, so the center reads 50.
			rect3.yMax = rect.height / 2f + CurrentAlt * 10f;
			float yMax = rect3.yMax;
			// Ticks every 50 px are labelled 0 to 2450. Those above the group are clipped away.
			for (int i = 0; i < 50; i++)
			{
				float num = yMax - 50f * (float)i;
				Widgets.DrawLineHorizontal(0f, num, 50f);
				Widgets.Label(new Rect(0f, num, 50f, 20f), (50f * (float)i).ToString() ?? "");
			}
			Rect rect4 = new Rect(rect3.width - 20f, rect.height / 2f - 10f, 20f, 20f);
			Rect rect5 = new Rect(0f, 0f, rect3.width - 20f, 20f).CenteredOnYIn(rect4);
			Widgets.DrawBoxSolid(rect5, Color.black);
			GUI.color = HudCol;
			Widgets.DrawBox(rect5, 1);
			Widgets.Label(rect5, (CurrentAlt * 10f).ToString("0"));
			Widgets.DrawTextureFitted(rect4, AltimFloor, 1f);
			GUI.EndGroup();
			// A 30x100 vertical-speed gauge sits left of the tape. FallRate is clamped to ±10: -10
			// points at the bottom, 0 lies flat and +10 points at the top.
			Rect rect6 = new Rect(0f, 0f, 30f, 100f);
			rect6.x = rect.x - 30f;
			rect6 = rect6.CenteredOnYIn(rect);
			GUI.BeginGroup(rect6);
			rect6 = rect6.AtZero();
			Text.Font = GameFont.Tiny;
			Widgets.DrawBox(rect6, 1);
			Widgets.DrawLine(new Vector2(rect6.x, rect6.y + rect6.height * 0.5f), new Vector2(rect6.xMax, GenMath.LerpDoubleClamped(-10f, 10f, rect6.yMax, rect6.y, Lander.FallRate)), HudCol, 2f);
			Widgets.Label(rect6, Lander.FallRate.ToString("0.00") + "m/s");
			GUI.color = HudCol;
			Text.Font = GameFont.Small;
			GUI.EndGroup();
		}
		/// <summary>
		/// Draws a fuel scale on the viewport's left edge with ten evenly spaced ticks labelled 0
		/// to 90 from the bottom, a marker at the LCH4pc fraction and a percent readout.
		/// </summary>
		private static void Fuel()
		{
			Rect rect = new Rect(onboardRect.x + 10f, onboardRect.y + 20f, 40f, onboardRect.height - 40f);
			Rect rect2 = rect.TopPartPixels(15f);
			rect2.y -= 15f;
			Text.Font = GameFont.Tiny;
			Widgets.Label(rect2, "FUEL");
			Text.Font = GameFont.Small;
			Widgets.DrawLineHorizontal(rect.x, rect.y, rect.width);
			Widgets.DrawLineHorizontal(rect.x, rect.yMax, rect.width);
			Widgets.DrawLineVertical(rect.xMax, rect.y, rect.height);
			GUI.BeginGroup(rect);
			Rect rect3 = rect.AtZero();
			float yMax = rect3.yMax;
			for (int i = 0; i < 10f; i++)
			{
				float num = rect3.height / 10f;
				float num2 = yMax - num * (float)i;
				Widgets.DrawLineHorizontal(0f, num2, 40f);
				Widgets.Label(new Rect(0f, num2, 40f, 20f), (10 * i).ToString() ?? "");
			}
			GUI.EndGroup();
			// Mathf.Lerp clamps to 0..1, so the marker stays on the scale. For example, 0.25
			// places it a quarter of the way up, and out-of-range values pin it to an end.
			Widgets.DrawTextureFitted(new Rect(onboardRect.x + 40f, Mathf.Lerp(rect.yMax, rect.y, Lander.shipref.LCH4pc) - 10f, 20f, 20f), AltimFloor, 1f);
			Rect rect4 = new Rect(rect.xMax, 0f, 30f, 20f).CenteredOnYIn(rect);
			Widgets.DrawBoxSolid(rect4, Color.black);
			GUI.color = HudCol;
			Widgets.DrawBox(rect4, 1);
			Widgets.Label(rect4.RightPart(0.9f), (Lander.shipref.LCH4pc * 100f).ToString("0"));
		}
		/// <summary>
		/// Reads the pad on every call. Held buttons act on every call, while the shoulder toggles
		/// use KeyDown keystrokes so a held button flips AP or AT only once.
		/// </summary>
		private static void GamepadControls()
		{
			Keystroke keystroke;
			CamGirl.controller.GetKeystroke(DeviceQueryType.Gamepad, out keystroke);
			State state;
			CamGirl.controller.GetState(out state);
			if ((state.Gamepad.Buttons & SharpDX.XInput.GamepadButtonFlags.Y) != 0)
			{
				Lander.EngineCutoff = true;
			}
			if ((state.Gamepad.Buttons & SharpDX.XInput.GamepadButtonFlags.A) != 0)
			{
				// Raises throttle by 0.1 per second of frame time, up to 1. X lowers it by the
				// same rate, but its clamp floor is 0.2, so lowering never goes below 0.2.
				Lander.EnginePower += Time.deltaTime * 0.1f;
				Lander.EnginePower = Mathf.Clamp01(Lander.EnginePower);
			}
			if ((state.Gamepad.Buttons & SharpDX.XInput.GamepadButtonFlags.X) != 0)
			{
				Lander.EnginePower -= Time.deltaTime * 0.1f;
				Lander.EnginePower = Mathf.Clamp(Lander.EnginePower, 0.2f, 1f);
			}
			if ((state.Gamepad.Buttons & SharpDX.XInput.GamepadButtonFlags.DPadLeft) != 0)
			{
				Lander.PilotOffset += Vector3.left;
			}
			if ((state.Gamepad.Buttons & SharpDX.XInput.GamepadButtonFlags.DPadRight) != 0)
			{
				Lander.PilotOffset += Vector3.right;
			}
			if ((state.Gamepad.Buttons & SharpDX.XInput.GamepadButtonFlags.DPadUp) != 0)
			{
				Lander.PilotOffset += Vector3.forward;
			}
			if ((state.Gamepad.Buttons & SharpDX.XInput.GamepadButtonFlags.DPadDown) != 0)
			{
				Lander.PilotOffset += Vector3.back;
			}
			if (keystroke.Flags == SharpDX.XInput.KeyStrokeFlags.KeyDown && keystroke.VirtualKey == SharpDX.XInput.GamepadKeyCode.LeftShoulder)
			{
				Lander.AP = !Lander.AP;
			}
			if (keystroke.Flags == SharpDX.XInput.KeyStrokeFlags.KeyDown && keystroke.VirtualKey == SharpDX.XInput.GamepadKeyCode.RightShoulder)
			{
				Lander.AT = !Lander.AT;
			}
			Gamepad pad = CamGirl.GetPad();
			// A dead zone of 2500 on each axis ignores small stick drift. At full deflection the
			// left stick adds about ±0.5 steering and the right stick moves the camera dolly about
			// ±25.
			Lander.PilotOffset.x += ((Abs((int)pad.LeftThumbX) < 2500) ? 0f : ((float)pad.LeftThumbX / -32768f * -0.5f));
			Lander.PilotOffset.z += ((Abs((int)pad.LeftThumbY) < 2500) ? 0f : ((float)pad.LeftThumbY / 32767f * 0.5f));
			Find.CameraDriver.desiredDolly.x += ((Abs((int)pad.RightThumbX) < 2500) ? 0f : ((float)pad.RightThumbX / -32768f * -25f));
			Find.CameraDriver.desiredDolly.y += ((Abs((int)pad.RightThumbY) < 2500) ? 0f : ((float)pad.RightThumbY / 32767f * 25f));
		}
		/// <summary>
		/// Zeroes PilotOffset first and then sums keyboard, gamepad, mouse-drag and arrow-button
		/// input into it, so steering lasts only while input is held. EnginePower is not reset and
		/// keeps its value between calls.
		/// </summary>
		private static void DoControls()
		{
			Lander.PilotOffset = Vector3.zero;
			if (DubDef.Throttle_Up.IsDown)
			{
				Lander.EnginePower += Time.deltaTime * 0.1f;
				Lander.EnginePower = Mathf.Clamp01(Lander.EnginePower);
			}
			if (DubDef.Throttle_Down.IsDown)
			{
				Lander.EnginePower -= Time.deltaTime * 0.1f;
				Lander.EnginePower = Mathf.Clamp(Lander.EnginePower, 0.2f, 1f);
			}
			if (CamGirl.HasGamepad)
			{
				GamepadControls();
			}
			// Rounded to whole pixels so the strip edges stay sharp. It hangs 80 px tall directly
			// under the viewport.
			Rect rect2 = new Rect(onboardRect.xMax - controlwidth, onboardRect.yMax, controlwidth, 80f).Rounded();
			Widgets.DrawBoxSolid(rect2, Color.black);
			Rect panel = new Rect(rect2.x + 20f, rect2.y + 20f, 120f, 40f);
			CommandsBlock(panel);
			Rect rect3 = new Rect(rect2.x + 160f, rect2.y + 15f, 50f, 50f);
			Widgets.DrawMenuSection(rect3);
			Widgets.DrawLine(new Vector2(rect3.x, rect3.y), new Vector2(rect3.xMax, rect3.yMax), Color.gray, 1f);
			Widgets.DrawLine(new Vector2(rect3.x, rect3.yMax), new Vector2(rect3.xMax, rect3.y), Color.gray, 1f);
			Rect rect4 = rect3;
			rect4.x += 80f;
			GUI.color = Color.black;
			Widgets.DrawMenuSection(rect4);
			Vector2 center = rect4.center;
			Rect rect5 = rect4;
			rect5.width = 6f;
			rect5.height = 40f;
			rect5.center = center;
			Widgets.DrawBoxSolid(rect5, Color.black);
			// A 30x10 throttle handle slides along the 40 px slot. Power 0 puts its top 2 px above
			// the slot bottom, and power 0.5 puts it 20 px higher.
			Rect rect6 = new Rect(0f, 0f, 30f, 10f);
			rect6.center = rect5.center;
			rect6.y = rect5.yMax - 2f;
			rect6.y -= rect5.height * Lander.EnginePower;
			if (!MouseDragging && !draggingThrottle && Mouse.IsOver(rect6))
			{
				TooltipHandler.TipRegion(rect6, string.Format("Throttle control:\n{0} {1}\n{2} {3}", DubDef.Throttle_Up.LabelCap, DubDef.Throttle_Up.defaultKeyCodeA, DubDef.Throttle_Down.LabelCap, DubDef.Throttle_Down.defaultKeyCodeA));
				if (Input.GetMouseButton(0))
				{
					MouseStartPos = Event.current.mousePosition;
					draggingThrottle = true;
				}
			}
			if (draggingThrottle)
			{
				// Dragging does not snap to the cursor. Holding the mouse above the handle raises
				// power at 0.1 per second, and holding it below lowers power with the 0.2 floor.
				if (Event.current.mousePosition.y > rect6.center.y)
				{
					Lander.EnginePower -= Time.deltaTime * 0.1f;
					Lander.EnginePower = Mathf.Clamp(Lander.EnginePower, 0.2f, 1f);
				}
				else if (Event.current.mousePosition.y < rect6.center.y)
				{
					Lander.EnginePower += Time.deltaTime * 0.1f;
					Lander.EnginePower = Mathf.Clamp01(Lander.EnginePower);
				}
				Widgets.DrawBoxSolid(rect6, Color.red);
			}
			else
			{
				Widgets.DrawBoxSolid(rect6, Color.grey);
			}
			// The 50x50 stick area shrinks to a 30x30 hit zone for starting a sidestick drag.
			rect3 = rect3.ContractedBy(10f);
			if (!MouseDragging && !draggingThrottle && Mouse.IsOver(rect3))
			{
				TooltipHandler.TipRegion(rect3, string.Format("Sidestick control:\n{0} {1}\n{2} {3}\n{4} {5}\n{6} {7}", DubDef.FlightControl_Left.LabelCap, DubDef.FlightControl_Left.defaultKeyCodeA, DubDef.FlightControl_Right.LabelCap, DubDef.FlightControl_Right.defaultKeyCodeA, DubDef.FlightControl_Up.LabelCap, DubDef.FlightControl_Up.defaultKeyCodeA, DubDef.FlightControl_Down.LabelCap, DubDef.FlightControl_Down.defaultKeyCodeA));
				if (Input.GetMouseButton(0))
				{
					Cursor.visible = false;
					Cursor.lockState = CursorLockMode.Confined;
					MouseStartPos = Input.mousePosition;
					MouseDragging = true;
				}
			}
			if (MouseDragging)
			{
				// Offset is start minus current position in Unity's bottom-up mouse coordinates.
				// Half the viewport size maps to ±0.25. Example: 480 wide, moving 120 px right
				// gives -120, which adds +0.125 x.
				Vector3 vector = MouseStartPos - Input.mousePosition;
				Lander.PilotOffset.x += GenMath.LerpDoubleClamped(0f - onboardRect.width / 2f, onboardRect.width / 2f, 0.25f, -0.25f, vector.x);
				Lander.PilotOffset.z += GenMath.LerpDoubleClamped(0f - onboardRect.height / 2f, onboardRect.height / 2f, 0.25f, -0.25f, vector.y);
			}
			GUI.color = Color.white;
			if (Mouse.IsOver(rect3) || MouseDragging)
			{
				GUI.color = Color.red;
			}
			// The stick image moves 40 px per unit of offset. A positive z moves it up on screen.
			Rect rect7 = rect3;
			rect7.x += Lander.PilotOffset.x * 40f;
			rect7.y -= Lander.PilotOffset.z * 40f;
			Widgets.DrawTextureFitted(rect7, DpadTx, 1f);
			GUI.color = Color.white;
			// Four 15x15 arrow buttons sit around the stick. Holding the mouse on one, while no
			// sidestick drag runs, or holding its keybind adds a unit step in that direction on
			// each call.
			Rect rect8 = new Rect(0f, 0f, 15f, 15f);
			rect8.center = rect3.center;
			rect8.x = rect3.x - 25f;
			Widgets.DrawHighlightIfMouseover(rect8);
			Widgets.DrawTextureRotated(rect8.center, Widgets.FillArrowTexLeft, 0f, 0.5f);
			Widgets.ButtonInvisible(rect8);
			if (!MouseDragging && Input.GetMouseButton(0) && Mouse.IsOver(rect8) || DubDef.FlightControl_Left.IsDown)
			{
				Lander.PilotOffset += Vector3.left;
				Widgets.DrawHighlightSelected(rect8);
			}
			rect8.x = rect3.xMax + 10f;
			Widgets.DrawHighlightIfMouseover(rect8);
			Widgets.DrawTextureRotated(rect8.center, Widgets.FillArrowTexLeft, 180f, 0.5f);
			Widgets.ButtonInvisible(rect8);
			if (!MouseDragging && Input.GetMouseButton(0) && Mouse.IsOver(rect8) || DubDef.FlightControl_Right.IsDown)
			{
				Lander.PilotOffset += Vector3.right;
				Widgets.DrawHighlightSelected(rect8);
			}
			rect8.center = rect3.center;
			rect8.y = rect3.yMax + 10f;
			Widgets.DrawHighlightIfMouseover(rect8);
			Widgets.DrawTextureRotated(rect8.center, Widgets.FillArrowTexLeft, -90f, 0.5f);
			Widgets.ButtonInvisible(rect8);
			if (!MouseDragging && Input.GetMouseButton(0) && Mouse.IsOver(rect8) || DubDef.FlightControl_Down.IsDown)
			{
				Lander.PilotOffset += Vector3.back;
				Widgets.DrawHighlightSelected(rect8);
			}
			rect8.y = rect3.y - 25f;
			Widgets.DrawHighlightIfMouseover(rect8);
			Widgets.DrawTextureRotated(rect8.center, Widgets.FillArrowTexLeft, 90f, 0.5f);
			Widgets.ButtonInvisible(rect8);
			if (!MouseDragging && Input.GetMouseButton(0) && Mouse.IsOver(rect8) || DubDef.FlightControl_Up.IsDown)
			{
				Lander.PilotOffset += Vector3.forward;
				Widgets.DrawHighlightSelected(rect8);
			}
			// Any steering input above 0.01 turns autopilot off, once every source of this call
			// has been added.
			if (Lander.AP && Lander.PilotOffset.magnitude > 0.01f)
			{
				Lander.AP = false;
			}
			// Clicks anywhere on the control strip are consumed so they do not reach the map.
			if (Event.current.type == EventType.MouseDown && Mouse.IsOver(rect2))
			{
				Event.current.Use();
			}
		}
		/// <summary>
		/// Splits the panel into three equal cells (40 px each for the 120 px panel) and draws an
		/// active cell with a yellow frame and bar. NAV and A/T toggle AP and AT. CUT and its
		/// keybind only set EngineCutoff to true and never clear it. Font and anchor are restored
		/// at the end.
		/// </summary>
		public static void CommandsBlock(Rect panel)
		{
			Text.Font = GameFont.Tiny;
			Color col = Color.yellow * 0.9f;
			Text.Anchor = TextAnchor.MiddleCenter;
			panel.width /= 3f;
			if (Lander.AP)
			{
				GUI.color = col;
				Widgets.DrawBox(panel.ContractedBy(2f), 1);
				Widgets.DrawBoxSolid(panel.BottomHalf().ContractedBy(5f), col);
			}
			GUI.color = Color.white;
			Widgets.DrawHighlightIfMouseover(panel);
			Widgets.Label(panel, "NAV");
			TooltipHandler.TipRegion(panel, "Auto center and stabilize");
			if (Widgets.ButtonInvisible(panel, false))
			{
				Lander.AP = !Lander.AP;
				Widgets.DrawHighlightSelected(panel);
			}
			panel.x = panel.xMax;
			if (Lander.AT)
			{
				GUI.color = col;
				Widgets.DrawBox(panel.ContractedBy(2f), 1);
				Widgets.DrawBoxSolid(panel.BottomHalf().ContractedBy(5f), col);
			}
			GUI.color = Color.white;
			Widgets.DrawHighlightIfMouseover(panel);
			Widgets.Label(panel, "A/T");
			TooltipHandler.TipRegion(panel, "Engine Auto-throttle");
			if (Widgets.ButtonInvisible(panel, false))
			{
				Lander.AT = !Lander.AT;
				Widgets.DrawHighlightSelected(panel);
			}
			panel.x = panel.xMax;
			if (Lander.EngineCutoff)
			{
				GUI.color = col;
				Widgets.DrawBox(panel.ContractedBy(2f), 1);
				Widgets.DrawBoxSolid(panel.BottomHalf().ContractedBy(5f), col);
			}
			GUI.color = Color.white;
			Widgets.DrawHighlightIfMouseover(panel);
			Widgets.Label(panel, "CUT");
			TooltipHandler.TipRegion(panel, $"Engine cut\n{DubDef.EngineCutOff.LabelCap} {DubDef.EngineCutOff.defaultKeyCodeA}");
			if (Widgets.ButtonInvisible(panel, false) || DubDef.EngineCutOff.JustPressed)
			{
				Lander.EngineCutoff = true;
				Widgets.DrawHighlightSelected(panel);
			}
			Text.Font = GameFont.Small;
			Text.Anchor = TextAnchor.UpperLeft;
		}
	}
}
