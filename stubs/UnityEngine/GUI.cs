// Stand-in for the Unity engine: immediate-mode GUI that records what is drawn and answers clicks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine {
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	/// <summary>One control drawn in a frame: its kind, absolute rect (GUI coordinates, origin top-left), text, image name, state, GUI.color
	/// (a GUIText's material colour) and a label's text colour.</summary>
	public sealed class GUIRecord {
		public string kind;
		public Rect rect;
		public string text;
		public string image;
		public bool on;
		public Color color;
		public Color textColor = Color.white;

		public override string ToString() {
			StringBuilder s = new StringBuilder(kind);
			s.Append(" (").Append(N(rect.x)).Append(',').Append(N(rect.y)).Append(' ').Append(N(rect.width)).Append('x').Append(N(rect.height)).Append(')');
			if (text != null) s.Append(" \"").Append(text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
			if (image != null) s.Append(" image=").Append(image.Length > 0 ? image : "(unnamed)");
			if (kind == "Toggle" || kind == "Toolbar" || kind == "SelectionGrid") s.Append(on ? " on" : " off");
			if (color != Color.white) s.Append(" color=").Append(color);
			if (textColor != Color.white) s.Append(" textColor=").Append(textColor);
			return s.ToString();
		}

		static string N(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }
	}

	public class GUIContent {
		public string text { get; set; }
		public Texture image { get; set; }

		/// <summary>As in Unity, a null text stays null.</summary>
		public GUIContent(string text) : this(text, null) { }
		/// <summary>As in Unity, an image-only content has the empty text, not null.</summary>
		public GUIContent(Texture image) : this("", image) { }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	public class GUIStyleState {
		public Color textColor { get; set; }
	}

	/// <summary>Measures text with a fixed width per character and a fixed line height (7 x 16 px at font size 14, the default).</summary>
	public class GUIStyle {
		const float charWidth = 7, lineHeight = 16;

		public string name { get; set; }
		public RectOffset padding { get; set; }
		public RectOffset border { get; set; }
		public float fixedHeight { get; set; }
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public GUIStyleState normal { get; set; }

		public GUIStyle() {
			name = ""; padding = new RectOffset(); border = new RectOffset();
			normal = new GUIStyleState { textColor = Color.black };
		}

		public GUIStyle(GUIStyle other) : this() {
			if (other == null) return;
			name = other.name; padding = Copy(other.padding); border = Copy(other.border);
			fixedHeight = other.fixedHeight; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			normal = new GUIStyleState { textColor = other.normal != null ? other.normal.textColor : Color.black };
		}

		internal GUIStyle(string name, RectOffset padding, RectOffset border, TextAnchor alignment) : this() {
			this.name = name; this.padding = padding; this.border = border; this.alignment = alignment;
			normal.textColor = Color.white;
		}

		static RectOffset Copy(RectOffset o) { return o == null ? new RectOffset() : new RectOffset(o.left, o.right, o.top, o.bottom); }

		float Scale { get { return fontSize > 0 ? fontSize / 14f : 1f; } }
		RectOffset Pad { get { return padding ?? new RectOffset(); } }

		/// <summary>Text: the longest line (trailing spaces not counted, as Unity) by the character width, the lines by the line height;
		/// an image: its size, beside the text. Padding is added; fixedHeight, when set, is the height.</summary>
		public Vector2 CalcSize(GUIContent content) {
			string text = content != null ? content.text : null;
			Texture image = content != null ? content.image : null;
			float w = 0, h = lineHeight * Scale;
			if (!string.IsNullOrEmpty(text)) {
				string[] lines = text.Replace("\r", "").Split('\n');
				foreach (string line in lines) w = Mathf.Max(w, line.TrimEnd(' ').Length * charWidth * Scale);
				h = lines.Length * lineHeight * Scale;
			}
			if (image != null) {
				w += image.width;
				h = string.IsNullOrEmpty(text) ? image.height : Mathf.Max(h, image.height);
			}
			w += Pad.horizontal; h += Pad.vertical;
			if (fixedHeight > 0) h = fixedHeight;
			return new Vector2(w, h);
		}

		/// <summary>The height of the content with its text word-wrapped at the given width (padding included).</summary>
		public float CalcHeight(GUIContent content, float width) {
			if (fixedHeight > 0) return fixedHeight;
			string text = content != null ? content.text : null;
			Texture image = content != null ? content.image : null;
			float imageWidth = image != null ? image.width : 0, imageHeight = image != null ? image.height : 0;
			float h = 0;
			if (!string.IsNullOrEmpty(text)) h = WrappedLines(text, width - Pad.horizontal - imageWidth) * lineHeight * Scale;
			else if (image == null) h = lineHeight * Scale;
			return Mathf.Max(h, imageHeight) + Pad.vertical;
		}

		int WrappedLines(string text, float width) {
			int perLine = Math.Max(1, (int)Math.Floor(width / (charWidth * Scale) + 1e-4f));
			int lines = 0;
			foreach (string para in text.Replace("\r", "").Split('\n')) {
				lines++;
				int used = 0;
				foreach (string word in para.Split(' ')) {
					int len = word.Length;
					int need = used == 0 ? len : used + 1 + len;
					if (need <= perLine) { used = need; continue; }
					if (used > 0) { lines++; used = 0; }
					while (len > perLine) { len -= perLine; lines++; }
					used = len;
				}
			}
			return lines;
		}
	}

	public class GUISkin : Object {
		public GUIStyle box, button, toggle, label, window;
		/// <summary>Named styles that FindStyle finds (the host adds them).</summary>
		public List<GUIStyle> customStyles = new List<GUIStyle>();

		public GUISkin() {
			box = new GUIStyle("box", new RectOffset(4, 4, 4, 4), new RectOffset(6, 6, 6, 6), TextAnchor.UpperCenter);
			button = new GUIStyle("button", new RectOffset(6, 6, 2, 2), new RectOffset(6, 6, 4, 4), TextAnchor.MiddleCenter);
			toggle = new GUIStyle("toggle", new RectOffset(16, 2, 2, 2), new RectOffset(14, 0, 14, 0), TextAnchor.UpperLeft);
			label = new GUIStyle("label", new RectOffset(2, 2, 2, 2), new RectOffset(), TextAnchor.UpperLeft);
			window = new GUIStyle("window", new RectOffset(8, 8, 20, 8), new RectOffset(8, 8, 18, 8), TextAnchor.UpperCenter);
		}

		/// <summary>A custom style of that name, else the built-in one (box, button, toggle, label, window); null if none. Names ignore case.</summary>
		public GUIStyle FindStyle(string styleName) {
			if (styleName == null) return null;
			foreach (GUIStyle s in customStyles) {
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			}
			switch (styleName.ToLowerInvariant()) {
			case "box": return box;
			case "button": return button;
			case "toggle": return toggle;
			case "label": return label;
			case "window": return window;
			}
			return null;
		}
	}

	public static class GUI {
		public delegate void WindowFunction(int id);

		/// <summary>What the last finished frame drew, in drawing order.</summary>
		public static List<GUIRecord> lastScreen = new List<GUIRecord>();

		static List<GUIRecord> drawing = new List<GUIRecord>();
		static bool clickPending;
		static Vector2 clickPoint;
		static GUISkin current, builtin;

		public static bool changed { get; set; }
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		/// <summary>The skin in use; null (or a destroyed skin) means the built-in default skin.</summary>
		public static GUISkin skin {
			get {
				if (current != null) return current;
				if (builtin == null) builtin = new GUISkin { name = "Default" };
				return builtin;
			}
			set { current = value; }
		}

		internal static void BeginFrame() {
			drawing = new List<GUIRecord>();
			// Controls answer any mouse button.
			clickPending = false;
			for (int button = 0; button < 8; button++) clickPending |= Input.GetMouseButtonUp(button);
			Vector3 m = Input.mousePosition;
			clickPoint = new Vector2(m.x, Screen.height - m.y);
			BeginOnGUI();
			// The camera draws each GUIText (top-left at its viewport position) under what OnGUI draws.
			foreach (GUIText t in Engine.Components<GUIText>()) {
				if (!t.enabled) continue;
				Vector3 p = t.transform.position;
				Vector2 size = skin.label.CalcSize(new GUIContent(t.text));
				drawing.Add(new GUIRecord { kind = "GUIText", rect = new Rect(p.x * Screen.width, (1 - p.y) * Screen.height, size.x, size.y), text = t.text, color = t.material.color });
			}
		}

		internal static void BeginOnGUI() {
			changed = false;
			color = Color.white;
			current = null;
			GUILayout.Reset();
		}

		internal static void EndFrame() {
			lastScreen = drawing;
			clickPending = false;
		}

		/// <summary>Records a control at a rect in the current coordinates; returns its absolute rect.</summary>
		internal static Rect Add(string kind, Rect local, string text, Texture image, bool on) {
			Rect r = new Rect(local.x + GUILayout.OffsetX, local.y + GUILayout.OffsetY, local.width, local.height);
			drawing.Add(new GUIRecord { kind = kind, rect = r, text = text, image = image != null ? image.name : null, on = on, color = color });
			return r;
		}

		internal static Rect Add(string kind, Rect local, GUIContent content, bool on) {
			return Add(kind, local, content != null ? content.text : null, content != null ? content.image : null, on);
		}

		/// <summary>True, once per frame, for the first clickable control whose absolute rect holds the released click.</summary>
		internal static bool Hit(Rect absolute) {
			if (!clickPending || !absolute.Contains(clickPoint)) return false;
			clickPending = false;
			changed = true;
			return true;
		}

		public static void Box(Rect position, string text) { Add("Box", position, text, null, false); }
		public static void Box(Rect position, string text, GUIStyle style) { Add("Box", position, text, null, false); }
		public static void Box(Rect position, Texture image, GUIStyle style) { Add("Box", position, null, image, false); }

		public static bool Button(Rect position, string text) { return Hit(Add("Button", position, text, null, false)); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Hit(Add("Button", position, text, null, false)); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Hit(Add("Button", position, content, false)); }

		public static void Label(Rect position, string text) { Add("Label", position, text, null, false); }
		public static void Label(Rect position, string text, GUIStyle style) { Add("Label", position, text, null, false); TextColor(style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Add("Label", position, content, false); TextColor(style); }
		static void TextColor(GUIStyle style) { if (style != null && style.normal != null) drawing[drawing.Count - 1].textColor = style.normal.textColor; }

		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) {
			return Hit(Add("Toggle", position, content, value)) ? !value : value;
		}

		public static void DrawTexture(Rect position, Texture image) { Add("DrawTexture", position, null, image, false); }

		public static void FocusWindow(int windowID) { }

		/// <summary>Records the window at its screen rect, then runs its function with controls offset by the rect and a layout column inside the window style's padding.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) {
			drawing.Add(new GUIRecord { kind = "Window", rect = clientRect, text = text, color = color });
			GUILayout.BeginWindow(clientRect, skin.window);
			try {
				if (func != null) func(id);
			} finally {
				GUILayout.EndWindow();
			}
			return clientRect;
		}
	}

	public sealed class GUILayoutOption {
		internal readonly bool height;
		internal readonly float value;
		internal GUILayoutOption(bool height, float value) { this.height = height; this.value = value; }
	}

	public static class GUILayoutUtility {
		public static Rect GetLastRect() { return GUILayout.lastRect; }
	}

	/// <summary>A one-pass flow layout: a column places controls one under another at its width, a row side by side at their measured widths.
	/// Areas, windows and scroll views start their own coordinates, as groups do in Unity.</summary>
	public static class GUILayout {
		sealed class Group {
			internal string kind;
			internal bool horizontal;
			internal float x, y, width, cx, cy, cross, fixedHeight = -1;
			internal float offsetX, offsetY;
		}

		static List<Group> stack;
		static readonly Stack<List<Group>> saved = new Stack<List<Group>>();
		internal static Rect lastRect;

		static GUILayout() { Reset(); }

		internal static void Reset() {
			stack = new List<Group> { new Group { kind = "Root", width = Screen.width } };
			saved.Clear();
			lastRect = new Rect(0, 0, 1, 1);
		}

		static Group Top { get { return stack[stack.Count - 1]; } }
		internal static float OffsetX { get { return Top.offsetX; } }
		internal static float OffsetY { get { return Top.offsetY; } }
		static float Available { get { Group g = Top; return g.horizontal ? Mathf.Max(0, g.width - g.cx) : g.width; } }
		static float NextX { get { Group g = Top; return g.horizontal ? g.x + g.cx : g.x; } }
		static float NextY { get { Group g = Top; return g.horizontal ? g.y : g.y + g.cy; } }

		internal static void BeginWindow(Rect r, GUIStyle style) {
			saved.Push(stack);
			RectOffset pad = style != null && style.padding != null ? style.padding : new RectOffset();
			stack = new List<Group> { new Group { kind = "Window", x = pad.left, y = pad.top, width = r.width - pad.horizontal, offsetX = r.x, offsetY = r.y } };
		}

		internal static void EndWindow() {
			if (saved.Count > 0) stack = saved.Pop();
		}

		static Rect Place(float w, float h) {
			Group g = Top;
			Rect r;
			if (g.horizontal) { r = new Rect(g.x + g.cx, g.y, w, h); g.cx += w; g.cross = Mathf.Max(g.cross, h); }
			else { r = new Rect(g.x, g.y + g.cy, w, h); g.cy += h; g.cross = Mathf.Max(g.cross, w); }
			lastRect = r;
			return r;
		}

		static float Option(GUILayoutOption[] options, bool height) {
			float v = -1;
			if (options != null) foreach (GUILayoutOption o in options) if (o != null && o.height == height) v = o.value;
			return v;
		}

		/// <summary>A control's rect: full width in a column, measured width in a row (wrapped text is held to the room left).</summary>
		static Rect ControlRect(GUIStyle style, GUIContent content, bool wrap, GUILayoutOption[] options) {
			float fw = Option(options, false), fh = Option(options, true);
			Vector2 size = style.CalcSize(content);
			float room = Available, w;
			if (fw >= 0) w = fw;
			else if (!Top.horizontal) w = room;
			else w = wrap && size.x > room && room > 0 ? room : size.x;
			float h = fh >= 0 ? fh : wrap ? style.CalcHeight(content, w) : size.y;
			return Place(w, h);
		}

		static void Open(string kind, bool horizontal, GUILayoutOption[] options) {
			float fw = Option(options, false);
			Group p = Top;
			stack.Add(new Group { kind = kind, horizontal = horizontal, x = NextX, y = NextY, width = fw >= 0 ? fw : Available,
				offsetX = p.offsetX, offsetY = p.offsetY, fixedHeight = Option(options, true) });
		}

		/// <summary>Pops to the nearest group of that kind (never past an area, a window or the top level); null if there is none.</summary>
		static Group Close(string kind) {
			for (int i = stack.Count - 1; i > 0; i--) {
				Group g = stack[i];
				if (g.kind == kind) { stack.RemoveRange(i, stack.Count - i); return g; }
				if (g.kind == "Area" || g.kind == "Window") return null;
			}
			return null;
		}

		static void Finish(Group g) {
			if (g == null) return;
			float w = g.horizontal && Top.horizontal ? g.cx : g.width;
			float h = g.fixedHeight >= 0 ? g.fixedHeight : g.horizontal ? g.cross : g.cy;
			Place(w, h);
		}

		public static void BeginArea(Rect screenRect) {
			Group p = Top;
			stack.Add(new Group { kind = "Area", width = screenRect.width, fixedHeight = screenRect.height,
				offsetX = p.offsetX + screenRect.x, offsetY = p.offsetY + screenRect.y });
		}
		public static void EndArea() { Close("Area"); }

		public static void BeginHorizontal(params GUILayoutOption[] options) { Open("Horizontal", true, options); }
		public static void EndHorizontal() { Finish(Close("Horizontal")); }
		public static void BeginVertical(params GUILayoutOption[] options) { Open("Vertical", false, options); }
		public static void EndVertical() { Finish(Close("Vertical")); }

		/// <summary>Never scrolls by itself: returns the position given; its contents are a column whose coordinates start at the view, less the position.</summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) {
			float fw = Option(options, false);
			Group p = Top;
			stack.Add(new Group { kind = "ScrollView", width = fw >= 0 ? fw : Available, fixedHeight = Option(options, true),
				offsetX = p.offsetX + NextX - scrollPosition.x, offsetY = p.offsetY + NextY - scrollPosition.y });
			return scrollPosition;
		}
		public static void EndScrollView() {
			Group g = Close("ScrollView");
			if (g != null) Place(g.width, g.fixedHeight >= 0 ? g.fixedHeight : g.cy);
		}

		public static void Space(float pixels) {
			Group g = Top;
			if (g.horizontal) g.cx += pixels; else g.cy += pixels;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(false, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(true, height); }

		public static void Label(string text, params GUILayoutOption[] options) {
			GUIContent c = new GUIContent(text);
			GUI.Add("Label", ControlRect(GUI.skin.label, c, true, options), c, false);
		}

		public static bool Button(string text, params GUILayoutOption[] options) {
			GUIContent c = new GUIContent(text);
			return GUI.Hit(GUI.Add("Button", ControlRect(GUI.skin.button, c, false, options), c, false));
		}

		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) {
			GUIContent c = new GUIContent(image);
			return GUI.Hit(GUI.Add("Button", ControlRect(style ?? GUI.skin.button, c, false, options), c, false));
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) {
			GUIContent c = new GUIContent(text);
			return GUI.Hit(GUI.Add("Toggle", ControlRect(GUI.skin.toggle, c, false, options), c, value)) ? !value : value;
		}

		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) {
			texts = texts ?? new string[0];
			GUIContent[] contents = new GUIContent[texts.Length];
			for (int i = 0; i < texts.Length; i++) contents[i] = new GUIContent(texts[i]);
			return Grid("Toolbar", selected, contents, Math.Max(1, texts.Length), GUI.skin.button, options);
		}

		public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options) {
			return Grid("SelectionGrid", selected, contents ?? new GUIContent[0], Math.Max(1, xCount), style ?? GUI.skin.button, options);
		}

		/// <summary>Cells in rows of xCount, each as tall as the tallest measured cell; a column gives the grid its width, a row its measured width.</summary>
		static int Grid(string kind, int selected, GUIContent[] contents, int xCount, GUIStyle style, GUILayoutOption[] options) {
			float cellW = 0, cellH = 0;
			foreach (GUIContent c in contents) {
				Vector2 s = style.CalcSize(c);
				cellW = Mathf.Max(cellW, s.x); cellH = Mathf.Max(cellH, s.y);
			}
			int rows = (contents.Length + xCount - 1) / xCount;
			float fw = Option(options, false), fh = Option(options, true);
			float w = fw >= 0 ? fw : Top.horizontal ? cellW * xCount : Available;
			float h = fh >= 0 ? fh : rows * cellH;
			Rect r = Place(w, h);
			float cw = w / xCount, ch = rows > 0 ? h / rows : 0;
			int result = selected;
			for (int i = 0; i < contents.Length; i++) {
				Rect cell = new Rect(r.x + (i % xCount) * cw, r.y + (i / xCount) * ch, cw, ch);
				if (GUI.Hit(GUI.Add(kind, cell, contents[i], i == selected))) result = i;
			}
			return result;
		}
	}
}
