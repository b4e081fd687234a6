// The story interpreter: Twine reads a twee text into passages and activates them into
// output lines and links, running the macros, expressions and functions in them.
using System.Linq;
using UnityEngine;
using Xunit;

public class TwineTests : EngineTest
{
    /// <summary>
    /// Builds a story straight from twee text. With the flag false, lines that hold only links drop
    /// out of the output, as the Shop test shows with its link lines missing from Start's lines.
    /// </summary>
    static Twine Story(string text) { return new Twine(new TextAsset(text), false); }
    /// <summary>
    /// The current passage is the one last activated, so this reads whatever the latest move or the
    /// start produced.
    /// </summary>
    static string[] Shown(Twine story) { return story.GetCurrentPassage().GetOutput(); }
    static string[] Print(string expression)
    {
        // Wraps the expression in a Start passage that first sets $x to 5 and $s to "ab", so test
        // data can use both. The passage then shows the printed value as its one line.
        return Shown(Story(":: Start\n<<set $x to 5>>\n<<set $s to \"ab\">>\n<<print " + expression + ">>\n"));
    }

    /// <summary>
    /// Start sets gold to 5. The Buy link's setter list runs before Shop is shown, so Shop sees 5 -
    /// 2 = 3 and $map true. Shop pulls in Sign with display and returns through previous().
    /// </summary>
    const string Shop =
        ":: Start [intro calm]\nHello.\n<<set $gold to 5>>\nGold: <<print $gold>>\n" +
        "[[Buy a map|Shop][$gold to $gold - 2; $map to true]]\n[[Leave]]\n\n" +
        ":: Shop\nGold left <<print $gold>>.\n<<display \"Sign\">>\n[[Back|previous()]]\n\n" +
        ":: Leave\nBye.\n\n:: Sign\nOpen all day.\n";

    [Fact]
    public void StoryStartsAtStartAndFollowsItsLinks()
    {
        var story = Story(Shop);
        Assert.Equal("Start", story.GetCurrentPassage().title);
        Assert.Equal(new[] { "intro", "calm" }, story.GetCurrentPassage().tags);
        Assert.Equal(new[] { "Hello.", "Gold: 5" }, Shown(story));
        var links = story.GetCurrentPassage().links;
        Assert.Equal(new[] { "Buy a map", "Leave" }, links.Select(l => l.text));

        // Activate returns the new passage's lines. The link's assignments have already run,
        // giving 3 gold.
        Assert.Equal(new[] { "Gold left 3." }, links[0].Activate());
        Assert.Equal("Shop", story.GetCurrentPassage().title);
        Assert.Equal("true", story.variables["map"].GetValue().data);
        // The displayed passage is kept apart in displayedPassages rather than merged into Shop's
        // own lines.
        Assert.Equal(new[] { "Open all day." }, story.displayedPassages.Single().GetOutput());

        // previous() leads back to Start, whose set runs again, so gold shows 5 once more.
        Assert.Equal(new[] { "Hello.", "Gold: 5" }, story.GetCurrentPassage().links[0].Activate());
        Assert.Equal(new[] { "Bye." }, story.GetCurrentPassage().links[1].Activate());
        // Three link activations give three turns; the opening passage is not counted.
        Assert.Equal(3, story.turns);
        AssertNoErrors();
    }

    /// <summary>
    /// Cases cover precedence (2 + 3 * 4 = 14), left-to-right subtraction (10 - 2 - 3 = 5),
    /// non-integer division (7 / 2 = 3.5), and word operators matching their symbol forms.
    /// </summary>
    [Theory]
    [InlineData("2 + 3 * 4", "14")]
    [InlineData("2 * (3 + 4) - 1", "13")]
    [InlineData("10 - 2 - 3", "5")]
    [InlineData("7 / 2", "3.5")]
    [InlineData("7 % 3", "1")]
    [InlineData("1.5 + 2.25", "3.75")]
    [InlineData("$x - 7", "-2")]
    [InlineData("$s + \"c\"", "abc")]
    [InlineData("$s == \"ab\"", "true")]
    [InlineData("$x != 5", "false")]
    [InlineData("$x + 1 > 5", "true")]
    [InlineData("3 >= 3", "true")]
    [InlineData("2 <= 1", "false")]
    [InlineData("$x is 5", "true")]
    [InlineData("$x neq 5", "false")]
    [InlineData("$x gt 4 and $x lt 10", "true")]
    [InlineData("$x > 3 && $x < 4", "false")]
    [InlineData("false || true", "true")]
    [InlineData("false or false", "false")]
    [InlineData("!true", "false")]
    [InlineData("(1 + $x)", "6")] // a variable right before the last character
    public void ExpressionsAreWorkedOut(string expression, string shown)
    {
        Assert.Equal(new[] { shown }, Print(expression));
        AssertNoErrors();
    }

    /// <summary>
    /// N is swapped for a number. The elseif branch holds a nested if/else and a second nested if
    /// that never matches, which must add no line.
    /// </summary>
    const string Branches =
        ":: Start\n<<set $n to N>>\nbefore\n<<if $n == 1>>\none\n<<elseif $n gte 2 and $n lt 4>>\ntwo or three\n" +
        "<<if $n is 3>>\nexactly three\n<<else>>\nnot three\n<<endif>>\n<<if $n is 9>>\nnine\n<<endif>>\n<<else>>\nmany\n<<endif>>\nafter\n";

    [Theory]
    [InlineData(1, "one")]
    [InlineData(2, "two or three|not three")]
    [InlineData(3, "two or three|exactly three")]
    [InlineData(7, "many")]
    public void IfElseIfElseChooseTheLinesShown(int n, string chosen)
    {
        var story = Story(Branches.Replace("N", n.ToString()));
        // Expected lines are "before", the chosen lines split at '|', then "after". For n = 2 that
        // gives before, two or three, not three, after.
        Assert.Equal(new[] { "before" }.Concat(chosen.Split('|')).Concat(new[] { "after" }), Shown(story));
    }

    [Fact]
    public void FunctionsReportTheWalkThroughTheStory()
    {
        var story = Story(":: Start\n<<print turns()>>\n<<print passage()>>\n<<print visited(\"Room\")>>\n<<print visited(\"Nowhere\")>>\n[[Room]]\n\n" +
            ":: Room\n<<print previous()>>\n<<print visited()>>\n<<print either(\"red\", \"blue\")>>\n<<print random(1, 4)>>\n[[Start]]\n");
        // At the start no turn has passed. A passage not yet visited and a passage that does not
        // exist both count 0.
        Assert.Equal(new[] { "0", "Start", "0", "0" }, Shown(story));
        var room = story.GetCurrentPassage().links[0].Activate();
        // After one move, previous() names Start and visited() with no argument counts the current
        // passage, so Room has 1.
        Assert.Equal(new[] { "Start", "1" }, room.Take(2));
        Assert.Contains(room[2], new[] { "red", "blue" });
        // A random value is only checked against its range and membership, since the exact number
        // varies.
        Assert.InRange(int.Parse(room[3]), 1, 4); // whole-number bounds give a whole number
        // Back at Start: two turns, Room visited once.
        Assert.Equal(new[] { "2", "Start", "1", "0" }, story.GetCurrentPassage().links[0].Activate());
        // The second arrival in Room makes visited() return 2.
        Assert.Equal("2", story.GetCurrentPassage().links[0].Activate()[1]);
        Assert.Equal(3, story.turns);
    }

    [Fact]
    public void AStoryWithWindowsLineEndingsReadsTheSame()
    {
        // Every "\n" becomes "\r\n", and titles, output, links and display must come out as with
        // plain line ends.
        var story = Story(Shop.Replace("\n", "\r\n"));
        Assert.Equal("Start", story.GetCurrentPassage().title);
        Assert.Equal(new[] { "Hello.", "Gold: 5" }, Shown(story));
        Assert.Equal(new[] { "Gold left 3." }, story.GetCurrentPassage().links[0].Activate());
        Assert.Equal(new[] { "Open all day." }, story.displayedPassages.Single().GetOutput());
        AssertNoErrors();
    }

    /// <summary>
    /// Numbers are stored as Float even when whole, like "7". String data keeps its surrounding
    /// quotes.
    /// </summary>
    [Theory]
    [InlineData("7", Value.Type.Float, "7")]
    [InlineData("-2.5", Value.Type.Float, "-2.5")]
    [InlineData("$x / 2", Value.Type.Float, "2.5")]
    [InlineData("\"hi there\"", Value.Type.String, "\"hi there\"")]
    [InlineData("$s + \"!\"", Value.Type.String, "\"ab!\"")]
    [InlineData("false", Value.Type.Bool, "false")]
    [InlineData("3 > 2", Value.Type.Bool, "true")]
    public void SetStoresTypedValues(string value, Value.Type type, string data)
    {
        var story = Story(":: Start\n<<set $x to 5>>\n<<set $s to \"ab\">>\n<<set $v to " + value + ">>\n");
        Assert.Equal(type, story.variables["v"].GetValue().type);
        Assert.Equal(data, story.variables["v"].GetValue().data);
    }

    [Fact]
    public void AnUnknownVariableReadsAsZeroWithAnError()
    {
        // The missing variable is read as 0, so 0 + 1 shows "1", and an error is logged.
        var story = Story(":: Start\n<<print $nope + 1>>\n");
        Assert.Equal(new[] { "1" }, Shown(story));
        Assert.Contains("Error: No variable found $nope created it", Log);
    }

    [Fact]
    public void CodesCloseTogetherOnOneLineAllRun()
    {
        // Each code on a line runs in place, and the text between codes stays. Two prints with
        // nothing between them join into "12".
        var story = Story(":: Start\nSum <<print 2 * 3 + 1>>, <<print 7 - 10>>.\n<<print 1>><<print 2>>\n");
        Assert.Equal(new[] { "Sum 7, -3.", "12" }, Shown(story));
        AssertNoErrors();
    }

    [Fact]
    public void ToInsideAVariableNameIsNotTheKeyword()
    {
        // "$stone" contains "to" inside it and "$total" begins with it, so set must split only on
        // the separate keyword.
        var story = Story(":: Start\n<<set $stone to 4>>\n<<set $total to 9>>\nStones <<print $stone>>, total <<print $total>>\n");
        Assert.Equal(new[] { "Stones 4, total 9" }, Shown(story));
        AssertNoErrors();
    }

    [Fact]
    public void SeveralLinksOnALineEachShowTheirOwnNumber()
    {
        // With the flag true, each link is replaced by [[index]], numbered across the whole
        // passage from 0 to 3. Start is the story's only passage, so every target id is 0.
        var story = new Twine(new TextAsset(":: Start\nleft [[one|Start]] and then [[two|Start]]\n[[three|Start]] and [[four|Start]]\n"), true);
        Assert.Equal(new[] { "left [[0]] and then [[1]]", "[[2]] and [[3]]" }, Shown(story));
        Assert.Equal(new[] { "one", "two", "three", "four" }, story.GetCurrentPassage().links.Select(l => l.text));
        Assert.All(story.GetCurrentPassage().links, l => Assert.Equal(0, l.target_id));
    }

    [Fact]
    public void ADisplayedPassageShowsOnceOnARevisit()
    {
        // On revisiting Start, displayedPassages holds a single Footer again rather than a second
        // copy.
        var story = Story(":: Start\n<<display \"Footer\">>\n[[Again|Start]]\n\n:: Footer\n-- the end --\n");
        Assert.Equal(new[] { "-- the end --" }, story.displayedPassages.Single().GetOutput());
        story.GetCurrentPassage().links[0].Activate();
        Assert.Equal(new[] { "-- the end --" }, story.displayedPassages.Single().GetOutput());
        AssertNoErrors();
    }
}
