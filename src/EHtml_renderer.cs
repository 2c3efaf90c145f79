using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EHtml_Renderer 
{
	public EHtml_ImageLookup_Base imageLookup;
	public EHtml_FontLookup_Base fontLookup;
    public int defaultFontSize;
	public string defaultFontName = "default";
	public Color defaultTextColor = new Color(1f, 1f, 1f);
	public Color defaultBackgroundColor = new Color(0f, 0f, 0f, 0f);
	public ParagraphAlign defaultParagraphAlign = ParagraphAlign.AlignLeft;

	protected List<Paragraph> paragraphs;
	protected Hashtable imageInfos = new Hashtable();
	protected Hashtable fontInfos = new Hashtable();
	protected Hashtable fontInfoIDLookup = new Hashtable();
	protected GUIStyle worker = new GUIStyle();
	protected int debugID = 0;
	protected int nextID = 1001;

	public EHtml_Renderer()
	{
	}

	public EHtml_Renderer(EHtml_Config config)
	{
		imageLookup = config.imageLookup;
		fontLookup = config.fontLookup;
		defaultTextColor = config.defaultTextColor;
		defaultBackgroundColor = config.defaultBackgroundColor;
	}

	/**** Parsing ****/

	// these fields maintain the current display state as we traverse the raw text
	private string fontName;
	private FontStyle fontStyle;
    private int fontSize;
	private Color color;
	private bool isUnderlined;
	private bool isStrikethrough;
	private ParagraphAlign paragraphAlign;
	private int fontInfoID;

	// calcCurFontInfo: look up/allocate a new FontInfo whenever the font appearance changes
	private void calcCurFontInfo()
	{
		// The key covers every appearance field, so equal appearance always shares one FontInfo
		// and ID; the font itself comes from fontLookup only on a cache miss.
		string code = fontName + ":" + fontStyle + ":" + fontSize + ":" + color.ToString() + ":" + isUnderlined + ":" + isStrikethrough;
		FontInfo fontInfo = (FontInfo) fontInfos[code];
		if (fontInfo != null) {
			fontInfoID = fontInfo.fontInfoID;
			return;
		}

		fontInfo = new FontInfo();
		// IDs come from the same counter as image element IDs, so font and image IDs never collide
		// within one renderer.
		fontInfo.fontInfoID = nextID++;
		fontInfo.fontName = fontName;
		fontInfo.fontStyle = fontStyle;
        fontInfo.fontSize = fontSize;
		fontInfo.color = color;
		fontInfo.isUnderlined = isUnderlined;
		fontInfo.isStrikethrough = isStrikethrough;
		fontInfo.font = fontLookup.GetFont(fontName, fontStyle, fontSize);
		fontInfos[code] = fontInfo;
		fontInfoID = fontInfo.fontInfoID;
	}

	private void resetFontInfo()
	{
		fontName = defaultFontName;
		fontStyle = FontStyle.Normal;
		fontSize = defaultFontSize;
		color = defaultTextColor;	
		isUnderlined = false;
		isStrikethrough = false;
		paragraphAlign = defaultParagraphAlign;
	}

	// once we see display state, e.g. font appearance, we start a new chunk.
	// we also keep track of the last chunk we created (with some weird exceptions)
	// so that when we see a space (" ") we can just record that the last chunk
	// has a trailing space, without having to insert a blank chunk that just holds that space.
	private Chunk lastChunk;
	private Chunk makeTextChunk(string text)
	{
		Chunk chunk = new Chunk();
		chunk.fontInfoID = fontInfoID;
		chunk.elementID = -1;
		chunk.text = text;
		chunk.trailingSpace = false;
		chunk.fixedWidth = -1;
		chunk.fixedHeight = -1;
		if (text != null) 
			chunk.trailingNonbreakingSpaces = chunk.text.Length - chunk.text.TrimEnd().Length;

		lastChunk = chunk;
		return chunk;
	}

	// images that are aligned left or right are stored separately in a list on the paragraph,
	// so only inline images become the last chunk.

	private Chunk makeImgChunk(ImageInfo ii)
	{
		Chunk chunk = new Chunk();
		chunk.fontInfoID = fontInfoID;
		chunk.elementID = ii.elementID;
		chunk.text = null;
		chunk.trailingSpace = false;
		chunk.fixedWidth = -1;
		chunk.fixedHeight = -1;

		// Floating images are not made lastChunk, so a following space still attaches to the
		// preceding inline chunk.
		if (ii.alignment == ImageAlign.Inline)
			lastChunk = chunk;
		return chunk;
	}

	/* Appearance tag processing */

	// parse tag attribute colors, e.g. color="#ffccee"
	private Color parseColorCode(string colorCode)
	{
		// remove any leading # 
		if (colorCode == string.Empty)
			return defaultTextColor;

		int pos = 0;
		// A leading '#' is optional; six hex digits give RGB and two more give alpha, otherwise
		// alpha is 255. Fewer than six digits falls back to the default text colour.
		if (colorCode[0] == '#')
			pos++;
	
		// pairs of two
		if ((colorCode.Length - pos) >= 6) {
			// e.g. "#ff8000" gives r=255, g=128, b=0, so the colour is (1, 0.502, 0, 1). Non-hex
			// digits make int.Parse throw.
			float r = int.Parse(colorCode.Substring(pos, 2), System.Globalization.NumberStyles.HexNumber);
			pos += 2;
			float g = int.Parse(colorCode.Substring(pos, 2), System.Globalization.NumberStyles.HexNumber);
			pos += 2;
			float b = int.Parse(colorCode.Substring(pos, 2), System.Globalization.NumberStyles.HexNumber);
			pos += 2;
			float a = 255;
			if ((colorCode.Length - pos) >= 2) {
				a = int.Parse(colorCode.Substring(pos, 2), System.Globalization.NumberStyles.HexNumber);
				pos += 2;
			}
			return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
		}
		return defaultTextColor;
	}

	// parse tags (that aren't <img> tags-- those are handled separately)
	private void processAppearanceTag(EHtml_Parser.Token tok)
	{
		if (tok.tagType == EHtml_Parser.TagType.notATag)
			return;

		// Only the first tag name decides the tag kind; tok.values[0] is its value.
		switch(tok.tags[0]) {

		// these tags change the current font appearance
		case "color":
			// An end tag restores the default colour rather than the colour in effect before the
			// opening tag, so nested colours do not unwind.
			color = tok.tagType == EHtml_Parser.TagType.endTag ? defaultTextColor : parseColorCode(tok.values[0]);
			break;
		case "u":
			isUnderlined = tok.tagType != EHtml_Parser.TagType.endTag;
			break;

		// paragraph alignment applies to the paragraph that is being built
		case "center":
			// Alignment is read when the paragraph is closed, so the last alignment tag in a
			// paragraph wins for the whole paragraph, and it carries on into later ones.
			paragraphAlign = ParagraphAlign.AlignCenter;
			break;
		case "align":
			if (tok.values[0] == "left")
				paragraphAlign = ParagraphAlign.AlignLeft;
			else if (tok.values[0] == "right")
				paragraphAlign = ParagraphAlign.AlignRight;
			else if (tok.values[0] == "center")
				paragraphAlign = ParagraphAlign.AlignCenter;
			else
				Debug.LogWarning("Parsing <align> tag, found align='" + tok.values[0] + "'. align should be 'left', 'right', or 'center'");
			break;
		case "s":
		case "strike":
			isStrikethrough = tok.tagType != EHtml_Parser.TagType.endTag;
			break;
		default:
			return;
		}
		// Any recognised tag recomputes the FontInfo so following chunks pick up the new
		// appearance; unknown tags return before this.
		calcCurFontInfo();
	}

	// parse <img> tag attributes (but see also EHtml_ImageLookup.cs)
	private ImageInfo processImgTag(EHtml_Parser.Token tok)
	{
		if (tok.tagType == EHtml_Parser.TagType.notATag || tok.tags[0] != "img")
			return null;

		ImageInfo imageInfo = new ImageInfo();
		// Each <img> gets a fresh element ID even for a repeated image name, so each has its own
		// size and cached rect.
		imageInfo.elementID = nextID++;
		imageInfo.alignment = ImageAlign.Inline;

		for (int i = 0; i < tok.tags.Length; i++) {
			switch (tok.tags[i]) {
				case "img":
				case "src":
					imageInfo.imageName = tok.values[i];
					break;
				case "width":
					// A missing or non-numeric width, height or padding makes int.Parse throw;
					// zero width or height is filled from the texture at layout time.
					imageInfo.width = int.Parse(tok.values[i]);
					break;
				case "height":
					imageInfo.height = int.Parse(tok.values[i]);
					break;
				case "padding":
					imageInfo.padding = int.Parse(tok.values[i]);
					break;
				case "align":
					if (tok.values[i] == "left")
						imageInfo.alignment = ImageAlign.Left;
					else if (tok.values[i] == "right")
						imageInfo.alignment = ImageAlign.Right;
					else if (tok.values[i] == "none")
						imageInfo.alignment = ImageAlign.Inline;
					else
						Debug.LogWarning("Parsing <img> tag, found align='" + tok.values[i] + "'. align should be 'left', 'right', or 'none'");
					break;
			}
		}

		imageInfos[imageInfo.elementID] = imageInfo;
		return imageInfo;
	}
	
	public bool processHtml(string text)
	{
		// Forces the next calculateLayout to rebuild even if the width is unchanged.
		cachedWidth = -1;

		resetFontInfo();
		calcCurFontInfo();
		lastChunk = null;
		paragraphs = new List<Paragraph>();
		Paragraph curPara = new Paragraph();

		// convert the html markup to a series of tokens (separated into char-data 
		// and all other XML markup) and step through the tokens one by one.
		EHtml_Parser parser = new EHtml_Parser(text, false, true);
		bool ok = true;

		while(ok) {
			var tok = parser.getToken();
			if (!tok.valid) {
				ok = false;
			}

			// newlines are only inserted with <br>, use ' ' for flow around
			else if (tok.literal == "\n") {
				// An empty line still gets a single space chunk so it takes a line's height
				// instead of collapsing.
				if (curPara.chunks.Count == 0)
					curPara.chunks.Add(makeTextChunk(" "));
				curPara.alignment = paragraphAlign;
				paragraphs.Add(curPara);
				curPara = new Paragraph();
				lastChunk = null;
			}

			// anything else starting with a '<' is a tag
			// we silently discard anything unexpected
			else if (tok.tagType != EHtml_Parser.TagType.notATag) {
				processAppearanceTag(tok);
				var imageInfo = processImgTag(tok);
				
				// We can't do any layout here, because we may not know the font, or things like the
				// width of the viewport. So just gather the images, and leave the rest for later.
				// Note that right or left aligned images are stored differently, as they don't
				// go anywhere in the list of chunks for paragraph.
				if (imageInfo != null) {
					var ch = makeImgChunk(imageInfo);
					if (imageInfo.alignment == ImageAlign.Left) {
						if (curPara.leftAlignedImages == null)
							curPara.leftAlignedImages = new List<Chunk>();
						curPara.leftAlignedImages.Add(ch);
					} else if (imageInfo.alignment == ImageAlign.Right) {
						if (curPara.rightAlignedImages == null)
							curPara.rightAlignedImages = new List<Chunk>();
						curPara.rightAlignedImages.Add(ch);
					} else {
						curPara.chunks.Add(ch);
					}
				}
			} else if (tok.literal == " ") {
				// A space is never its own chunk; it only marks the previous chunk, and a space at
				// the start of a paragraph is dropped.
				if (lastChunk != null)
					lastChunk.trailingSpace = true;
			} else {
				curPara.chunks.Add(makeTextChunk(tok.literal));
			}
		}

		// unfinished final paragraph, or one that holds only floating images
		if (curPara.chunks.Count > 0 || curPara.leftAlignedImages != null || curPara.rightAlignedImages != null) {
			curPara.alignment = paragraphAlign;
			paragraphs.Add(curPara);
		}

		// build fontInfoID lookup
		fontInfoIDLookup = new Hashtable();
		// Chunks store only IDs, and layout and rendering resolve them through this table, so it
		// must be rebuilt after every parse.
		foreach (DictionaryEntry entry in fontInfos) {
			FontInfo fi = (FontInfo) entry.Value;
			fontInfoIDLookup[fi.fontInfoID] = fi;
		}

		return true;
	}

	/*** Sizing and layout ****/

	// When parsing and laying out display, we keep a cache of the last width used. 
	// We check against the cache and skip relayout.
	protected float cachedWidth;

	// For multiline text, we also keep a copy of the overall height, so that we can
	// give the layout system an approximation
	protected float cachedHeight;


	private ImageInfo prepareImageForChunk(Chunk chunk)
	{
		// This does the lookup and also defaults width/height into the image info.

		var imageInfo = (ImageInfo)imageInfos[chunk.elementID];

		if (imageInfo != null) {
			var img = imageLookup.GetImage(imageInfo.imageName);
			if (img != null) {
				// Only zero sizes are defaulted, and the result is written back into the
				// ImageInfo, so later layouts keep it even if the texture changes.
				if (imageInfo.width == 0)
					imageInfo.width = img.width;
				if (imageInfo.height == 0)
					imageInfo.height = img.height;
			} else
				Debug.LogWarning("EHtml_Renderer: No image named " + imageInfo.imageName);
		}

		return imageInfo;
	}

	// calculateLayout: given a target width
	// work through the chunks, and assign a position to each
	// record how we split the lines, and return the overall size

	// keep track of the sidebar images to see where floating imageswill end
	float leftSideWidth = 0;
	float leftSideHeight = 0;
	float rightSideWidth = 0;
	float rightSideHeight = 0;

	// keep track of how much space is left on the current line, bounded by the left and right images
	float curLineStartX;
	float curLineStopX;

	void setCurLineStartStop(float xOffset, float yNow, float availableWidth)
	{
		curLineStartX = xOffset;
		curLineStopX = xOffset + availableWidth;
		// The side image width only narrows lines while some of that image's height is still
		// unconsumed.
		if (leftSideHeight > 0)
			curLineStartX += leftSideWidth;
		if (rightSideHeight > 0)
			curLineStopX -= rightSideWidth;
	}

	void fixupAlignment(List<Chunk> chunksOnLine, float pixelsLeftover, ParagraphAlign align)
	{
		if (chunksOnLine.Count == 0)
			return;
		if (align == ParagraphAlign.AlignLeft)
			return;

		int adjust = 0;
		if (align == ParagraphAlign.AlignRight)
			adjust = (int)pixelsLeftover;
		else
			adjust = Mathf.RoundToInt(pixelsLeftover / 2);

		// I could record the adjust and use it later, but I'd have to loop back on the paragraph, so just do it now
		foreach (var chunk in chunksOnLine) 
			chunk.cachedRect = new Rect(chunk.cachedRect.x + adjust, chunk.cachedRect.y,  chunk.cachedRect.width,  chunk.cachedRect.height);
	}

	public float calculateLayout(float width)
	{
		if (paragraphs == null)
			return 0;
		
		// use cached value if width is unchanged
		if (width == cachedWidth)
			return cachedHeight;

		FontInfo info;
		float yNow = 0;
		leftSideWidth = 0;
		leftSideHeight = 0;
		rightSideWidth = 0;
		rightSideHeight = 0;
		
		Paragraph prevPara = null;
		foreach (Paragraph para in paragraphs) {
			para.cachedLines = new List<List<Chunk>>();

			float para_x0 = 0;
			float para_width = width;
			float x = para_x0;

			// finish layout for the previous paragraph (we only know the height now)
			// and reset the floating images when clearing the <img align=left/right> margin
			if (leftSideHeight > 0 || rightSideHeight > 0) {
				// Still-hanging floats are cleared before a paragraph that brings its own floats,
				// by adding their remaining height to the previous paragraph.
				if (para.clearLeftoverImages || para.leftAlignedImages != null || para.rightAlignedImages != null) {
	
					float newHeight = Mathf.Max(leftSideHeight, rightSideHeight);
					if (prevPara != null) 
						prevPara.cachedRect = new Rect(prevPara.cachedRect.x, prevPara.cachedRect.y, prevPara.cachedRect.width, prevPara.cachedRect.height + newHeight);
					yNow += newHeight;
					
					leftSideHeight = 0;
					rightSideHeight = 0;
				}
			}
			float y0 = yNow;

			if (leftSideHeight <= 0) {
				leftSideWidth = 0;
				leftSideHeight = 0;
			}
			if (para.leftAlignedImages != null) {
				foreach (var chunk in para.leftAlignedImages) {
					ImageInfo ii = prepareImageForChunk(chunk);
					if (ii == null)
						continue;
					var size = new Vector2(ii.totalWidth(), ii.totalHeight());
					leftSideWidth += size.x;
	
					// height of the block assumes floating images are stacked horizontally, not vertically
					if (leftSideHeight < size.y)
						leftSideHeight = size.y;
					
					// do cache rect layout, each image right of the ones before it
					chunk.cachedRect = new Rect(x + leftSideWidth - size.x, y0, size.x, size.y);
				}
			}

			if (rightSideHeight <= 0) {
				rightSideWidth = 0;
				rightSideHeight = 0;
			}
			if (para.rightAlignedImages != null) {
				foreach (var chunk in para.rightAlignedImages) {
					ImageInfo ii = prepareImageForChunk(chunk);
					if (ii == null)
						continue;
					var size = new Vector2(ii.totalWidth(), ii.totalHeight());
					rightSideWidth += size.x;
	
					// height of the block assumes floating images are stacked horizontally, not vertically
					if (rightSideHeight < size.y)
						rightSideHeight = size.y;
					
					// do cache rect layout, each image left of the ones before it
					chunk.cachedRect = new Rect(x + (width-rightSideWidth), y0, size.x, size.y);
				}
			}

			// table for horz layout on a single paragraph
			float maxLineHeight = 0;
			float lineWidth = 0;

			setCurLineStartStop(para_x0, yNow, para_width);
			x = curLineStartX;

			// keep track of the first chunk on the current line, used in word wrapping
			int firstChunkOnLine = 0;
			int chunkIdx = -1;
			Chunk prevChunk = null;
			float extraWidth = 0;

			foreach (var chunk in para.chunks) {
				chunkIdx++;
				info = (FontInfo)fontInfoIDLookup[chunk.fontInfoID];

				// text chunks measure via GUIStyle.CalcSize, we don't cache it though
				// image chunks measure image bitmap
				Vector2 size;
				if (chunk.text != null) {
					GUIContent c = new GUIContent(chunk.text);
					size = info.CalcSize(c, worker);
					// add on width for trailing non-breaking spaces (e.g. ". ")
					// because GUIStyle.CalcSize() doesn't include them in the width
					size = new Vector2(size.x + (chunk.trailingNonbreakingSpaces * info.spaceWidth), size.y);
				} else {
					ImageInfo ii = prepareImageForChunk(chunk);
					if (ii != null)
						size = new Vector2(ii.totalWidth(), ii.totalHeight());
					else 
						size = new Vector2(0, 0);
				}

				// check for line fitting - if the line is too long, do a wordwrap (between
				// chunks only - for simplicity and performance); a chunk that starts a line stays on it
				if (lineWidth > 0 && size.x + lineWidth + extraWidth > curLineStopX - curLineStartX + 1) {
					// The line is the chunks from firstChunkOnLine up to, but not including, the
					// current chunk.
					var chunksOnLine = para.chunks.GetRange(firstChunkOnLine, chunkIdx - firstChunkOnLine);
					para.cachedLines.Add(chunksOnLine);
					fixupAlignment(chunksOnLine, (curLineStopX - curLineStartX) - lineWidth, para.alignment);

					yNow += maxLineHeight;
					// The chunk that caused the wrap starts the new line, so its height seeds the
					// new line's maximum.
					maxLineHeight = size.y;
					firstChunkOnLine = chunkIdx;
					lineWidth = 0;
					extraWidth = 0;
					setCurLineStartStop(para_x0, yNow, para_width);
					x = curLineStartX;
				} else if (extraWidth > 0) {
					// add extra space at the end of the line not at the end of the paragraph
					prevChunk.cachedRect = new Rect(prevChunk.cachedRect.x, prevChunk.cachedRect.y, prevChunk.cachedRect.width + extraWidth, prevChunk.cachedRect.height);
					x += extraWidth;
					lineWidth += extraWidth;
				}

				// if the height is greater than this paragraph's max height, adjust
				if (size.y > maxLineHeight) 
					maxLineHeight = size.y;

				chunk.cachedRect = new Rect(x, yNow, size.x, size.y);
				x += size.x;
				lineWidth += size.x;

				prevChunk = chunk;
				extraWidth = (chunk.trailingSpace ? info.spaceWidth : 0);
				// The space is clipped so it never reaches past the right stop of the line.
				if (x + extraWidth > curLineStopX)
					extraWidth = curLineStopX - x;
			}

			// flush the last line
			if (lineWidth > 0) {
				// The +1 includes the last chunk, unlike the range taken when wrapping.
				var chunksOnLine = para.chunks.GetRange(firstChunkOnLine, (chunkIdx-firstChunkOnLine)+1);
				para.cachedLines.Add(chunksOnLine);
				fixupAlignment(chunksOnLine, (curLineStopX - curLineStartX) - lineWidth, para.alignment);
				yNow += maxLineHeight;
			}

			// calc paragraph size
			float hackHeight = yNow - y0;
			para.cachedRect = new Rect(0, y0, para_width, hackHeight);

			// we're "wasting" hackHeight worth of space if the sidebar floating images are taller
			leftSideHeight -= Mathf.Min(hackHeight, leftSideHeight);
			rightSideHeight -= Mathf.Min(hackHeight, rightSideHeight);
			prevPara = para;
		}

		// if we end with floating images, finish the layout
		if (leftSideHeight > 0 || rightSideHeight > 0) {
			var newHeight = Mathf.Max(leftSideHeight, rightSideHeight);
			yNow += newHeight;
			prevPara.cachedRect = new Rect(prevPara.cachedRect.x, prevPara.cachedRect.y, prevPara.cachedRect.width, prevPara.cachedRect.height + newHeight);
		}

		// cache off the size for future use
		cachedWidth = width;
		cachedHeight = yNow;

		return yNow;
	}

	/** Rendering **/

	protected void renderImage(Chunk chunk, Rect r)
	{
		var ii = (ImageInfo)imageInfos[chunk.elementID];
		if (ii != null) {
			Texture tex = imageLookup.GetImage(ii.imageName);
			if (tex) {
				Rect ir = new Rect(r.x + chunk.cachedRect.x + ii.padding, 
					r.y + chunk.cachedRect.y + ii.padding,
					chunk.cachedRect.width - (ii.padding * 2),
					chunk.cachedRect.height - (ii.padding * 2));
				GUI.DrawTexture(ir, tex);
			}
		}
	}

	public void render(Rect r)
	{
		// Color.clear is the default background, and then no fill is drawn.
		if (defaultBackgroundColor != Color.clear)
			EUtils.fillRect(r, defaultBackgroundColor);
		
		if (paragraphs == null)
			return;
		
		// deal with width changes (note that calculateLayout compares against the cached width too, so it's also safe)
		if (r.width != cachedWidth)
			calculateLayout(r.width);

		FontInfo info;

		foreach (var para in paragraphs) {
			// floating images in the margin are drawn first
			if (para.leftAlignedImages != null) {
				foreach (var chunk in para.leftAlignedImages) {
					renderImage(chunk, r);
				}
			}
			if (para.rightAlignedImages != null) {
				foreach (var chunk in para.rightAlignedImages) {
					renderImage(chunk, r);
				}
			}
					
				
			foreach (var chunk in para.chunks) {
				info = (FontInfo)fontInfoIDLookup[chunk.fontInfoID];
				GUIContent c = new GUIContent(chunk.text);

				// assume the nontext chunks are images and look them up
				if (chunk.text == null) {
					var ii = (ImageInfo)imageInfos[chunk.elementID];
					if (ii != null) {
						Texture tex = imageLookup.GetImage(ii.imageName);
						c = new GUIContent(tex);
					}
				}

				// Render the text if present
				if (chunk.text != null) {
					Rect cr = new Rect(r.x + chunk.cachedRect.x, r.y + chunk.cachedRect.y, chunk.cachedRect.width, chunk.cachedRect.height);
					info.Draw(cr, c, worker);
					if (info.isUnderlined) 
						EUtils.fillRect(new Rect(cr.x, cr.y + cr.height - 1, cr.width, 1), info.color);
					if (info.isStrikethrough) 
						EUtils.fillRect(new Rect(cr.x, cr.y + cr.height / 2 + 1, cr.width, 1), info.color);
				} else
					
				// Render the image if present
					renderImage(chunk, r);
			}
		}
	}

	public void cleanup()
	{
		EUtils.cleanup();
	}

	// font info keeps track of the current state of the parser
	protected class FontInfo
	{
		public int fontInfoID;
		public string fontName;
		public Font font;
		public FontStyle fontStyle;
        public int fontSize;
		public Color color;
		public bool isUnderlined;
		public bool isStrikethrough;
		// cached trailing space width
		public float spaceWidth = -1;

		public Vector2 CalcSize(GUIContent content, GUIStyle worker)
		{
			worker.font = font;
			if (worker.fontSize != fontSize)
				worker.fontSize = fontSize;
			worker.fontStyle = fontStyle;
			if (spaceWidth == -1)
				spaceWidth = (worker.CalcSize(new GUIContent(". ."))).x - (worker.CalcSize(new GUIContent(".."))).x;
			var size = worker.CalcSize(content);
			if (content.text.Length > 0 && content.text[content.text.Length-1] == ' ')
				return new Vector2(size.x + spaceWidth, size.y);
			return size;
		}

		public void Draw(Rect r, GUIContent content, GUIStyle worker)
		{
			worker.normal.textColor = color;
			worker.font = font;
			worker.fontStyle = fontStyle;
			worker.fontSize = fontSize;
			GUI.Label(r, content, worker);
		}
	}

	// keeps track of the display state of an <img> tag
	protected class ImageInfo
	{
		public int elementID;
		public string imageName;
		public int width;
		public int height;
		public int padding;
		public int border;
		public Color borderColor;
		public ImageAlign alignment;

		/// <summary>
		/// e.g. width 64, padding 4, border 0 gives 72.
		/// </summary>
		public int totalWidth() { return padding * 2 + border * 2 + width; }
		public int totalHeight() { return padding * 2 + border * 2 + height; }
	}

	// a publicly accessed enum for paragraph alignment
	public enum ParagraphAlign { Unaligned, AlignLeft, AlignRight, AlignCenter };

	// and another enum for the <img> atttribute 'align = "..."'
	protected enum ImageAlign { Inline, Left, Right };

	// a simple chunk is a single span of text with the same attributes, so the same fontInfoID, assigned to it.
	// it also happens to hold a cachedRect, as it's the level of granularity used for layout
	protected class Chunk
	{
		public int debugID;
		public int fontInfoID;
		public int elementID;
		public string text;
		public bool trailingSpace;
		public int trailingNonbreakingSpaces;

		public float fixedWidth;
		public float fixedHeight;

		public Rect cachedRect;
	}

	// a paragraph is is a list of images and chunks
	// moreover, floating left and right images (called "leftAlignedImages" and "rightAlignedImages"
	// respectively) are removed from the chunklist and stored separately.
	protected class Paragraph
	{
		public List<Chunk> chunks;
		public ParagraphAlign alignment;
		public int padding;
		public bool flowAroundAlignedImages;
		public bool clearLeftoverImages;

		public List<Chunk> leftAlignedImages;
		public List<Chunk> rightAlignedImages;

		public Rect cachedRect;
		public List<List<Chunk>> cachedLines;

		public Paragraph()
		{
			chunks = new List<Chunk>();
			alignment = ParagraphAlign.Unaligned;
			padding = 0;
			flowAroundAlignedImages = true;
			clearLeftoverImages = false;
		}
	};

	protected class HyperlinkInfo
	{
		public int elementID;
		public string href;
	}
};
