/*
 * Holds one story passage: its title and tags parsed from the raw title, its raw text, and the
 * text lines, links and codes derived from that text. SetupText runs once after all passages are
 * loaded. It splits the text into lines, moves every <<code>> into the codes list, replaces each
 * one in the text with an indexed <<n>> marker, and leaves [[links]] in place. Activate rebuilds
 * the output. FinalOutput expands each line repeatedly, running codes in place and, while the
 * twine's if-state is Free, turning [[...]] groups into Link structs, until a pass changes
 * nothing. Because Passage is a struct, copies share its lists but not fields such as visited or
 * title.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public struct Passage
{
    public Twine twine;
    public int id;
    public string title;
    public string[] tags;
    /// <summary>
    /// Counts non-display activations only. Activate called on a twine.passages array element
    /// updates that element itself rather than a copy.
    /// </summary>
    public int visited;

    public List<TextLine>   textLines;
    public List<Link>       links;
    public List<Code>       codes;

    /// <summary>
    /// Tab-stripped by SetupText before being split into lines.
    /// </summary>
    string text_raw;
    /// <summary>
    /// Cleared and refilled by GenerateFinalOutput; GetOutput returns a copy of it.
    /// </summary>
    List<string> output;
    public Passage(int id, string title, string text_raw, Twine twine)
    {
        this.twine = twine;
        this.id = id;
        this.title = title;

        textLines = new List<TextLine>();
        links = new List<Link>();
        codes = new List<Code>();
        tags = new string[0];

        this.text_raw = text_raw;
        visited = 0;
        output = new List<string>();

        #region - - - - - - Passage Tagging  - - - - - - - -
        /// Descending order on the title string.
        /// Find the first open square bracket.
        /// The text LEFT of the open square bracket is our title.
        /// The text RIGHT of the open square bracket is our space separated tags.
        /// 

        for (int i = title.Length; i > 0; i--)
        {

            // A title that does not end in ']' carries no tags, so the scan stops at once.
            if (i == title.Length)
            {
                if (title[i - 1] != ']') break;
            }

            if (title[i - 1] == '[')
            {
                // Cuts two characters before '[': the bracket and the one before it, normally a
                // space. For "Start [a b]", '[' sits at index 6, the title becomes "Start" and
                // tagsString becomes "a b".
                this.title = title.Substring(0, i - 2);

                // Matched after tags are removed, so the passage titled "Start" becomes both the
                // current and the previous passage when it is built.
                if (this.title == "Start")
                {
                    twine.SetPreviousPassage(this.id);
                    twine.SetCurrentPassage(this.id);
                }
                
                // Takes the text between '[' and the final ']', excluding both brackets.
                string tagsString = title.Substring(i, (title.Length - 1) - i);
                tags = HQ.SplitExceptQuotes(' ', tagsString, false);
                break;
            }
        }
        #endregion - - - - - - - - - - - - - - - - - - - - - - - -
    }
    public string[] Activate(bool forDisplay)
    {
        float time = Time.realtimeSinceStartup;

        // Only a real activation moves the twine to this passage, counts the visit and clears
        // per-activation state. Passing true regenerates the output without those side effects.
        if (!forDisplay)
        {
            twine.DebugMessage("<b><color=purple>= = = Activating Passage (</color>" + this.title + "<color=purple>)= = =</color></b>", Twine.DebugMessageType.Activate);
            twine.SetCurrentPassage(this.id);
            visited++;

            twine.displayedPassages.Clear();
            // If states are reset before expansion so that if-blocks from the last passage cannot
            // hide lines in this one.
            twine.ResetIfStates();
        }

        GenerateFinalOutput();

        if (!forDisplay)
        {
            twine.DebugMessage("<b><color=purple>= = = = = = = = = = = = = = = = =</color></b>", Twine.DebugMessageType.Activate);
            time = Time.realtimeSinceStartup - time;
        }    

        return GetOutput();
    }

    public bool ContainsTag(string tag)
    {
        for (int i = 0; i < tags.Length; i ++)
        {
            if (tags[i] == tag) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns FINAL output lines
    /// </summary>
    /// <returns></returns>
    public string[] GetOutput()
    {
        return output.ToArray();
    }

    public void GenerateFinalOutput()
    {
        output.Clear();
        AppendFinalOutput();
    }
    public void AppendFinalOutput()
    {
        List<string> textLinesTemp = new List<string>();
        // Links are rebuilt on every activation, so link indices restart at 0 and match the order
        // in which links appear in the expanded text.
        links.Clear();

        /// Loop through text Lines
        /// text line => (string with \n split up)
        /// 

        for (int i = 0; i < textLines.Count; i++)
        {
            ///
            /// Take each text line and run LOW LEVEL PROCESSES:
            /// 
            /// Variables      =  <<$i = $i + 1 >> etc
            /// Display text   =  <<print $health;
            /// 
            /// NOT RUN HERE ON A LOWER LEVEL from this parent function call
            /// FinalOutput();

            string newLine = FinalOutput(textLines[i].text);
            // An empty line is kept unless autoSilently_code is set. For example, a line holding
            // only a code that prints nothing disappears under that flag.
            if (newLine != string.Empty || !twine.autoSilently_code)
            {
                textLinesTemp.Add(newLine);
                twine.DebugMessage("<color=blue>" + newLine + "</color>", Twine.DebugMessageType.Activate);
            }

            // After the last line of the passage being activated; a displayed passage is left out,
            // as it may stand inside its caller's if-block.
            if (i == textLines.Count - 1 && twine.GetCurrentPassage().id == id)
            {
                // The if-balance check runs only for the passage being activated, and only after
                // its last line has been expanded.
                if (twine.IfStateAbsoluteFree() == false)
                {
                    Debug.LogError("Invalid If Statements in passage " + this.title);
                }
            }
        }
        // Lines are appended to output, not assigned, so calling AppendFinalOutput without
        // GenerateFinalOutput adds to the previous output.
        foreach (string textline in textLinesTemp)
        {
            output.Add(textline);
        }
    }

    /// <summary>
    /// Sets my output to everything after expression evaluations and variable decorations
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    string FinalOutput(string text)
    {
        string lastText;
        do
        {
            // Each pass restarts the scan from the start of the current text. The loop ends after
            // a pass that leaves the text unchanged.
            lastText = text;
            int displayCode_begin = -1;
            int link_begin = -1;

            for (int i = 0; i < text.Length; i++)
            {
                #region - - - - - Open Display Code thing - - - - - 
                if (text[i] == '<')
                {
                    // The check i + 4 < text.Length demands room for the shortest full marker,
                    // "<<x>>", starting at i.
                    if (i + 4 < text.Length)
                    {
                        if (text[i + 1] == '<')
                        {
                            // Points just past "<<", where the code text begins.
                            displayCode_begin = i + 2;
                        }
                    }
                }
                #endregion - - - - - - - - - - - - - - - - - - - - - - 

                #region - - - - - Run Display Code - - - - - 
                else if (displayCode_begin != -1)
                {
                    if (text[i] == '>')
                    {
                        if (i + 1 < text.Length)
                        {
                            if (text[i + 1] == '>')
                            {
                                string displayCode = text.Substring(displayCode_begin, i - displayCode_begin);
                                int displayCodeInt = -1;

                                // Numbers refer to the markers SetupText wrote, which index codes.
                                // Any <<...>> still non-numeric is run as a throwaway Code with id
                                // -1.
                                if (int.TryParse(displayCode, out displayCodeInt))
                                {
                                    string processedIfsUntil = text.Substring(0, displayCode_begin - 2);
                                    Code code = codes[displayCodeInt];
                                    // Replaces the whole marker with the code's result. For "Hi
                                    // <<0>>!" the code text is "0", the head is "Hi ", the tail is
                                    // "!", and the text becomes "Hi " + codes[0].Activate() + "!".
                                    text = processedIfsUntil + code.Activate() + text.Substring(i + 2, text.Length - (i + 2));
                                }
                                else
                                {
                                    string processedIfsUntil = text.Substring(0, displayCode_begin - 2);
                                    Code code = new Code(-1, displayCode, twine);
                                    text = processedIfsUntil + code.Activate() + text.Substring(i + 2, text.Length - (i + 2));
                                }
                                /// Encode <<>> stuff
                                break;
                            }
                        }
                    }
                }
                #endregion - - - - - - - - - - - - - - - - - - - -

                // Runs for the same character even after the code branch above. Links are
                // collected only while the twine's if-state is Free, so links inside a false
                // if-block are neither recorded nor rewritten.
                if (twine.GetCurrentIfState() == Twine.IfState.Free)
                {
                    #region - - - - - Generate Links for display - - - - - 
                    if (text[i] == '[')
                    {
                        if (i + 1 < text.Length)
                        {
                            if (text[i + 1] == '[')
                            {
                                link_begin = i + 2;
                            }
                        }
                    }
                    else if (link_begin != -1)
                    {
                        if (text[i] == ']')
                        {
                            if (i + 1 < text.Length)
                            {
                                if (text[i + 1] == ']')
                                {
                                    string displayCode = text.Substring(link_begin, i - link_begin);
                                    int displayCodeInt = -1;

                                    // Integer content means a [[n]] placeholder from an earlier
                                    // rewrite. Leaving it alone is what lets the next pass find no
                                    // change and stop.
                                    if (!int.TryParse(displayCode, out displayCodeInt))
                                    {
                                        /// Not a integer! Lets pretend that this is a link get us some Link[]\
                                        /// 

                                        string[] rawLinksAndCodes = GetRawLinksAndCodesFromString(text, true);
                                        // Captured before the links are added so that the
                                        // placeholders written below get the same numbers as the
                                        // new Link indices.
                                        int linkId = links.Count;

                                        for (int n = 0; n < rawLinksAndCodes.Length; n++)
                                        {
                                            if (rawLinksAndCodes[n][0] == '[')
                                            {
                                                links.Add( ProcessRawLink(links.Count, rawLinksAndCodes[n]) ) ;
                                            }
                                        }
                                        /// Run through link indicies and remove them from the text.
                                        /// 

                                        string[] str_stringToDisplay = GetStringWithMarkers(text, false);
                                        string stringToDisplay = string.Empty;

                                        for (int n = 0; n < str_stringToDisplay.Length; n ++)
                                        {
                                            if (str_stringToDisplay[n] == "[[]]")
                                            {
                                                ///
                                                /// Did it!
                                                /// 

                                                if (twine.show_rawLinks)
                                                {
                                                    // With two links already in the list, the
                                                    // placeholders read "[[2]]", "[[3]]", and so on.
                                                    // When show_rawLinks is off, the links vanish from
                                                    // the text entirely.
                                                    stringToDisplay += "[[" +(linkId++)+ "]]";
                                                }
                                            }
                                            else stringToDisplay += str_stringToDisplay[n];
                                        }
                                        // The loop carries on over the new text with no break, and
                                        // the changed text forces another pass of the do-while.
                                        text = stringToDisplay;
                                    }
                                    else
                                    {
                                        /// It is an integer! It must be a absurdly large if condition.
                                        /// 

                                        /// Continue 
                                        /// 
                                    }
                                }
                            }
                        }
                    }
                    #endregion  - - - - - Generate Links for display - - - - - 
                }
                
            }
            

            /// if lastText is the same as text, the processor did nothing we need, 
            /// we have displayed all links correctly
            


        } while (lastText != text);

        // Checked after all expansion: if the line leaves the twine outside a Free if-state, the
        // whole line yields an empty string.
        if (twine.GetCurrentIfState() == Twine.IfState.Free)
        {
            return text;
        }
        return string.Empty;
    }

    #region - - - - - - - - - - - - - - - - - - - - - - - - - - -
    /// =================================================TEXT MANIPULATION =========================================||
    #region - - - - - - - - - - - - - - - - - - - - - - - - - - -

    /// <summary>
    /// From raw text; the Link strings and their Code(macro) strings are found and placed into
    /// Passage text[] 
    /// 
    /// from all this we create all the Passage.Activate(); element and
    /// then display our new fresh 'DIALOUGEBOX' and display the Passages.text[] array
    /// </summary>
    /// <param name="show_rawLinks"></param>
    /// <returns></returns>
    public void SetupText(bool show_rawLinks)
    {
        // Runs across all lines of the passage, so marker numbers match indices in codes. This
        // holds only on the first call, because a second call would append to codes while this
        // counter restarts at 0.
        int currentTextLineCode = 0;

        /// This clears those naughty \t tabs
        /// 

        text_raw = HQ.RemoveExceptQuotes('\t', text_raw);
        // Splitting on '\n' and then trimming '\r' handles both LF and CRLF line endings.
        string[] readText = text_raw.Split(new[] { '\n' });
        for (int i = 0; i < readText.Length; i++)
        {
            readText[i] = readText[i].Trim('\r');
            string[] rawLinksAndCodes = GetRawLinksAndCodesFromString(readText[i], false);

            for(int n = 0; n < rawLinksAndCodes.Length; n ++)
            {
                // The first character of each raw piece decides its kind; pieces always start with
                // '[' or '<'.
                if(rawLinksAndCodes[n][0] == '[')
                {
                    // These links need twine.passages filled to resolve their targets.
                    // AppendFinalOutput clears and rebuilds them on activation anyway.
                    links.Add( ProcessRawLink(links.Count, rawLinksAndCodes[n]) ) ;
                }
                else if (rawLinksAndCodes[n][0] == '<')
                {
                    /// Code is solely NOT for displaying
                    /// 
                    twine.DebugMessage("<i>code " + codes.Count + " :</i> @"+rawLinksAndCodes[n]+"@", Twine.DebugMessageType.PassageCode);
                    // The id equals the list index, which the <<n>> markers written below rely on.
                    codes.Add(new Code(codes.Count, rawLinksAndCodes[n], twine));
                }
            }

            /// Run through link indicies and remove them from the text.
            /// 

            string[] str_stringToDisplay = GetStringWithMarkers(readText[i], true);
            string stringToDisplay = string.Empty;

            for (int n = 0; n < str_stringToDisplay.Length; n++)
            {
                if (str_stringToDisplay[n] == "<<>>")
                {
                    ///
                    /// Did it!
                    /// 

                    stringToDisplay += "<<" + currentTextLineCode + ">>";
                    currentTextLineCode++;
                }
                else stringToDisplay += str_stringToDisplay[n];
            }
            readText[i] = stringToDisplay;


            /// Load each readText index (split up <readText[]> by \n of readText_raw)
            /// into textLines
            /// 
            textLines.Add(new TextLine(readText[i]));
        }

        // Drops trailing empty lines but always keeps at least one line. For example, "a\n\n"
        // gives ["a", "", ""], which shrinks to ["a"].
        bool remove = true;
        while (remove)
        {
            if (textLines.Count > 1)
            {
                if (textLines[textLines.Count - 1].text == string.Empty)
                {
                    textLines.RemoveAt(textLines.Count - 1);
                    continue;
                }
            }
            break;
        }
    }
    /// <summary>
    /// Returns array of all raw text, obviously, [[link]],[[display|E=MC^2]], <<codes>> included
    /// </summary>
    /// <param name="line"></param>
    /// <param name="onlyLinks"></param>
    /// <returns></returns>
    public string[] GetRawLinksAndCodesFromString(string line, bool onlyLinks)
    {
        // Collects each outermost bracket group and, unless onlyLinks is set, each <<...>> command
        // as raw strings, ordered by where each one closes.
        List<string> links = new List<string>();
        int markersBegin = -1;
        int commandBegin = -1;
        int defaultingMarkerCursor = 0;

        for (int i = 0; i < line.Length; i ++)
        {
            #region - - - - - Link cursors - - - - - 
            if (line[i] == '[')
            {
                // Only the outermost '[' sets the start, so "[[a|b][$x=1]]" is returned as a
                // single piece.
                if (defaultingMarkerCursor == 0) 
                    markersBegin = i;
                
                defaultingMarkerCursor++;
            }
            else if (line[i] == ']')
            {
                defaultingMarkerCursor--;

                if (defaultingMarkerCursor == 0)
                {
                    // Includes the closing bracket.
                    links.Add(line.Substring(markersBegin, (i + 1) - markersBegin));
                }
            }
            #endregion - - - - - - - - - - - - - - - - - - - - - - -
            if (!onlyLinks)
            {
                #region - - - - - - Command cursors - - - - - - - -
                // The command piece runs from "<<" through ">>", both markers included.
                if (i + 1 < line.Length && line.Substring(i, 2) == "<<")
                    commandBegin = i;
                else if (i + 1 < line.Length && line.Substring(i, 2) == ">>")
                    links.Add(line.Substring(commandBegin, (i + 2) - commandBegin));
                #endregion 
            }

        }
        return links.ToArray();
    }

    /// <summary>
    /// Process the string of a Link
    /// Link => [[Display | Target ]]
    /// Make a Link struct with the ID relevant with its call
    /// </summary>
    /// <param name="link_raw"></param>
    /// <returns></returns>
    public Link ProcessRawLink(int currentLink_id, string link_raw)
    {
        // Parses "[[display|target][codes]]" by bracket depth. For "[[Go|Cave][$x = 1]]":
        // markersBegin is 1, '|' is at 4, markersEnd is 9, codesBegin is 10 and codesEnd is 17.
        // The result is display "Go", target "Cave" and one code, "set $x = 1".
        int markersBegin = -1;
        int displaySeperator = -1;
        int markersEnd = -1;

        int codesBegin = -1;
        int codesEnd = -1;
        int defaultingMarkerCursor = 0;

        link_raw = link_raw.Trim('\r');
        for (int i = 0; i < link_raw.Length; i++)
        {

            if (link_raw[i] == '[')
            {
                #region - - - - - Marker Cursors - - - - - 
                // A '[' seen at depth 1 opens the target section the first time and the codes
                // section the second time.
                if (defaultingMarkerCursor == 1 && markersBegin == -1)
                {
                    markersBegin = i;
                }
                else if (defaultingMarkerCursor == 1 && markersBegin != -1)
                {
                    codesBegin = i;
                }
                #endregion - - - - - - - - - - - - - - - - - - - - - - 

                #region - - - - - Codes Cursors - - - - - 
                defaultingMarkerCursor++;
                #endregion - - - - - - - - - - - - - - - - - - - - - -
            }
            else if (link_raw[i] == ']')
            {

                #region - - - - - Marker Cursors - - - - - 
                // The depth must drop before the test, so only the bracket that closes the whole
                // group reaches depth 0.
                defaultingMarkerCursor--;
                if (defaultingMarkerCursor == 0)
                {
                    ///
                    /// THE END of a link!!!
                    /// 

                    string displayString;
                    string targetPassageName;

                    /// They are the same!
                    /// 

                    if (displaySeperator == -1)
                    {
                        // With no '|', the same text serves as both the display string and the
                        // target name.
                        targetPassageName = link_raw.Substring(markersBegin + 1, markersEnd - (markersBegin + 1));
                        displayString = targetPassageName;
                    }
                    else 
                    {
                        displayString = link_raw.Substring(markersBegin + 1, displaySeperator - (markersBegin + 1));
                        targetPassageName = link_raw.Substring(displaySeperator + 1, markersEnd - (displaySeperator + 1));
                    }

                    #region - - - - - - - - - - - - - - - - - - - - - - - - - - -
                    /// What would happen if I cared
                    #region - - - - - - - - - - - - - - - - - - - - - - - - - - -
                    markersBegin = -1;
                    displaySeperator = -1;
                    markersEnd = -1;
                    #endregion
                    #endregion - - - - - - - - - - - - - - - - - - - - - - - - - -

                    int target_id = -1;
                    // The target name goes through the twine's expression processor, and its outer
                    // quotes are then removed, before it is matched against titles.
                    targetPassageName = twine.processor.LocateOperators_And_CalculateExpressions(targetPassageName);
                    targetPassageName = HQ.RemoveOutterQuotes(targetPassageName);

                    /// Target the link according to the name of passages that were already loaded.
                    /// 

                    if (targetPassageName.ToLower() == "previous()")
                    {
                        /// Special case, this is a pre-fix operation so the call of target_id SHOULD BE BEFORE previousPassageID is set
                        /// ie:
                        /// 
                        /// current = 5
                        /// previous =  3
                        /// target_id = -2
                        /// 
                        /// current => 7
                        /// previous => 5
                        /// 
                        /// activate target_id
                        /// 
                        /// 
                        /// future current = 3
                        /// future previous = 5
                        /// 
                        /// even though it should be . 3 current and 7 previous.

                        ///
                        /// This is just a waiting game (the passage jump is confusing with current and previous id's)
                        /// The signiture says this all!
                        /// 
                        /// 

                        target_id = -2;

                    }
                    else
                    {
                        // The first passage whose title matches exactly, case included, wins.
                        // Unlike previous(), titles are not compared case-insensitively.
                        for (int n = 0; n < twine.passages.Length; n ++)
                        {
                            if (twine.passages[n].title == targetPassageName)
                            {
                                target_id = n;
                                break;
                            }
                        }
                    }

                    // A missing target is only logged. The Link is still built and keeps -1 as its
                    // target.
                    if(target_id == -1)
                    {
                        Debug.LogError("No target passage exists called \""+targetPassageName+"\"");
                    }

                    twine.DebugMessage("<i>link " + currentLink_id + " :</i> @" + displayString + "@ : @" + target_id + "@", Twine.DebugMessageType.PassageLink);

                    #region - - - - - Codes - - - - - -
                    if (codesBegin != -1)
                    {
                        /// a Code is found.
                        /// 

                        string[] codes_raw = HQ.SplitExceptQuotes(';', link_raw.Substring(codesBegin + 1, codesEnd - (codesBegin +1)), true);
                        /// Set up a code array to store all the codes for this link.
                        /// 

                        Code[] codes = new Code[codes_raw.Length];
                        
                        for (int n = 0; n < codes.Length; n ++)
                        {
                            string codeTrim = codes_raw[n].Trim();

                            // Every link code is run as an assignment; one that does not start
                            // with "set" gets the prefix added.
                            if (codeTrim.Substring(0,3) != "set")
                            {
                                codeTrim = "set " + codeTrim;
                            }

                            twine.DebugMessage(" -> on press:" + codeTrim, Twine.DebugMessageType.PassageLink);

                            codes[n] = new Code(n, codeTrim, twine);
                        }
                        // The display string goes into text and the resolved target name into
                        // displayText.
                        return new Link(currentLink_id, displayString, targetPassageName, target_id, codes, this);
                    }
                    #endregion - - - - - - - - - - - - - - - - - - - - - - -
                    else return new Link(currentLink_id, displayString, targetPassageName, target_id, this);
                }


                else if (defaultingMarkerCursor == 1 && markersEnd == -1)
                {
                    // The first ']' back at depth 1 closes the target section; a second one closes
                    // the codes section.
                    markersEnd = i;
                }
                else if (defaultingMarkerCursor == 1 && markersEnd != -1)
                {
                    codesEnd = i;
                }
                #endregion - - - - - - - - - - - - - - - - - - - - - - 
 
            }

            #region - - - - - Display Seperator Found - - - - - 
            // Only a '|' before the target closes counts. The last such '|' wins, so "[[a|b|c]]"
            // gives display "a|b" and target "c".
            if (link_raw[i] == '|')
            {
                if (markersEnd == -1)
                {
                    displaySeperator = i;
                }
            }
            #endregion - - - - - - - - - - - - - - - - - - - - - - 

        }

        // Reached only when the brackets never return to depth 0; the result is a default Link
        // with zero and null fields.
        return new Link ();
    }

    /// <summary>
    /// Removes raw text from parent line
    /// Returns array of parent line separated by provided enums from spec. string.
    ///             
    /// [""Rebuild]
    /// [[[]]]
    /// newConvince[""Rebuild]
    /// []
    /// newConvince[""Inspire[]
    /// newConvince[""Inspire[]Rebuild]
    /// newSkepticism[""Skepticism]]
    /// </summary>
    /// <param name="line"></param>
    /// <param name="codeOnly"></param>
    /// <returns></returns>
    public string[] GetStringWithMarkers(string line, bool codeOnly)
    {
        // Splits a line into plain-text pieces and placeholder tokens: "<<>>" for each command
        // and, when codeOnly is false, "[[]]" for each outermost bracket group. For example, "Go
        // [[Cave]] now" becomes ["Go ", "[[]]", " now"].
        List<string> newLine = new List<string>();
        int markersBegin = -1;
        int sepMarkers_beginFromLastMatch = 0;

        int commandBegin = -1;
        int defaultingMarkerCursor = 0;

        // Each token is built from these two characters, each doubled.
        char leftOfLastMatch = '[';
        char rightOfLastSep = ']';

        for (int i = 0; i < line.Length; i++)
        {
            if (!codeOnly)
            {
                if (line[i] == '[')
                {
                    leftOfLastMatch = line[i];
                    if (defaultingMarkerCursor == 0)
                        markersBegin = i;

                    defaultingMarkerCursor++;
                }
                else if (line[i] == ']')
                {
                    rightOfLastSep = line[i];
                    defaultingMarkerCursor--;

                    if (defaultingMarkerCursor == 0)
                    {
                        newLine.Add(line.Substring(sepMarkers_beginFromLastMatch, (markersBegin) - (sepMarkers_beginFromLastMatch)));
                        // Adds the text since the previous marker, then the "[[]]" token.
                        newLine.Add(leftOfLastMatch.ToString() + leftOfLastMatch + rightOfLastSep + rightOfLastSep);

                        sepMarkers_beginFromLastMatch = i + 1;
                    }
                }
            }


            if (i + 1 < line.Length && line.Substring(i, 2) == "<<")
            {
                leftOfLastMatch = line[i];
                commandBegin = i;
            }
            else if (i + 1 < line.Length && line.Substring(i, 2) == ">>")
            {
                // Skips the second '>' so that the next piece starts after ">>".
                i ++;
                rightOfLastSep = line[i];
                newLine.Add(line.Substring(sepMarkers_beginFromLastMatch, (commandBegin) - (sepMarkers_beginFromLastMatch)));
                newLine.Add(leftOfLastMatch.ToString() + leftOfLastMatch + rightOfLastSep + rightOfLastSep);

                sepMarkers_beginFromLastMatch = i + 1;
            }
        }

        /// Add Remaining String
        /// 

        if (markersBegin == -1 && commandBegin == -1)
        {
            // A line with no markers comes back whole, as a single piece.
            newLine.Add(line);
        }
        else if (markersBegin > -1 || commandBegin > -1)
        {
            // Both branches append the text after the last marker, which may be empty.
            if (rightOfLastSep == '>')
            {
                /// <<>> aint nobody got <= time for dat
                /// 

                newLine.Add(line.Substring(sepMarkers_beginFromLastMatch, (line.Length) - (sepMarkers_beginFromLastMatch)));
            }
            else if (rightOfLastSep == ']')
            {
                newLine.Add(line.Substring(sepMarkers_beginFromLastMatch, (line.Length) - (sepMarkers_beginFromLastMatch)));
            }
        }
        return newLine.ToArray();
    }
    #endregion - - - - - - - - - - - - - - - - - - - - - - - - - - -
    /// =================================================TEXT MANIPULATION =========================================||
    #endregion - - - - - - - - - - - - - - - - - - - - - - - - - - -
}
