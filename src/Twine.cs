/*
 * Loads a story from a Unity TextAsset by splitting its text on ":: " headers into Passage
 * objects, and then interprets the `<<...>>` macros those passages hand to InterpretRawCode. The
 * interpreter tracks if/elseif/else/endif nesting on a stack of IfState values, runs set/to
 * assignments against a shared variable dictionary, and handles print and display. Before it does
 * any of that, the nested ExpressionProcessor reduces each expression by rewriting the string over
 * and over. It substitutes variables and function calls, normalises signs, then replaces one
 * operator and its operands with the result until no pass changes the text. The constructor must
 * create every Passage before calling SetupText on any of them, and only then activate the current
 * passage.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Twine {
	/// <summary>
	/// Free lets code run. NextIf means this level's branch was false, so a later else/elseif may
	/// still run. EndIf means a branch at this level was already taken. EndIf_Disabled marks an if
	/// met inside a skipped region. Null is returned by GetParentIfState when the stack is empty.
	/// </summary>
	public enum IfState {
		Free,
		NextIf,
		EndIf,
		EndIf_Disabled, Null
	}
	/// <summary>
	/// Display appends every passage it finds and activates, in call order.
	/// </summary>
	public List<Passage> displayedPassages = new List<Passage>();
	/// <summary>
	/// Keys are names without the leading '$', because both GetVariable and Set strip it before
	/// lookup.
	/// </summary>
	public Dictionary<string, Variable> variables = new Dictionary<string, Variable>();
	/// <summary>
	/// A passage's index here is its position in the ":: " split, and that same number is the id
	/// given to its Passage and stored in currentPassage/previousPassage.
	/// </summary>
	public Passage[] passages;
	private int previousPassage, currentPassage;
	public int turns;
	public bool show_rawLinks = true;
	public bool autoSilently_code = true;
	public ExpressionProcessor processor;
	/// <summary>
	/// Stack of nested if levels; the last element is the current level, and baseIfState acts as
	/// the level beneath the whole stack.
	/// </summary>
	private List<IfState> ifStates = new List<IfState>();
	private IfState baseIfState;

	/// <summary>
	/// Master switch: while false, DebugMessage logs nothing, whatever the flags below say.
	/// </summary>
	private bool showDebug = false;
	private bool showPassageLinks = true;
	private bool showPassageCode = true;
	private bool showActivate = true;
	private bool showActivateCode = true;
	private bool showLoadingPassage = true;
	private bool showActivateCode_Extended = false;

	public Twine( TextAsset tweeFile, bool show_rawLinks ) {
		float timer = Time.realtimeSinceStartup;

		this.show_rawLinks = show_rawLinks;
		processor = new ExpressionProcessor( this );


		Debug.LogWarning("TO-DO: Remaining Logic Operators");
		Debug.LogWarning("TO-DO: Function");

		// Windows line endings are normalised first so the title search below only has to find
		// "\n". Any text before the first ":: " also becomes a chunk of its own.
		string[] packages = tweeFile.text.Replace("\r\n", "\n").Split(new string[] { ":: " }, StringSplitOptions.RemoveEmptyEntries);
		passages = new Passage[packages.Length];

		DebugMessage("<b><color=blue>= = = Loading Passages = = =</color></b>", DebugMessageType.LoadingPassage);
		//create packages
		for (int p = 0; p < packages.Length; p++) {
			// The chunk's text up to its first newline is the title, and the trimmed remainder is
			// the passage body.
			for (int i = 0; i < packages[p].Length; i++) {
				if (packages[p][i] == Char.Parse("\n")) {
					string title = packages[p].Substring(0, i);
					// The passage titled exactly "Start" becomes current; if there is none,
					// currentPassage keeps its default of 0.
					if (title == "Start") SetCurrentPassage( p );

					passages[ p ] = new Passage( p, title, packages[ p ].Substring( i + 1, packages[ p ].Length - ( i + 1 ) ).Trim(), this);
					break;
				}
			}
		}
		//seperate into text, links and codes
		for (int p = 0; p < packages.Length; p++) {
			DebugMessage("<color=blue>/ / / / / / / / / / / / / / / / /</color>", DebugMessageType.LoadingPassage);
			// SetupText runs in a second pass, once every Passage exists, so a passage can refer
			// to passages that come later in the file.
			passages[p].SetupText( show_rawLinks );

			DebugMessage("<size=15><b>" + passages[p].title + "</b></size>", DebugMessageType.LoadingPassage);
			for (int i = 0; i < passages[p].textLines.Count; i++) {
				DebugMessage("<size=10>" + passages[p].textLines[i].text + "</size>", DebugMessageType.LoadingPassage);
			}
		}
		DebugMessage("<b><color=blue>= = = Finished Loading = = =</color></b>", DebugMessageType.LoadingPassage);

		// The starting passage is activated only after all passages are set up; Display makes the
		// same call with true for passages it pulls in.
		GetCurrentPassage().Activate( false );

		timer = Time.realtimeSinceStartup - timer;
		Debug.Log("Setup Twine in :" + timer + "s");
	}

	public IfState GetCurrentIfState() {
		if (ifStates.Count > 0)
			return ifStates[ifStates.Count - 1];
		else return baseIfState;
	}

	/// <summary>
	/// Returns the level below the current one: baseIfState when the stack holds one element, and
	/// Null when the stack is empty, since then the current level is the base itself.
	/// </summary>
	public IfState GetParentIfState() {
		if (ifStates.Count == 0) return IfState.Null;

		if (ifStates.Count > 1)
			return ifStates[ifStates.Count - 2];
		else return baseIfState;
	}

	public void SetCurrentIfState( IfState newIfState ) {
		if (ifStates.Count > 0)
			ifStates[ifStates.Count - 1] = newIfState;
		else baseIfState = newIfState;
	}

	/// <summary>
	/// True only at top level with no open branch, e.g. after ResetIfStates.
	/// </summary>
	public bool IfStateAbsoluteFree() {
		return ifStates.Count == 0 && baseIfState == IfState.Free;
	}

	public void ResetIfStates() {
		ifStates.Clear();
		baseIfState = IfState.Free;
	}

	/// <summary>
	/// The loading group is checked first. A message type that is disabled there can still be
	/// logged by the activation group only if it belongs to that group.
	/// </summary>
	public void DebugMessage( string message, DebugMessageType debugType ) {
		if (!showDebug) return;

		if (showLoadingPassage) {
			if ((debugType == DebugMessageType.LoadingPassage) ||
				(debugType == DebugMessageType.PassageLink && showPassageLinks) ||
				(debugType == DebugMessageType.PassageCode && showPassageCode)) {
				Debug.Log(message);
				return;
			}
		}

		if (showActivate) {
			if (debugType == DebugMessageType.Activate || (debugType == DebugMessageType.ActivateCode && showActivateCode) ||
				(debugType == DebugMessageType.ActivateCode_Extended && showActivateCode_Extended)) {
				Debug.Log(message);
				return;
			}
		}
	}

	public Passage GetCurrentPassage() {
		return passages[currentPassage];
	}

	public Passage GetPreviousPassage(){
		return passages[previousPassage];
	}

	public void SetCurrentPassage( int id ) {
		currentPassage = id;
	}

    public void SetPreviousPassage(int id){
        previousPassage = id;
    }

	/// <summary>
	/// "$gold" and "gold" find the same entry. A missing name is logged, set to "0" through Set,
	/// and then looked up again by recursion, so callers get a Variable back instead of a failure.
	/// </summary>
	public Variable GetVariable( string variableName ) {
		if (variableName[0] == '$')
			variableName = variableName.Substring( 1, variableName.Length - 1 );

		if (variables.ContainsKey(variableName))
			return variables[variableName];

		Debug.LogError("No variable found $" + variableName + " created it");
		Set( new string[] { "set", "$" + variableName, "to", "0" } );
		return GetVariable( variableName );
	}

	/// <summary>
	/// Removes the &lt;&lt; &gt;&gt; wrapper, splits off any assignment prefix, reduces the rest
	/// with the processor, and then dispatches to IfStatement, display, Set or Print. Only
	/// print-style output, including a bare value, produces a non-empty return string.
	/// </summary>
	public string InterpretRawCode( string code_raw ) {
		string interpret = string.Empty;

		//remove encasing << >>
		if (code_raw.Length > 3 && code_raw.Substring( 0, 2 ) == "<<")
			code_raw = code_raw.Substring( 2, code_raw.Length - 2 );
		// Each end is stripped only when the string is longer than 3 characters, so very short
		// codes keep their brackets.
		if (code_raw.Length > 3 && code_raw.Substring( code_raw.Length - 2, 2 ) == ">>")
			code_raw = code_raw.Substring( 0, code_raw.Length - 2 );

		// Code outside a running branch is skipped, except for if-family keywords. Those must
		// still be processed so that nesting and else/endif bookkeeping stay correct inside
		// skipped regions.
		if (GetCurrentIfState() == IfState.Free || (code_raw.Length > 1 && code_raw.Substring( 0, 2 ) == "if") ||
			(code_raw.Length > 3 && code_raw.Substring( 0, 4 ) == "else") ||
			(code_raw.Length > 5 && code_raw.Substring( 0, 6 ) == "elseif") ||
			(code_raw.Length > 4 && code_raw.Substring( 0, 5 ) == "endif")) {
			DebugMessage("<color=magenta><i>CODE ACTIVATED </i></color> <<" + code_raw + ">>", DebugMessageType.ActivateCode);

			//check for set/display with "(alt:)... pattern
			string setOrDisplayPrevious = string.Empty;
			{
				// Scans outside quotes. Any space means the code is not a single bare name. An
				// assignment '=' (not part of ==, !=, <=, >=) or a " to " word moves everything up
				// to the operator into setOrDisplayPrevious. For "set $a to 2+3", 't' of "to" sits
				// at index 7, so the prefix becomes "set $a to" and only " 2+3" is reduced.
				bool inSQuote = false;
				bool inDQuote = false;
				bool isSetOrDisplay = true;
				for (int c = 0; c < code_raw.Length; c++) {
					if ((code_raw[c] == '\'') && !inDQuote) inSQuote = !inSQuote;
					if ((code_raw[c] == '\"') && !inSQuote) inDQuote = !inDQuote;

					if (!inDQuote && !inSQuote) {
						if (code_raw[c] == ' ') isSetOrDisplay = false;

						if (c > 0 && c + 2 < code_raw.Length) {
							if ((c + 1 < code_raw.Length && code_raw[c] == '=' && code_raw[c + 1] != '=' && code_raw[c - 1] != '!' && code_raw[c - 1] != '<' && code_raw[c - 1] != '>' && code_raw[c - 1] != '=') ||
								(code_raw[c] == 't' && code_raw[c + 1] == 'o' && code_raw[c - 1] == ' ' && code_raw[c + 2] == ' ')) {
								setOrDisplayPrevious = code_raw.Substring( 0, c + 2 );
								code_raw = code_raw.Substring( c + 2, code_raw.Length - ( c + 2 ) );
							}
						}
					}
				}

				// A lone token other than else/endif is first tried as a passage name. If Display
				// found and activated a passage, nothing is printed; otherwise interpretation
				// continues and the token is treated as a value.
				if (code_raw != "else" && code_raw != "endif" && isSetOrDisplay) {
					string display = Display( new string[] { code_raw } );
					if (display != "notdisplayed_variable") return string.Empty;
				}
			 }

			// Only the part after the assignment operator is reduced, so the variable name on the
			// left is never replaced by its value; the prefix is then rejoined with a space.
			code_raw = processor.LocateOperators_And_CalculateExpressions( code_raw );
			code_raw = setOrDisplayPrevious + " " + code_raw;
			DebugMessage("reduced ->" + code_raw, DebugMessageType.ActivateCode);

			//further processing
			string[] parameters = HQ.SplitExceptQuotes( ' ', code_raw, true );
			// If-family statements are consumed here. Everything else runs only while the current
			// level is Free, because IfStatement may just have changed the state.
			bool statementUsed = IfStatement( parameters );
			if (!statementUsed && GetCurrentIfState() == IfState.Free) {
				// Each pass either displays, performs assignments and then prints, or breaks. Set
				// shrinks the parameter list, which is what lets the Print check end the loop;
				// 10000 caps the number of passes.
				for (int r = 0; r < 10000; r++) {
					if (parameters[0].ToLower() == "display") { Display( parameters ); break; }

					for (int p = 0; p < parameters.Length; p++) {
						// Example: ["$a","to","5"] sets a to 5, and Set returns ["$a"]. Its single
						// token then goes to Print below, so "$a to 5" assigns and prints 5.
						if (parameters[p] == "to" || parameters[p] == "=") parameters = Set( parameters );
					}

					if (parameters[0].ToLower() == "print" || parameters.Length == 1) { interpret = Print( parameters ); break; } //display style output

					if (parameters.Length == 0) break;
				}
			}

		}
		return interpret;
	}

	/// <summary>
	/// Uses the first "=" or "to" found between the first and last token. The token before it,
	/// minus its first character, is the name, and the token after it is the new value.
	/// </summary>
	private string[] Set( string[] parameters ) {
		for (int i = 1; i < parameters.Length - 1; i++) {
			if (parameters[i] == "=" || parameters[i] == "to") {
				string variableName = parameters[i - 1].Substring( 1, parameters[i - 1].Length - 1 );

				// A known name gets its entry replaced by a new Variable; for an unknown name only
				// the constructor is called, with this Twine passed in.
				if (!variables.ContainsKey( variableName )) new Variable( variableName, parameters[i + 1], this );
				else variables[variableName] = new Variable( variableName, parameters[i + 1], this );


				// A "set" statement returns a single empty token, so the caller's Print step
				// produces empty output.
				if (parameters[0] == "set") {
					return new string[] { string.Empty };
				} else {
					// Removes the operator and value tokens and keeps the rest, so the variable
					// token stays behind for printing; e.g. ["$a","to","5"] with i = 1 becomes
					// ["$a"].
					if (parameters[i - 1] == ("$" + variableName)) {
						string[] r = new string[parameters.Length - 2];
						for (int k = 0; k < r.Length; k++) {
							if (k < i) r[k] = parameters[k];
							else r[k] = parameters[k + 2];
						}
						return r;
					} else {
						Debug.LogError("Set: invalid things before Variable");
					}
				}
			}
		}
		// Reached when no operator sat between the first and last token, or when the token before
		// it was not the "$"-prefixed name.
		Debug.LogError("Set: Failed to set anything (based on parameters)");
		for (int p = 0; p < parameters.Length; p++) Debug.Log("<color=red>" + parameters[p] + "</color>");

		return new string[] { string.Empty };
	}

	/// <summary>
	/// Accepts "print x" or a single token. A '$' token is replaced by the variable's data, and
	/// outer quotes are removed last, so "\"hi\"" prints as hi.
	/// </summary>
	private string Print( string[] parameters ) {
		string p = string.Empty;

		if (parameters[0] == "print" && parameters.Length == 2) {
			p = parameters[1];
		} else if (parameters.Length == 1) {
			p = parameters[0];
		} else {
			Debug.LogError("Print: Invalid parameters");
			for (int i = 0; i < parameters.Length; i++) Debug.Log("@" + parameters[i] + "@");
		}

		if (p.Length > 1 && p[0] == '$') p = GetVariable( p ).GetValue().data;
		p = HQ.RemoveOutterQuotes( p );

		return p;
	}

	/// <summary>
	/// Returns true when the parameters were an if-family statement it handled. The condition must
	/// already be reduced to one token, hence the length-2 checks. Trace for top-level `&lt;&lt;if
	/// true&gt;&gt;A&lt;&lt;else&gt;&gt;B&lt;&lt;endif&gt;&gt;`: the if sets base to EndIf and
	/// pushes Free, so A runs. The else sees Free with an EndIf parent, pops and leaves EndIf, so B
	/// is skipped. The endif finds an empty stack and sets base back to Free.
	/// </summary>
	private bool IfStatement( string[] parameters ) {
		// Malformed forms are only logged: "end", else with extra tokens, and elseif with no
		// condition.
		if (parameters[0] == "end" ||
			(parameters[0] == "else" && parameters.Length > 1) ||
			(parameters[0] == "elseif" && parameters.Length == 1)) {

			string reported = string.Empty;
			for (int i = 0; i < parameters.Length; i++) reported += " " + parameters[i];
			reported = reported.Substring( 1, reported.Length - 1 );

			Debug.LogError("If:Faulty if statement @" + reported + "@");
		}
		//=================================================
		else if (parameters.Length >= 2 && ((parameters[0] == "if" && parameters.Length == 2) || (parameters[0] == "elseif" && parameters.Length == 2))) {
			// If a branch at this level was already taken, the elseif is skipped. If we are inside
			// the taken branch's body (Free with an EndIf parent), that body frame is popped and
			// the level marked EndIf. In the NextIf case it falls through and is evaluated like an
			// if at the same level.
			if (parameters[0] == "elseif") {
				
				if (GetCurrentIfState() == IfState.EndIf || GetCurrentIfState() == IfState.EndIf_Disabled) {
					return true;
				} else 
				if (GetCurrentIfState() == IfState.Free) {
					if (GetParentIfState() == IfState.EndIf || GetParentIfState() == IfState.EndIf_Disabled) {
						ifStates.RemoveAt( ifStates.Count - 1 );
						SetCurrentIfState( IfState.EndIf );
						return true;
					}
				}
			}
			// An if inside a skipped region pushes a disabled frame, so that its own endif pops
			// exactly that frame and leaves the outer state alone.
			if (parameters[0] == "if" && GetCurrentIfState() != IfState.Free) {
				ifStates.Add( IfState.EndIf_Disabled );
				return true;
			}
			
			// A false condition marks the level NextIf without pushing, so the body is skipped
			// until else/elseif. Any other token counts as true: the level becomes EndIf and a
			// Free frame is pushed for the body.
			if (parameters[1].ToLower() == "false") {
				SetCurrentIfState( IfState.NextIf );
			}else
			if (parameters[1].ToLower() == "true") {;
				SetCurrentIfState( IfState.EndIf ); ifStates.Add( IfState.Free );
			} else {
				Debug.LogWarning("If: Statement was true without being a boolean " + parameters[1]);
				SetCurrentIfState( IfState.EndIf ); ifStates.Add( IfState.Free );
			}
			return true;
		//==================================================
		} else if (parameters.Length == 1) {
			if (parameters[0] == "else") {

				// After a false branch the else body runs with a new Free frame. After a true
				// branch (Free frame, EndIf parent) the frame is popped and the level stays EndIf,
				// so the else body is skipped.
				if (GetCurrentIfState() == IfState.NextIf) {
					SetCurrentIfState( IfState.EndIf ); ifStates.Add( IfState.Free );
				} else
				if (GetCurrentIfState() == IfState.Free) {
					if (GetParentIfState() == IfState.EndIf || GetParentIfState() == IfState.EndIf_Disabled) {
						ifStates.RemoveAt( ifStates.Count - 1 );
						SetCurrentIfState( IfState.EndIf );
					}
				}
				return true;

			} else if (parameters[0] == "endif") {
				// With an empty stack, or a level that is NextIf or EndIf, the level is simply
				// reset to Free. Otherwise the top frame is popped, and the level beneath becomes
				// Free unless the popped frame was a disabled nested if, whose outer region must
				// stay skipped.
				if (ifStates.Count == 0 || GetCurrentIfState() == IfState.NextIf || GetCurrentIfState() == IfState.EndIf) SetCurrentIfState( IfState.Free );

				else { bool prevEndifDisabled = GetCurrentIfState() == IfState.EndIf_Disabled; ifStates.RemoveAt( ifStates.Count - 1 ); if (!prevEndifDisabled) SetCurrentIfState( IfState.Free ); }
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Accepts "display name", stripping one pair of matching quotes when the name is longer than 2
	/// characters, or a single token. A '$' token is replaced by the variable's data. The first
	/// passage whose title matches exactly is recorded and activated.
	/// </summary>
	private string Display( string[] parameters ) {
		string p = string.Empty;

		if (parameters[0] == "display" && parameters.Length == 2) {
			p = parameters[1];
			if (p.Length > 2) {
				if ((p[0] == '"' && p[p.Length-1] == '"') ||
					(p[0] == '\'' && p[p.Length-1] == '\'')) {
					p = p.Substring( 1, p.Length - 1); p = p.Substring( 0, p.Length - 1);
				}
			}
		} else if (parameters.Length == 1) {
			p = parameters[0];
		} else {
			Debug.LogError("Display: Invalid parameters");
		}

		if (p.Length > 1 && p[0] == '$') p = GetVariable( p ).GetValue().data;

		DebugMessage("<color=purple><b>Displaying passage: (" + p + ")</b></color>", DebugMessageType.ActivateCode);
		bool foundPassage = false;
		for (int i = 0; i < passages.Length; i++) {
			if(passages[i].title == p){
				foundPassage = true;
				displayedPassages.Add( passages[i] );
				passages[i].Activate( true );
				return "displayed";
			}
		}
		if (!foundPassage) Debug.LogError("Display: No passage found named @" + p + "@");

		// This return value is what InterpretRawCode checks to decide whether to keep interpreting
		// the code as a value.
		return "notdisplayed_variable";
	}

	/// <summary>
	/// Evaluates an expression by rewriting its text in place. The fields below carry scan state
	/// between PerformArithmeticOperator, SetupSide and FoundSide for the operation being reduced.
	/// </summary>
	public class ExpressionProcessor {
		/// <summary>
		/// Null (0) means no operand was found; callers test (int) &gt; 0 to ask whether a side was
		/// located.
		/// </summary>
		public enum Arith_VTypes{
			Null = 0,
			Float = 1,
			String = 2,
			Bool = 3,
			Variable = 4,
			Plus = 5
		}
	
		/// <summary>
		/// Rows are tried top to bottom, so earlier rows bind tighter: brackets, not,
		/// multiplicative, additive, relational, equality, and, or. Empty strings only pad rows to
		/// equal width. Word operators include their surrounding spaces so that they match only as
		/// separate words.
		/// </summary>
		string[,] lookFor = new string[,] {
			{"(", ")", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty},
			{"!", " not ", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty},
			{"*", "/", "%", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty},
			{"+", "-", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty},
			{">=", " gte ", "<=", " lte ", ">", " gt ", "<", " lt "},
			{"==", " is ", " eq ", "!=", " neq ", string.Empty, string.Empty, string.Empty},
			{"&&", " and ", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty},
			{"||", " or ", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty},
		};

		/// <summary>
		/// Each row holds a function name and its required argument count, with -1 meaning any
		/// count; the row index is the id that CallFunction switches on.
		/// </summary>
		string[,] functionInfo = new string[,] {
			{"either","-1"},
			{"random", "2"},
			{"previous", "0"},
			{"visited", "-1"},
			{"turns", "0"},
			{"passage", "0"},
		};

		Twine twine;
		
		/// <summary>
		/// Raised on each entry into the loop and lowered on each exit, so it tracks how deeply
		/// parenthesised subexpressions are being reduced.
		/// </summary>
		int calculationDepth;
		/// <summary>
		/// Set by PerformArithmeticOperator when an operation could be neither resolved nor
		/// rewritten, so that the loop returns the text as it stands instead of retrying forever.
		/// </summary>
		bool code_notChanged;
		

		Arith_VTypes rightSide, leftSide, found;
		string full_operation;
		int decimalCount;

		bool inSQuote, inDQuote;
		bool canBeVariable;
		int markerLeft, markerRight;

		int spaceCheckAfterNegative;

		/// <summary>
		/// True when the last result came from numeric arithmetic, which is what decides whether an
		/// explicit '+' sign is added to it.
		/// </summary>
		bool didCalc;

        public ExpressionProcessor( Twine twine ) {
			this.twine = twine;
		}

		/// <summary>
		/// Resets the depth and the stop flag for each top-level expression; the recursion for
		/// brackets calls the loop directly and leaves them as they are.
		/// </summary>
		public string LocateOperators_And_CalculateExpressions( string code_raw ) {
			calculationDepth = -1;
			code_notChanged = false;
			return LocateOperators_And_CalculateExpressions_Loop( code_raw );
		}
		/// <summary>
		/// Passes run in order. Pass -3 substitutes variables and function calls, -2 merges runs of
		/// signs, -1 adds a leading zero to bare decimals, and 0 and up try each lookFor row. Any
		/// rewrite that jumps to L0 starts again from pass -3 on the new text. The method returns
		/// once every pass finds nothing to do, or once code_notChanged is set.
		/// </summary>
		string LocateOperators_And_CalculateExpressions_Loop( string code_raw ) {
			calculationDepth++;
			L0:;
			// Holds the first quote or operator met in the current scan; an empty value lets the
			// sign rules below apply.
			string twoof = string.Empty;

			if (code_notChanged) {
				calculationDepth--;
				return code_raw;
			} else code_notChanged = false;

			//find function
			for (int operatorArrayPos_i = -3; operatorArrayPos_i < lookFor.GetLength( 0 ); operatorArrayPos_i++) {
				bool lookForPlus = true;
				bool inSingleQuote = false, inDoubleQuote = false;
				bool lookForPlus_numberCheck = false;
				for (int i = 0; i < code_raw.Length; i++) {
					// Becomes true once a digit, '$' or quote has been seen. Until then, a '-' or
					// '+' found by the additive row is treated as a sign, not a binary operator.
					if (operatorArrayPos_i > -1 && !lookForPlus_numberCheck) {
						if (char.IsDigit( code_raw[i] ) || code_raw[i] == '$') {
							lookForPlus_numberCheck = true;
						}
					}

					if (!inSingleQuote && code_raw[i] == '"') { lookForPlus_numberCheck = true; twoof = "\""; inDoubleQuote = !inDoubleQuote; }
					if (!inDoubleQuote && code_raw[i] == '\'') { lookForPlus_numberCheck = true; twoof = "'"; inSingleQuote = !inSingleQuote; }

					if (!inSingleQuote && !inDoubleQuote) {
						L1:;
						//locating function
						if (operatorArrayPos_i == -3) {
							// Replaces "$name", running up to the first invalid name character or
							// the end of the text, with the variable's data. i then points at the
							// last inserted character, so scanning resumes after it; e.g. "$a+1"
							// with a = 4 becomes "4+1".
							if (code_raw[i] == '$') {
								for (int b = i + 1; b < code_raw.Length; b++) {
									if ((!Variable.ValidVariableNameChar( code_raw[b] )) || (b == code_raw.Length - 1)) {
										if (b == code_raw.Length - 1 && Variable.ValidVariableNameChar( code_raw[b] )) b++;
										string beforeChange = ( code_raw.Substring( 0, i ) + twine.GetVariable( code_raw.Substring( i, b - i ) ).GetValue().data );
										i = beforeChange.Length - 1;
										beforeChange += code_raw.Substring( b, code_raw.Length - b );
										code_raw = beforeChange;
										goto L1;
									}
								}
							}

							// Walks back from '(' to the previous space or the start to read the
							// function name, then collects comma-separated arguments up to the
							// next ')'. When the count fits, "name(args)" is replaced by the
							// output and scanning restarts at the name's position; e.g. "random(1,
							// 6)" gets the arguments ["1","6"].
							if (code_raw[i] == '(' && i + 1 < code_raw.Length) {
								int funcID, funcParamterCount;
								for (int a = i - 1; a >= 0; a--) {
									// Reaching index 0 sets a to -1, so the name substring starts
									// at the very first character.
									if (code_raw[a] == ' ' || a - 1 == -1) {
										if (a - 1 == -1) a = -1;
										funcID = FunctionInfo( code_raw.Substring( a + 1, i - ( a + 1 ) ), out funcParamterCount );
										if (funcID != -1) {
											List<string> paramters = new List<string>();

											int funcP_start = i + 1;
											for (int j = i + 1; j < code_raw.Length; j++) {
												if (code_raw[j] == ',') {
													paramters.Add( code_raw.Substring( funcP_start, j - funcP_start ).Trim() );
													funcP_start = j + 1;
												}

												if (code_raw[j] == ')') {
													if (j - funcP_start > 0) {
														paramters.Add( code_raw.Substring( funcP_start, j - funcP_start ).Trim() );
													}

													if (funcParamterCount == -1 || paramters.Count == funcParamterCount) {
														string output;

														if (CallFunction( funcID, paramters, out output )) {
															string beforeChange = code_raw.Substring( 0, a + 1 );
															if (a == -1) a = 0; i = a;
															code_raw = beforeChange + output + code_raw.Substring( j + 1, code_raw.Length - ( j + 1 ) );

															goto L1;
														}

													} else { a = 0; j = code_raw.Length; }
												}
											}
										}
									}
								}
							}
							// Pass -3 only substitutes and never matches operators.
							continue;
						}


						//----------------------------------------
						

						//turning '-' into '+' or removing all
						if (operatorArrayPos_i == -2 && lookForPlus) {
							if (code_raw[i] == '-') {
								for (int j = 1; i + j < code_raw.Length; j++) {
									//remove with no change
									if ((code_raw[i + j] != '-' && code_raw[i + j] != '+' && code_raw[i + j] != ' ')) {
										i += j;
										if (i > code_raw.Length) i = code_raw.Length;
										break;
									}

									//replace with minus/negative sign
									if (code_raw[i + j] == '-' || code_raw[i + j] == '+') {
										code_raw = (code_raw.Substring( 0, i ) + PlusOrMinus_Combine( code_raw[i].ToString(), code_raw[i + j].ToString() ) + code_raw.Substring( i + j + 1, code_raw.Length - ( i + j + 1 ) ));
										lookForPlus = false;
										break;
									}
								}
							}
							continue;
						} else if (operatorArrayPos_i == -1 && code_raw[i] == '.' && i > 0 && !char.IsDigit( code_raw[i - 1] ) && !inDoubleQuote && !inSingleQuote) {
							code_raw = code_raw.Insert( i, "0" );
							i++;
						} else if (operatorArrayPos_i > -1) {

							for (int j = 0; j < lookFor.GetLength( 1 ); j++) {
								// For the additive row, an operator from a later row that starts
								// here clears the operand flag. So in "3 > -2" the '-' after '>'
								// is skipped as the sign of 2 rather than computed as a
								// subtraction.
								if (operatorArrayPos_i == 3) {
									if (lookForPlus_numberCheck) {
										for (int operatorArrayPos_i3 = operatorArrayPos_i + 1; operatorArrayPos_i3 < lookFor.GetLength( 0 ); operatorArrayPos_i3++) {
											for (int j3 = 0; j3 < lookFor.GetLength( 1 ); j3++) {
												if (LookForIfCheck(operatorArrayPos_i3, j3, i, code_raw)) {
													lookForPlus_numberCheck = false;
													twoof = string.Empty;
													goto L2none;
												}
												if (lookFor[operatorArrayPos_i3, j] == string.Empty) j3 = lookFor.GetLength( 1 );
											}
										}
									}
								}
								L2none:;

								// A leading '-' with no operand before it is left alone as a sign,
								// while such a '+' is deleted outright. '!' followed by '=' is
								// left for the equality row. Any other match is evaluated by
								// Expressions, and all passes restart.
								if (LookForIfCheck(operatorArrayPos_i, j, i, code_raw)) {
									if (twoof == string.Empty) twoof = lookFor[operatorArrayPos_i, j];

									if (!lookForPlus_numberCheck && twoof == "-") { twoof = string.Empty; continue; } else
									if (!lookForPlus_numberCheck && twoof == "+") { twoof = string.Empty; code_raw = code_raw.Substring( 0, i ) + code_raw.Substring( i + 1, code_raw.Length - ( i + 1 ) ); goto L0; }

									if (lookFor[operatorArrayPos_i, j] == "!" && i + 1 < code_raw.Length && code_raw[i + 1] == '=') continue;
									
									code_raw = Expressions( i, i + lookFor[operatorArrayPos_i, j].Length - 1, lookFor[operatorArrayPos_i, j], code_raw );
									twine.DebugMessage( "Current Equation: " + code_raw, DebugMessageType.ActivateCode_Extended );
									
									goto L0;
								}

								// An empty entry marks the end of this row's operators.
								if (lookFor[operatorArrayPos_i, j] == string.Empty) j = lookFor.GetLength( 0 );
							}
						}
					}
				}
			}

			calculationDepth--;
			return code_raw;
		}

		/// <summary>
		/// True when the non-empty operator text appears at code_i and fits within the string.
		/// </summary>
		bool LookForIfCheck(int lookFor_i, int lookFor_j, int code_i, string code_raw) {
			if (lookFor[lookFor_i, lookFor_j] != string.Empty &&
				code_i + lookFor[lookFor_i, lookFor_j].Length - 1 < code_raw.Length &&
				code_raw.Substring( code_i, lookFor[lookFor_i, lookFor_j].Length ) == lookFor[lookFor_i, lookFor_j]) {

				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the row index and sets the argument count; an unknown name gives -1 with a count
		/// of -2, which never equals a real list size.
		/// </summary>
		int FunctionInfo( string function, out int parametersCount ) {
			for (int i = 0; i < functionInfo.GetLength( 0 ); i++) {
				if (function == functionInfo[i,0]) {
					parametersCount = int.Parse( functionInfo[i,1] );
					return i;
				}
			}
			parametersCount = -2;
			return -1;
		}

		/// <summary>
		/// The case numbers follow the row order of functionInfo; random's two arguments are parsed
		/// as floats.
		/// </summary>
		bool CallFunction( int functionID, List<string> parameters, out string output ) {
			switch (functionID) {
				case 0:
					output = Either( parameters );
					return true;
				case 1:
					output = Random_Func( float.Parse( parameters[0] ), float.Parse( parameters[1] ) );
					return true;
				case 2:
					output = Previous();
					return true;
				case 3:
					output = Visited( parameters );
					return true;
				case 4:
					output = Turns();
					return true;
				case 5:
					output = Passage();
					return true;
				default:
					output = string.Empty;
					return false;
			}
		}

		/// <summary>
		/// Returns the element that ends up first after Shuffle on the argument list; arguments
		/// keep any quotes they were written with.
		/// </summary>
		string Either(List<string> parameters) {
			parameters.Shuffle();
			return parameters[0];

		}
		string Random_Func( float value, float value2 ) {
			// Whole-number bounds give a whole number from value to value2, both included.
			if (value % 1 == 0 && value2 % 1 == 0) return UnityEngine.Random.Range( (int)value, (int)value2 + 1 ).ToString();
			return UnityEngine.Random.Range(value, value2).ToString();
		}
		string Previous() {
			// The title is wrapped in double quotes so that later comparisons treat it as a string
			// operand.
			return "\"" + twine.GetPreviousPassage().title + "\"";
		}
		/// <summary>
		/// Returns the smallest visited count among the named passages, with quotes removed from
		/// the names first. Each name is matched at most once because it is removed when found;
		/// e.g. A visited 3 times and B once gives "1". With no arguments it returns the current
		/// passage's count.
		/// </summary>
		string Visited( List<string> parameters ) {
			if (parameters.Count > 0) {
				int visited = int.MaxValue;
				for (int i = 0; i < parameters.Count; i++) parameters[i] = HQ.RemoveOutterQuotes( parameters[i] );
				
				for (int i = 0; i < twine.passages.Length; i++) {
					for (int j = 0; j < parameters.Count; j++) {
						if (twine.passages[i].title == parameters[j]) {
							if (twine.passages[i].visited < visited) visited = twine.passages[i].visited;
							parameters.RemoveAt( j );
							break;
						}
					}
				}

				// None of the passages found: never visited.
				return (visited == int.MaxValue ? 0 : visited).ToString();
				
			} else {
				 Passage p = twine.GetCurrentPassage ();
				 return p.visited.ToString ();
			}
		}
		string Turns() {
			return twine.turns.ToString();
		}
		string Passage() {
			return "\"" + twine.GetCurrentPassage().title + "\"";
		}

		string Parameters( string id ) {
			return string.Empty;
		}

		/// <summary>
		/// For "(", the brackets are counted from the opening one to find its partner. The inside
		/// is reduced recursively and spliced back without the brackets, so "(1+3)" is replaced by
		/// whatever "1+3" reduces to. A stray ")" logs an error and empties the text.
		/// </summary>
		string Expressions( int operatorPos_Left, int operatorPos_Right, string operatorString, string code_raw ) {
			if (operatorString == "(") {
				int brackets = 0;
				bool foundOpposite = false;
				for (int i = operatorPos_Left; i < code_raw.Length; i++) {
					if (code_raw[i] == '(') brackets++;

					if (code_raw[i] == ')') {
						brackets--;
						if (brackets == 0) {
							foundOpposite = true;
							code_raw = code_raw.Substring( 0, operatorPos_Left )+ 
								LocateOperators_And_CalculateExpressions_Loop(code_raw.Substring(operatorPos_Left+1, i-(operatorPos_Left+1)))+
								code_raw.Substring( i+1, code_raw.Length-(i+1) );

							goto L0;
						}
					}
				}

				if (!foundOpposite) {
					Debug.LogError( "Missing \')\' bracket in " + code_raw );
					return string.Empty;
				}
			} else
			if (operatorString == ")") {
				Debug.LogError( "Missing \'(\' bracket in " + code_raw );
				return string.Empty;
			}

			// -- -- -- -- -- -- -- -- 

			code_raw = PerformArithmeticOperator( operatorPos_Left, operatorPos_Right, operatorString, code_raw );
	
			L0: return code_raw;
		}
		/// <summary>
		/// Pads the text with one space on each side and shifts the positions to match. It finds
		/// the right operand by scanning forward and the left operand by scanning back, except for
		/// unary not. It then builds full_operation as "left op right", evaluates it by operand
		/// types, and writes the result over the span from markerLeft to markerRight.
		/// </summary>
		string PerformArithmeticOperator( int operatorPos_Left, int operatorPos_Right, string operatorString, string code_raw ) {
			full_operation = string.Empty + operatorString; //storing the operator
			code_raw = " " + code_raw + " ";
			operatorPos_Left += 1; operatorPos_Right+=1; //to take into consideration the added space

			rightSide = Arith_VTypes.Null; leftSide = Arith_VTypes.Null;

			ResetSearchVariables();

			//finding right side value
			for (int i = (operatorPos_Right + 1); i < code_raw.Length; i++) {
				SetupSide(i, true, operatorPos_Right, code_raw);
				if ((int)rightSide > 0) break;
			}
			if ((int)rightSide == 0) Debug.LogError( "Error finding a right side of operation from " + operatorPos_Right +" in @" + code_raw + "@" );

			ResetSearchVariables();

			//finding left side value
			if (operatorString != "!" && operatorString != " not ") {
				for (int k = operatorPos_Left - 1; k >= 0; k--) {
					SetupSide(k, false, operatorPos_Left, code_raw );
					if ((int)leftSide > 0) break;
				}
				if ((int)leftSide == 0) Debug.LogError( "Error finding a left side of operation from " + operatorPos_Left + " in @" + code_raw + "@" );
			} else markerLeft = operatorPos_Left;

			//doing the calculation
			bool changed = false;

			L0:;
			bool inSQuote = false;
			bool inDQuote = false;
			// Merges adjacent signs, e.g. "5 - -3" becomes "5 +3", and marks changed. It also
			// closes the gap in "- 3" to "-3", so the number and its sign form a single token when
			// split.
			for (int i = 0; i < full_operation.Length; i++) {
				if (full_operation[i] == '"' && !inSQuote) inDQuote = !inDQuote;
				if (full_operation[i] == '\'' && !inDQuote) inSQuote = !inSQuote;

				if (full_operation[i] == '+' || full_operation[i] == '-') {
					for (int j = 1; j + i < full_operation.Length; j++) {
						if (full_operation[i + j] != ' ') {
							string replacement = PlusOrMinus_Combine( full_operation[i].ToString(), full_operation[i + j].ToString() );
							if (replacement != string.Empty) {
								full_operation = ( full_operation.Substring( 0, i ) + replacement + full_operation.Substring( i + j + 1, full_operation.Length - ( i + j + 1 ) ) );
								changed = true;
								goto L0;
							} else if (full_operation[i] == '-' && j > 1 && char.IsDigit( full_operation[i + j] ) ) {
								full_operation = full_operation.Substring (0, i + 1) + full_operation.Substring (i + j, full_operation.Length - (i + j)) ;
								goto L0;
							} else break;
						}
					}
				} 
			}

			//check for calculation
			string[] operation = HQ.SplitExceptQuotes( ' ', full_operation, true );

			string result = full_operation;
			bool resolved = false;
			
			// When a bool meets a float, true is read as 1 and false as 0, so e.g. "true + 2" can
			// be computed numerically.
			if (rightSide == Arith_VTypes.Bool && leftSide == Arith_VTypes.Float) {
				if (operation[2].ToLower() == "true") {
					rightSide = Arith_VTypes.Float; operation[2] = "1";
				} else if (operation[2].ToLower() == "false") {
					rightSide = Arith_VTypes.Float; operation[2] = "0";
				} else Debug.LogError( "Failed to cast boolean " + operation[2] );
			} else
			if (leftSide == Arith_VTypes.Bool && rightSide == Arith_VTypes.Float) {
				if (operation[0].ToLower() == "true") {
					leftSide = Arith_VTypes.Float; operation[0] = "1";
				} else if (operation[0].ToLower() == "false") {
					leftSide = Arith_VTypes.Float; operation[0] = "0";
				} else Debug.LogError( "Failed to cast boolean " + operation[2] );
			}
			
			//Logic Operator !(not)/true/false
			if (operation[0] == "!" || operation[0] == " not ") { //unary
				if (operation.Length > 1) {
					bool b;
					if (bool.TryParse( operation[1], out b) ) {
						result = (!b).ToString().ToLower();
					} else result = "false";

					for (int i = 2; i < operation.Length; i++) result += " " + operation[i];
					resolved = true;
				}
			}

			//Logic Operator (==, &&, ||, >, >= <, <=)
			else if (operation.Length == 3) {
				switch (operatorString) {
					case "==": case " is ": case " eq ": twine.DebugMessage( "Compare " + operation[0] + " == " + operation[2], DebugMessageType.ActivateCode ); result = ( operation[0] == operation[2] ).ToString().ToLower(); resolved = true; break;
					case "!=": case " neq ": twine.DebugMessage( "Compare " + operation[0] + " != " + operation[2], DebugMessageType.ActivateCode ); result = ( operation[0] != operation[2] ).ToString().ToLower(); resolved = true; break;
				}

				bool b;
				if (!resolved && bool.TryParse( operation[0], out b ) && bool.TryParse( operation[2], out b)) {
					switch (operatorString) {
						case "||": case " or ": twine.DebugMessage( "Compare " + operation[0] + " || " + operation[2], DebugMessageType.ActivateCode ); result = ( bool.Parse( operation[0] ) || bool.Parse( operation[2] ) ).ToString().ToLower(); resolved = true; break;
						case "&&": case " and ": twine.DebugMessage( "Compare " + operation[0] + " && " + operation[2], DebugMessageType.ActivateCode ); result = ( bool.Parse( operation[0] ) && bool.Parse( operation[2] ) ).ToString().ToLower(); resolved = true; break;
					}
				}

				if (!resolved && rightSide == Arith_VTypes.Float && leftSide == Arith_VTypes.Float) {
					switch (operatorString) {
						//if problem missing conversion <string> <float>
						case ">": case " gt ": twine.DebugMessage( "Compared " + operation[0] + " > " + operation[2], DebugMessageType.ActivateCode ); result = ( float.Parse( operation[0] ) > float.Parse( operation[2] ) ).ToString().ToLower(); resolved = true; break;
						case ">=": case " gte ": twine.DebugMessage( "Compared " + operation[0] + " >= " + operation[2], DebugMessageType.ActivateCode ); result = ( float.Parse( operation[0] ) >= float.Parse( operation[2] ) ).ToString().ToLower(); resolved = true; break;
						case "<": case " lt ": twine.DebugMessage( "Compared " + operation[0] + " < " + operation[2], DebugMessageType.ActivateCode ); result = ( float.Parse( operation[0] ) < float.Parse( operation[2] ) ).ToString().ToLower(); resolved = true; break;
						case "<=": case " lte ": twine.DebugMessage( "Compared " + operation[0] + " <= " + operation[2], DebugMessageType.ActivateCode ); result = ( float.Parse( operation[0] ) <= float.Parse( operation[2] ) ).ToString().ToLower(); resolved = true; break;
					}
				}
			}

			// An unresolved operation yields "false" unless signs were merged, in which case the
			// merged text is kept. A bool facing a string is then retyped as a string, and so is a
			// float facing a string.
			if (!resolved) {
				if (!changed) result = "false";

				//type casting ruleset
				if (rightSide == Arith_VTypes.Bool && leftSide == Arith_VTypes.String) {
					if (operation[2].ToLower() == "true") {
						rightSide = leftSide;
					} else if (operation[2].ToLower() == "false") {
						rightSide = leftSide;
					} else Debug.LogError( "Failed to cast boolean " + operation[2] );
				} else
				if (leftSide == Arith_VTypes.Bool && rightSide == Arith_VTypes.String) {
					if (operation[0].ToLower() == "true") {
						leftSide = rightSide;
					} else if (operation[0].ToLower() == "false") {
						leftSide = rightSide;
					} else Debug.LogError( "Failed to cast boolean " + operation[2] );
				}

				if (rightSide == Arith_VTypes.Float && leftSide == Arith_VTypes.String) {
					rightSide = Arith_VTypes.String;
				} else if( leftSide == Arith_VTypes.Float && rightSide == Arith_VTypes.String) {
					leftSide = Arith_VTypes.String;
				}

				//-------
				didCalc = false;
				//change sign
				if (operation.Length == 2 && operation[1][0] == '-' || (rightSide == Arith_VTypes.Float && leftSide == Arith_VTypes.Float)) {
					if (operation[1].Length > 1 && char.IsDigit( operation[1][1] )) {
						float a, b;
						if (float.TryParse( operation[0], out a ) && float.TryParse( operation[1], out b ) ) {
							result = string.Empty+(a + b);
							didCalc = true;
							resolved = true;
						}
					} else if (operation.Length == 3) {
						switch (operatorString) {
							case "+":
								result = string.Empty + ( Mathf.Round( ( float.Parse( operation[0] ) + float.Parse( operation[2] ) ) * 100000f ) / 100000f );
								didCalc = true;
								resolved = true;
								break;
							case "-":
								result = string.Empty + ( Mathf.Round( ( float.Parse( operation[0] ) - float.Parse( operation[2] ) ) * 100000f ) / 100000f );
								didCalc = true;
								resolved = true;
								break;
							case "*":
								result = string.Empty + Mathf.Round( ( float.Parse( operation[0] ) * float.Parse( operation[2] ) * 100000f ) ) / 100000f;
								didCalc = true;
								resolved = true;
								break;
							case "/":
								result = string.Empty + Mathf.Round( float.Parse( operation[0] ) / float.Parse( operation[2] ) * 100000f ) / 100000f;
								didCalc = true;
								resolved = true;
								break;
							case "%":
								result = string.Empty + Mathf.Round( ( ( float.Parse( operation[0] ) % float.Parse( operation[2] ) ) * 100000 ) ) / 100000;
								didCalc = true;
								resolved = true;
								break;
						}
					}
				} else {
					// The only operator allowed on strings is '+', which concatenates. Each side's
					// quotes are trimmed and the result is wrapped in double quotes, so 'ab' +
					// "cd" gives "abcd".
					if (operatorString != "+" && (rightSide == Arith_VTypes.String || leftSide == Arith_VTypes.String)) {
						Debug.LogError( "Cannot " + operation[1] + " a String result is \"false\"" );
					} else if (rightSide == Arith_VTypes.String && leftSide == Arith_VTypes.String) {
						result = "\""+operation[0].Trim( new char[]{'"', '\''} ) + operation[2].Trim( new char[]{'"', '\''} )+"\"";
						resolved = true;
					}
				}

				// Neither resolved nor rewritten: this tells the calling loop to stop instead of
				// matching the same operator again.
				if (!resolved && !changed) code_notChanged = true;
			}

			switch (operation.Length) {
				case 1: twine.DebugMessage( " -> " + operation[0] + " = " + result, DebugMessageType.ActivateCode_Extended ); break;
				case 2: twine.DebugMessage( " -> " + operation[0] + " " + operation[1] + " = " + result, DebugMessageType.ActivateCode_Extended ); break;
				case 3: twine.DebugMessage( " -> " + operation[0] + " " + operation[1] + " " + operation[2] + " = " + result, DebugMessageType.ActivateCode_Extended ); break;
			}

			// A computed result that doesn't start with '-' gets '+' before its first digit, e.g.
			// 8 becomes +8, so every computed number carries an explicit sign. A leading '+' with
			// no operand before it is later removed by the loop's additive-row check.
			if (didCalc){
				for(int i = 0; i < result.Length; i++){
					if(result[i] == '-'){
						break;
					} else
					if(result[i] != ' ' && char.IsDigit(result[i])){
						result = result.Insert(i, "+");
						break;
					}
				}
			}

			//back to string
			code_raw = code_raw.Substring( 0, markerLeft ) + " " + result + code_raw.Substring( markerRight, code_raw.Length - ( markerRight + 1 ) );
			code_raw = code_raw.Trim();

			return code_raw;
		}

		/// <summary>
		/// Called before each side's scan, so quote, decimal and sign state never carries over from
		/// the other operand.
		/// </summary>
		void ResetSearchVariables() {
			found = Arith_VTypes.Null;
			decimalCount = 0;
			inSQuote = false;
			inDQuote = false;
			canBeVariable = true;
			spaceCheckAfterNegative = 0;
		}

		Arith_VTypes ValueType_To_ArithType(Value.Type valueType) {
			switch (valueType) {
				case Value.Type.Null: return Arith_VTypes.Null;
				case Value.Type.Float: return Arith_VTypes.Float;
				case Value.Type.String: return Arith_VTypes.String;
				case Value.Type.Bool: return Arith_VTypes.Bool;
				default: return Arith_VTypes.Null;
			}
		}

		/// <summary>
		/// Called once per character, moving away from the operator: side true scans right, false
		/// scans left. Until something is found, the first meaningful character picks the type: a
		/// "true"/"false" literal, a digit (or '-'/'.' on the right), '+', a quote, or a '$'
		/// (right) or name character (left). After that, each character is checked for whether it
		/// ends the operand, and FoundSide records it.
		/// </summary>
		void SetupSide(int i, bool side, int operatorPos, string code_raw ) {
			if (code_raw[i] == '.' && !inSQuote && !inDQuote) decimalCount++;

			if (code_raw[i] == '\'' && !inDQuote) inSQuote = !inSQuote;
			if (code_raw[i] == '"' && !inSQuote) inDQuote = !inDQuote;

			if(found == Arith_VTypes.Null){
				if ((side && i + 3 < code_raw.Length) || (!side && i - 3 >= 0)) {
					// On the left, the four characters ending at i are tested, because the scan
					// meets a word at its last letter.
					if (code_raw.Substring(side ? i : i-3, 4).ToLower() == "true") {
						found = Arith_VTypes.Bool;
						FoundSide( side, code_raw, operatorPos, i + (side ? 3 : -3), true );
						goto L0;
					}
				}
				if ((side && i + 4 < code_raw.Length) || (!side && i - 4 >= 0)) {
					if (code_raw.Substring(side ? i : i-4, 5).ToLower() == "false") {
						found = Arith_VTypes.Bool;
						FoundSide( side, code_raw, operatorPos, i + (side ? 4 : -4), true );
						goto L0;
					}
				}
				if (char.IsDigit(code_raw[i]) || (side && (code_raw[i] == '-' || code_raw[i] == '.'))) {
					// While this is non-zero a space doesn't end a number, so a '-' then spaces
					// then digits can still be read as one operand.
					if (!side || code_raw[i] == '-') spaceCheckAfterNegative = 2;
					found = Arith_VTypes.Float;
				} else
				if (code_raw[i] == '+') {
					found = Arith_VTypes.Plus;
					FoundSide( side, code_raw, operatorPos, i, true );
				} else
				if (code_raw[i] == '\'' || code_raw[i] == '"') {
					found = Arith_VTypes.String;
				} else
				if ((side && code_raw[i] == '$') || (!side && Variable.ValidVariableNameChar(code_raw[i]))) {
					found = Arith_VTypes.Variable;
				}
				L0:;
			} else {
				// On the right the allowance ends at the first non-space character; on the left it
				// ends at anything other than a digit, '.', or a space not at index 0.
				if (spaceCheckAfterNegative > 0) {
					if (side ? code_raw[i] != ' ' : true) {
						if (side ? true : (!char.IsDigit(code_raw[i]) && code_raw[i] != '.' && (code_raw[i] != ' ' || i == 0)))
							spaceCheckAfterNegative = 0;
					}
				}

				// On the left, once a character that can't be in a name appears, a '$' met further
				// left no longer ends the operand as a variable.
				if (!side && (code_raw[i] != '$' && !Variable.ValidVariableNameChar( code_raw[i] ))) canBeVariable = false;//reset of hidden var

				// A left operand starts at its '$' and includes it. A right variable ends just
				// before the first character that can't be in a name.
				if ((!side && !inSQuote && !inDQuote && code_raw[i] == '$' && canBeVariable) ||
					(side && found == Arith_VTypes.Variable && !Variable.ValidVariableNameChar( code_raw[i] ))) {

					FoundSide( side, code_raw, operatorPos, i, side ? false : true );
				} else {

					if (found == Arith_VTypes.Float) {
						//end number
						if ((( !char.IsDigit(code_raw[i]) && code_raw[i] != '.' && ((spaceCheckAfterNegative == 0 || code_raw[i] != ' ') && (side || (code_raw[i] != '-') || (!char.IsDigit(code_raw[i+1]) && code_raw[i+1] != ' '))) ) || decimalCount > 1)) {
							if (decimalCount > 1) Debug.LogError( "Trying to calculate too many decimal points in "+code_raw );
							FoundSide( side, code_raw, operatorPos, i, false );
							goto L1;
						}

					} else
					if (found == Arith_VTypes.String && !inSQuote && !inDQuote) {
						//end string
						FoundSide( side, code_raw, operatorPos, i, true );
					}
				}
				L1:;
			}

		}

		/// <summary>
		/// includeFinalChar decides whether index i itself belongs to the operand. The left operand
		/// is trimmed and put before full_operation with markerLeft at its start; the right one is
		/// appended with markerRight one past its end.
		/// </summary>
		void FoundSide( bool side, string code_raw, int operatorPos, int i, bool includeFinalChar ) {
			if (!side) {
				markerLeft = i + ( includeFinalChar ? 0 : 1 );
				code_raw = code_raw.Substring( i + (includeFinalChar ? 0 : 1), operatorPos - ( i + ( includeFinalChar ? 0 : 1 ) ) );

				code_raw = code_raw.Trim();
				
				full_operation = code_raw + " " + full_operation;
				leftSide = found;
			} else {
				markerRight = i + ( includeFinalChar ? 1 : 0 );
				code_raw = code_raw.Substring( operatorPos + 1, i - ( operatorPos + 1 ) + ( includeFinalChar ? 1 : 0 ) );

				code_raw = code_raw.Trim();

				full_operation = (full_operation + " " + code_raw);
				rightSide = found;
			}
		}

		/// <summary>
		/// True when a type is already set and differs from the one given.
		/// </summary>
		bool ErrorInFound( Arith_VTypes currentFound, Arith_VTypes type ) {
			if ((int)currentFound > 0 && currentFound != type) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Like signs give "+" and unlike signs give "-"; any other pair gives an empty string,
		/// which callers treat as "no merge".
		/// </summary>
		string PlusOrMinus_Combine( string sign0, string sign1 ) {
			if ((sign0 == "+" && sign1 == "+") || (sign0 == "-" && sign1 == "-")) {
				return "+";
			} else
			if ((sign0 == "+" && sign1 == "-") || (sign1 == "+" && sign0 == "-")) {
				return "-";
			} else return string.Empty;
		}
	}

	/// <summary>
	/// Categories that DebugMessage filters through its show flags: the first three belong to
	/// loading, the last three to activation.
	/// </summary>
	public enum DebugMessageType { LoadingPassage, PassageLink, PassageCode, Activate, ActivateCode, ActivateCode_Extended }
}
