/*
 * Base exception for script errors, carrying only a message.
 */
using System;

namespace Nucleus
{
    public class ScriptException : Exception
    {
        public ScriptException(string message)
            :base(message)
        { }
    }
}
