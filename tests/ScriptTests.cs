/*
 * Feeds short scripts through ScriptProcessor.Process, runs functions found by their semantic
 * names, and reads the globals back to check the results. Every case follows the same path: build
 * a script from source, look up a function by its semantic, call Execute, then read variables
 * through Global. The error case checks which exception each malformed source raises.
 */
using System;
using Nucleus;
using Xunit;

namespace Tests
{
    public class ScriptTests
    {
        private static Script Process(string source)
        {
            // Removing "\r" gives the processor line-feed-only text, whatever line endings the
            // verbatim strings have in the checked-out file.
            return ScriptProcessor.Process(new ScriptContent { ScriptSource = source.Replace("\r", "") });
        }

        private static object Global(Script script, string name)
        {
            return script.GlobalVariables[name].Value;
        }

        [Fact]
        public void ScriptRunsItsSemanticFunctionOverTheGlobals()
        {
            var script = Process(@"global
{
	int score = 5;
	int level = 3;
	float speed = 1.5;
}
function bump()
{
	score += 1;
}
function main(int bonus : level) : update
{
	int local = 2;
	score += bonus * 2;
	bump();
	if score > 10 {
		speed *= 2.0;
	}
}");
            var update = script.Semantics["update"];
            Assert.Same(script.Functions["main"], update);
            Assert.Equal("level", update.Parameters["bonus"].Semantic);

            // bonus takes level's value of 3. One run adds 6 to score (11), bump adds 1 (12), and
            // 12 > 10 doubles speed to 3.0. The second run gives 18, then 19, and speed 6.0.
            update.Execute();
            Assert.Equal((12, 3.0f), ((int)Global(script, "score"), (float)Global(script, "speed")));
            update.Execute();
            Assert.Equal((19, 6.0f), ((int)Global(script, "score"), (float)Global(script, "speed")));

            // Lines indented with spaces run as well.
            var spaced = Process("global\n{\n    int n = 1;\n}\nfunction f() : go\n{\n    n += 1;\n    if n > 1 {\n        n += 10;\n    }\n}");
            spaced.Semantics["go"].Execute();
            Assert.Equal(12, (int)Global(spaced, "n"));

            // An if inside an if's body, and locals written with extra spaces.
            var nested = Process("global\n{\n\tint n = 1;\n}\nfunction f() : go\n{\n\tint  a = 2;\n\tint b = 3 ;\n\tif n > 0 {\n\t\tif n > 5 {\n\t\t\tn += 100;\n\t\t};\n\t\tn += 10;\n\t}\n}");
            // On the first run n is 1, so it passes n > 0 but not n > 5, and only 10 is added
            // (11). The second run passes both tests: 11 + 100 + 10 = 121.
            nested.Semantics["go"].Execute();
            Assert.Equal(11, (int)Global(nested, "n"));
            nested.Semantics["go"].Execute();
            Assert.Equal(121, (int)Global(nested, "n"));
            // The locals are read from the function's block after it has run.
            var locals = nested.Functions["f"].Block.Variables;
            Assert.Equal((2, 3), (Convert.ToInt32(locals["a"].Value), Convert.ToInt32(locals["b"].Value)));
        }

        [Fact]
        public void EquationsRunLeftToRightAndComparisonsPickTheirBlocks()
        {
            var script = Process(@"global
{
	int a;
	int b = 7;
	float f = 0.5;
	bool flag;
}
function run() : go
{
	a = 2 + 3 * 4;
	b /= 2;
	b -= 1;
	f += b;
	if a >= 20 {
		b *= 10;
	};
	if a < 20 {
		b = 0;
	};
	if f <= 2.5 {
		a = 1;
	}
}");
            // Globals declared without a value start at their type's default.
            Assert.Equal((0, false), ((int)Global(script, "a"), (bool)Global(script, "flag")));
            // Read left to right, 2 + 3 * 4 is (2 + 3) * 4 = 20, not 14. b goes from 7 / 2 = 3 in
            // integer division down to 2, and f becomes 0.5 + 2 = 2.5. a >= 20 sets b to 20, a <
            // 20 is skipped, and f <= 2.5 sets a back to 1.
            script.Semantics["go"].Execute();
            Assert.Equal(1, (int)Global(script, "a"));
            Assert.Equal(20, (int)Global(script, "b"));
            Assert.Equal(2.5f, (float)Global(script, "f"));
        }

        [Fact]
        public void FloatsReadTheirDotInAnyCultureAndIfSidesMayStandInParentheses()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // pt-BR writes decimals with a comma, so getting 1.5 + 0.25 = 1.75 shows the parser
            // reads a dot whatever the thread's culture is. The finally block restores the culture
            // for the tests that follow.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("pt-BR");
            try
            {
                var script = Process(@"global
{
	float f = 1.5;
	int a = 3;
}
function run() : go
{
	f += 0.25;
	if ( a ) > 2 {
		a = 0;
	}
}");
                script.Semantics["go"].Execute();
                Assert.Equal((1.75f, 0), ((float)Global(script, "f"), (int)Global(script, "a")));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ScriptErrorsAreReported()
        {
            // Assert.Throws matches the exact type, so each line pins one exception. Empty source
            // gives a plain Exception, a script with no function gives ScriptException, an empty
            // statement gives ScriptNotExpectedException, and an unknown type name gives
            // ArgumentException.
            Assert.Throws<Exception>(() => Process(""));
            Assert.Throws<ScriptException>(() => Process("global\n{\n\tint a = 1;\n}"));
            Assert.Throws<ScriptNotExpectedException>(() => Process("global\n{\n\tint a;;\n}\nfunction f()\n{\n}"));
            Assert.Throws<ArgumentException>(() => Process("global\n{\n\tnumber a = 1;\n}\nfunction f()\n{\n}"));
            // A function with an empty body still runs, and Execute returns null.
            Assert.Null(Process("function f() : go\n{\n}").Semantics["go"].Execute());
            // A function must be written before the functions that call it.
            Assert.Contains("Error on", Assert.Throws<ScriptException>(() => Process("function f()\n{\n\tg();\n}\nfunction g()\n{\n}")).Message);
        }
    }
}
