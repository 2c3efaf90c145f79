using UnityEngine;

public class EHtml_Parser
{
	protected bool isCrWhitespace;
	protected bool allowCEscapes;

	protected string txt;
	protected int pos;
	protected int len;	
	public int lastPullSpot;
	
	#region public functions

	public EHtml_Parser( string textToParse, bool treatCrAsSpace, bool interpretCEscapesInString )
	{
		txt = textToParse;
		pos = 0;
		len = txt.Length;
		isCrWhitespace = treatCrAsSpace;
		allowCEscapes = interpretCEscapesInString;
	}
	
	/// <summary>
	/// valid is false both at end of input and when a tag fails to parse. tags[0] holds the tag
	/// name itself and values[0] its value, or empty.
	/// </summary>
	public struct Token
	{
		public bool valid;
		public string literal;
		public string[] tags;
		public string[] values;
		public TagType tagType;
	
		public Token( string lit )
		{
			valid = true;
			literal = lit;
			tags = new string[0];
			values = new string[0];
			tagType = TagType.notATag;
		}
		
		public Token( bool success )
		{
			valid = success;
			literal = string.Empty;
			tags = new string[0];
			values = new string[0];
			tagType = TagType.notATag;
		}
	
		public Token( string lit, string[] mytags, string[] myvalues, TagType tt )
		{
			valid = true;
			literal = lit;
			tags = mytags;
			values = myvalues;
			tagType = tt;
		}
	};
	
	/// <summary>
	/// endTag is "&lt;/x&gt;" and containedTag is "&lt;x/&gt;". "&lt;x&gt;" is beginTag.
	/// </summary>
	public enum TagType { notATag, beginTag, endTag, containedTag };
	
	public Token getToken()
	{
		int numSkipped = skipSpaces();
		
		if( pos >= len )
			return new Token(false);

		// the way we deal with spaces is that any number of consecutive spaces converts into one space Token
		// since we already skipped spaces, which are saved in numSkipped, if there are any skips, return a space.
		if( numSkipped > 0 )
			return new Token(" ");
			
		// if we have a tag, return it
		if( txt[pos]=='<' ) {
			// A failed tag resets pos to its '<', and the loop below then reads the '<' as
			// ordinary text.
			Token tagToken = parseTag();
			if( tagToken.valid ) {
				return tagToken;
			}
		}
		
		// otherwise read in characters until we hit a space. 
		// Actually, we can treat '<' as a space too, which means if we hit one and have read characters already, 
		// stop reading, return the Token,and let a later call run parseTag. (because if we hit a '<' before any other characters, we'll run parseTag immediately)
		// Also, we check for escape codes like &quot; while reading in the chars, and handle them appropriately 
		
		string literal = string.Empty;
		
		do {
			// An entity such as "&lt;" yields '<' here without starting a tag, because the loop
			// test checks the raw text.
			char c = pullNextChar();	
			
			// when CRs are not whitespace, each one becomes its own Token
			if( c=='\n' && !isCrWhitespace ) {
				if( literal == string.Empty )
					return new Token("\n");
				// Steps back so the newline is returned as its own token on the next call.
				unpullChar();
				break;
			}
			
			literal += c;
		} while( pos < len && !isSpace(pos) && txt[pos]!='<' );
		
		return new Token(literal);
	
	}
	#endregion

	
	#region private functions

	// tag parser
	// You might notice a lot of calls to SkipSpaces() lying around. I think they're all necessary, but if you update
	// this parser, give some thought as to when it's okay to see spaces and when it isn't
	// (for our purpose, it's all fine, since we just turn spaces into Tokens when text is rendered)
	private Token parseTag()
	{
		// Rebuilt from the raw text, so the returned literal keeps brackets and escapes exactly as
		// written.
		int startPos = pos++; // skip <
		
		// At most 64 name/value pairs, counting the tag name, are accepted per tag.
		string[] tags = new string[64];
		string[] values = new string[64];
		
		int numParams = 0;
		
		bool closed = false;
		bool open = false;
		
		try {
			skipSpaces();
		
			if( pos < len && txt[pos]=='/' ) {
				open = true;
				pos++;
				skipSpaces();
			}
			
			char c;
			
			do {
				if( numParams >= 64 )
					throw new BadTagException("Too many parameters!");
					
				// in the context below, numParams == # of param/value sets we've found (0 being this is the first param) and the tag is the 0th
				string tag = string.Empty;
				string value = string.Empty;
				
				// Returns '\0' at end of input, which IsLetter rejects.
				c = pullNextChar();
				if( !char.IsLetter(c) ) {
					throw new BadTagException((numParams==0?"Expecting tag name ":"Expecting parameter name ") + " but found '" + c + "'");
				}
				while( true ) {
					tag += c;
						
					c = pullNextChar();
					if( !char.IsLetterOrDigit(c) )
						break;
				} 
				// Only the most recent pull can be undone, because unpullChar restores a single
				// saved position.
				unpullChar();
				
				skipSpaces();
				
				if( pos >= len ) {
					throw new BadTagException("Input unexpectedly ended after " + tag );
				}

				// if it's ' ' or '/' or '>', then we're at the end of the tag
				if( txt[pos]!='=' ) {
					tags[numParams] = tag;
					values[numParams] = value;
					numParams++;
					// This rewinds to just past the name, and the skipSpaces call below moves
					// forward again.
					unpullChar();
				} else {
					// otherwise we need to read a value
					pos++;	// advance past = character
					skipSpaces();
					
					if( pos >= len ) {
						throw new BadTagException("Input unexpectedly ended after " + tag + " = " );
					}
					
					// if it's a string literal, fight through the end of the string literal
					
					if( txt[pos]=='"' || txt[pos]=='\'' ) {
						char quote = txt[pos++];
						while( pos < len && txt[pos]!=quote ) {
							// Inside quotes, backslash escapes are always decoded, and an escaped
							// or entity quote does not end the value.
							value += pullNextChar(true);
						}
						
						if( pos<len && txt[pos]==quote ) {
							pos++; // advance past quote
							tags[numParams] = tag;
							values[numParams] = value;
							numParams++;
						} else {
							throw new BadTagException("Missing end-quote for " + tag + " = ");
						}
					
					} else {
					
						// if it's a non-string, read in char by char until we hit a space or '>'

						c = pullNextChar();
						// The first character must be a letter or digit, so "5-a" is accepted but
						// "-5" is rejected.
						if( char.IsLetterOrDigit(c) ) { // letters or digits, also allowing '-'
							while(true) {
								value += c;
								
								c = pullNextChar();
								if( !char.IsLetterOrDigit(c) && c!='-' )
									break;
							}
							unpullChar();
							
							tags[numParams] = tag;
							values[numParams] = value;
							numParams++;
						} else {
							throw new BadTagException("Expected to find a value for " + tag + ", but found '" + c + "'");
						}
					}
				}
	
				skipSpaces();
				
				// if we found '/', that means we either have an open tag or a closed tag. We already check to see if it's an open tag above,
				// so it must be a closed tag, so set the flag.
				if( pos<len && txt[pos]=='/' ) {
					// On error, pos is put back on the '/' so the logged position points at it.
					int potentialBackstepPosition = pos;
					pos++;
					skipSpaces();
					
					if( pos<len && txt[pos]=='>' ) {
						if( open ) {
							pos = potentialBackstepPosition;
							throw new BadTagException("Found '/' at both beginning and ending of tag!");
						}
						closed = true;
					} else {
						pos = potentialBackstepPosition;
						throw new BadTagException("Found '/' in tag, but not at beginning or end");
					}
				}
				
			} while( pos < len && txt[pos]!='<' && txt[pos]!='>');
			
			if( pos < len && txt[pos]=='>' ) {
				pos++;
			} else {
				if( pos >= len ) {
					throw new BadTagException("Unexpected end of tag");
				} else {
					throw new BadTagException("Found " + txt[pos] + " in the middle of a tag");
				}
			}
		} 
		catch( BadTagException bte ) {
			// Positions are logged 1-based.
			Debug.LogError("HtmlLite_Parser: Tag Error. Starts at " + (startPos+1) + ". Dies at " + (pos+1) + ": " + bte.Message );
			// Rewinding lets the caller re-read the failed tag as plain text.
			pos = startPos;
			return new Token(false);
		}

		TagType type = TagType.beginTag;
		if( open ) type = TagType.endTag;
		else if( closed ) type = TagType.containedTag;
		
		// Trims the fixed 64-slot buffers to the number of pairs actually found.
		string[] rTags = new string[numParams];
		string[] rValues = new string[numParams];
		for( int i=0; i<numParams; i++ ) {
			rTags[i] = tags[i];
			rValues[i] = values[i];
		}
		return new Token(txt.Substring(startPos,pos-startPos),rTags,rValues,type);
	}
	
	// move pos up to the next non-space. Return the number of spaces we skipped.
	private int skipSpaces()
	{
		int skipped = 0;
		
		while( pos < len && isSpace(pos) ) {
			skipped++;
			pos++;
		}
		return skipped;
	}
	
	// a space is defined as ' ', '\t', or '\n' (but only if it's a CR whitespace)
	private bool isSpace( int idx ) 
	{
		// '\r' is never treated as a space.
		return txt[idx]==' ' || txt[idx]=='\t' || (txt[idx]=='\n' && isCrWhitespace);
	}

	private char pullNextChar()
	{
		return pullNextChar(false);
	}
	
	/// <summary>
	/// Decodes one character, consuming a whole entity or escape. A '&amp;' with no known entity,
	/// or an unknown escape such as "\t", is returned as that single character.
	/// </summary>
	private char pullNextChar( bool inQuoteBlock )
	{
		// Saved before decoding so unpullChar undoes a multi-character escape in one step.
		lastPullSpot = pos;

		if( pos >= len )
			return '\0';
			
		if( txt[pos]=='&' ) {
			if( pos+6 <= len && txt.Substring(pos,6)=="&quot;" ) {
				pos += 6;
				return '"';
			}
			
			if( pos+4 <= len && txt.Substring(pos,4)=="&lt;" ) {
				pos += 4;
				return '<';
			}
			
			if( pos+4 <= len && txt.Substring(pos,4)=="&gt;" ) {
				pos += 4;
				return '>';
			}
			
			if( pos+6 <= len && txt.Substring(pos,6)=="&nbsp;" ) {
				pos += 6;
				return ' ';
			}
		}
		else if( txt[pos]=='\\' && (inQuoteBlock || allowCEscapes) && pos+1<len ) {
			if( txt[pos+1]=='\"' ) {
				pos += 2; // \"
				return '\"';
			}
			
			if( txt[pos+1]=='\'' ) {
				pos += 2; // \'
				return '\'';
			}
			if( txt[pos+1]=='n' ) {
				pos += 2; // \n
				return '\n';
			}
			if( txt[pos+1]=='\\' ) {
				pos += 2; // \\
				return '\\';
			}
		}
		
		return txt[pos++];
	}

	private void unpullChar()
	{
		pos = lastPullSpot;
	}
	
	#endregion
	
	#region private class
	
	class BadTagException : System.Exception
	{
		public BadTagException( string message ) : base (message) {}
	}
	
	#endregion
}
