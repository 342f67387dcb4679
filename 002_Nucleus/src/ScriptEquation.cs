/*
 * Parses a run of script words into a flat list of operands, each tagged with the operator that
 * follows it. It later evaluates that list strictly left to right, with no precedence. Operands
 * come from function parameters, script globals or numeric literals, and GetValue reads their
 * values only when Solve runs, so one equation gives new results as variables change. The result
 * type is fixed at parse time: FLOAT if any operand is a float, otherwise INT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Nucleus
{
    public class ScriptEquation
    {
        /// <summary>
        /// Ordered operands; each one's Operation joins it to the next.
        /// </summary>
        public List<ScriptLines.ScriptEquationFactor> Equation;

        /// <summary>
        /// Kept for global and semantic lookups during Solve.
        /// </summary>
        protected Script Script;

        public ScriptVariableType Type
        {
            get;
            protected set;
        }

        public ScriptEquation(Script script, ScriptFunction function, string[] words, int startIndex)
        {
            Script = script;
            Equation = new List<ScriptLines.ScriptEquationFactor>();
            ScriptLines.ScriptEquationFactor factor = null;
            bool isOperation = false;
            Type = ScriptVariableType.INT;
            for (int i = startIndex; i < words.Length; i++)
            {
                string word = words[i];
                // Parentheses are stripped, not used for grouping, so "(2 + 3) * 4" and "2 + 3 *
                // 4" parse the same.
                word = word.RemoveOcurrences(ScriptProcessor.OpenParentheses);
                word = word.RemoveOcurrences(ScriptProcessor.CloseParentheses);
                // Words alternate: after an operand only an operator is looked for, and any other
                // word is skipped until one appears.
                if (isOperation)
                {
                    if (word == ScriptProcessor.Plus.ToString())
                    {
                        factor.Operation = ScriptLines.ScriptEquationOperation.Plus;
                        isOperation = false;
                        Equation.Add(factor);
                    }
                    else if (word == ScriptProcessor.Minus.ToString())
                    {
                        factor.Operation = ScriptLines.ScriptEquationOperation.Minus;
                        isOperation = false;
                        Equation.Add(factor);
                    }
                    else if (word == ScriptProcessor.Multiply.ToString())
                    {
                        factor.Operation = ScriptLines.ScriptEquationOperation.Multiply;
                        isOperation = false;
                        Equation.Add(factor);
                    }
                    else if (word == ScriptProcessor.Divide.ToString())
                    {
                        factor.Operation = ScriptLines.ScriptEquationOperation.Divide;
                        isOperation = false;
                        Equation.Add(factor);
                    }

                }
                else
                {
                    // Lookup order is parameter, then global, then numeric literal, so a parameter
                    // hides a global of the same name. Unmatched words, including true and false,
                    // add nothing.
                    if (function.Parameters.ContainsKey(word))
                    {
                        factor = new ScriptLines.ScriptEquationFactor();
                        factor.Variable = function.Parameters[word];
                        isOperation = true;
                    }
                    else if (script.GlobalVariables.ContainsKey(word))
                    {
                        factor = new ScriptLines.ScriptEquationFactor();
                        factor.Variable = script.GlobalVariables[word];
                        isOperation = true;
                    }
                    else if (word.Length > 0 && Char.IsDigit(word[0]))
                    {
                        factor = new ScriptLines.ScriptEquationFactor();
                        ScriptVariable v = new ScriptVariable();
                        // A dot makes a float parsed with the invariant culture, so "2.5" reads
                        // the same under any locale. Other digit-led words go to int.Parse, which
                        // throws on forms such as 1e5.
                        if (word.Contains('.'))
                        {
                            v.Type = ScriptVariableType.FLOAT;
                            v.Value = float.Parse(word, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            v.Type = ScriptVariableType.INT;
                            v.Value = int.Parse(word);
                        }

                        factor.Variable = v;
                        isOperation = true;
                    }
                    else if (word == "true")
                    {

                    }
                    else if (word == "false")
                    {

                    }

                    if (factor != null)
                    {
                        // One float operand switches the whole equation to float arithmetic.
                        if (factor.Variable.Type == ScriptVariableType.FLOAT)
                            Type = ScriptVariableType.FLOAT;
                    }
                }
                // The last operand has no following operator, so it is added when the words run
                // out. The Contains check avoids adding a factor twice when the last word was its
                // operator.
                if (i == words.Length - 1 && !Equation.Contains(factor))
                    Equation.Add(factor);
            }
        }


        public object Solve(ScriptFunctionCodeBlock block)
        {
            ScriptLines.ScriptEquationFactor factor = Equation[0];
            ScriptLines.ScriptEquationOperation oper = factor.Operation;
            object ret = GetValue(block, factor.Variable);
            // If the first factor has no operator, the equation is a single operand and is
            // returned as is.
            if (oper == ScriptLines.ScriptEquationOperation.None)
            {
                return ret;
            }

            // Evaluation runs left to right: "2 + 3 * 4" gives factors [2,Plus] [3,Multiply] [4],
            // so ret goes 2, 5, 20. oper always holds the operator taken from the previous factor.
            for (int i = 1; i < Equation.Count; i++)
            {
                ScriptLines.ScriptEquationFactor factor2 = Equation[i];
                object val = GetValue(block, factor2.Variable);
                switch (Type)
                {
                    case ScriptVariableType.INT:

                        // These casts unbox directly, so every value must be a boxed int here;
                        // dividing by zero throws DivideByZeroException.
                        switch (oper)
                        {
                            case ScriptLines.ScriptEquationOperation.Plus:
                                ret = (int)ret + (int)val;
                                break;

                            case ScriptLines.ScriptEquationOperation.Minus:
                                ret = (int)ret - (int)val;
                                break;

                            case ScriptLines.ScriptEquationOperation.Multiply:
                                ret = (int)ret * (int)val;
                                break;

                            case ScriptLines.ScriptEquationOperation.Divide:
                                ret = (int)ret / (int)val;
                                break;

                        }
                        break;

                    case ScriptVariableType.FLOAT:

                        // ret may still be the first operand's boxed int; it is converted once and
                        // stays a float after that. Example: "1 + 2.5" gives 1f + 2.5f = 3.5.
                        if (ret is int)
                            ret = (float)(int)ret;

                        float valueFloat;
                        // The operand's declared type picks the unboxing, so a variable declared
                        // INT must hold an int at run time.
                        if (factor2.Variable.Type == ScriptVariableType.FLOAT)
                            valueFloat = (float)val;
                        else
                        {
                            int valueInt = (int)val;
                            valueFloat = (float)valueInt;
                        }

                        switch (oper)
                        {
                            case ScriptLines.ScriptEquationOperation.Plus:
                                ret = (float)ret + valueFloat;
                                break;

                            case ScriptLines.ScriptEquationOperation.Minus:
                                ret = (float)ret - valueFloat;
                                break;

                            case ScriptLines.ScriptEquationOperation.Multiply:
                                ret = (float)ret * valueFloat;
                                break;

                            case ScriptLines.ScriptEquationOperation.Divide:
                                ret = (float)ret / valueFloat;
                                break;
                        }
                        break;
                }
                oper = factor2.Operation;
            }
            return ret;
        }

        protected object GetValue(ScriptFunctionCodeBlock block, ScriptVariable var)
        {
            // Values come from three sources. A literal carries its own Value, and a named
            // variable is read from Script.GlobalVariables when IsGlobal, otherwise from the
            // block's Variables by name. A variable with a Semantic is resolved by the Script.
            if (var.Semantic == null)
            {
                if (var.Name == null)
                {
                    return var.Value;
                }
                else
                {
                    if (var.IsGlobal)
                    {
                        return Script.GlobalVariables[var.Name].Value;
                    }
                    else
                        return block.Variables[var.Name].Value;
                }

            }

            return Script.GetSemanticValue(var);
        }
    }
}
