/*
 * Script error whose message names the unexpected symbol and the sentence it was found in.
 */
namespace Nucleus
{
    public class ScriptNotExpectedException : ScriptException
    {
        public ScriptNotExpectedException(string sentence, string symbol)
            :base("The following symbol was not expected: " + symbol + " on this sentence: " + sentence)
        { 
        }
    }
}
