/*
 * Turns script text into a Script object. Process removes line breaks and tabs and reads an
 * optional global block of typed variables. It then takes each function in turn: its name and
 * parameters from the header, an optional semantic after the last ':', and its body, which
 * ReadBlock splits on ';' into line objects. ReadBlock recognizes declarations, assignments to
 * globals, if statements whose bodies it reads by calling itself, and function calls, then has
 * each line check itself against the script. ParseScript runs last and turns global values from
 * text into typed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nucleus
{
    public static class ScriptProcessor
    {
        /// <summary>
        /// Keywords and tokens matched by the parser. Words are told apart only by WordSeparator
        /// and statements only by LineBreaker.
        /// </summary>
        public static readonly string Global = "global";
        public static readonly string Function = "function";
        public static readonly char EqualSymbol = '=';
        public static readonly char WordSeparator = ' ';
        public static readonly char OpenCurlyBrace = '{';
        public static readonly char CloseCurlyBrace = '}';
        public static readonly char SemanticSeparator = ':';
        public static readonly char OpenParentheses = '(';
        public static readonly char CloseParentheses = ')';
        public static readonly char ParameterSeparator = ',';
        public static readonly char LineBreaker = ';';
        public static readonly string IfStatement = "if";
        public static readonly char Plus = '+';
        public static readonly char Minus = '-';
        public static readonly char Multiply = '*';
        public static readonly char Divide = '/';
        public static readonly string PlusEqual = "+=";
        public static readonly string MinusEqual = "-=";
        public static readonly string DivideEqual = "/=";
        public static readonly string MultiplyEqual = "*=";
        public static readonly char GreaterThan = '>';
        public static readonly char MinorThan = '<';
        public static readonly string GreaterEqualThan = ">=";
        public static readonly string MinorEqualThan = "<=";
        /// <summary>
        /// These are removed outright, not turned into spaces, so the whole source becomes one
        /// line. A tab or line break between two words joins them: "int", a tab and "x" become
        /// "intx".
        /// </summary>
        public static string[] ToRemove = new string[]
        {
            "\n",
            "\t",
            "\r",
        };
        /// <summary>
        /// Throws on null or empty source. Functions are required: a script with no "function"
        /// after its global block throws ScriptException.
        /// </summary>
        public static Script Process(ScriptContent content)
        {
            if(string.IsNullOrEmpty(content.ScriptSource))
            {
                throw new Exception("Script content is null or empty!");
            }
            string scriptContent = content.ScriptSource;
            Script script = new Script();
            int index = 0;
            for(int i = 0; i < ToRemove.Length; i++)
            {
                string toRemove = ToRemove[i];
                while(scriptContent.Contains(toRemove))
                {
                    scriptContent = scriptContent.Replace(toRemove, "");
                }
            }
      

            // The first occurrence of "global" anywhere in the text starts the block. The block
            // ends at the first '}' after it, so global values cannot contain braces.
            index = scriptContent.IndexOf(Global);
            if (index != -1)
            {
                int openCurlyIndex = scriptContent.IndexOf(OpenCurlyBrace, index);
                int closetCurlyIndex = scriptContent.IndexOf(CloseCurlyBrace, index);
                // Later searches start after the global block's '}'.
                index = closetCurlyIndex + 1;

                // Keeps only the text between the braces.
                string globalVariables = scriptContent.Remove(closetCurlyIndex, 
                    scriptContent.Length -  closetCurlyIndex);
                globalVariables = globalVariables.Remove(0, openCurlyIndex + 1);



                // Words are split on spaces and then on ';', so "int a = 1;int b;" also works: the
                // piece after a ';' starts the next declaration.
                string[] statements = globalVariables.Split(new char[] { WordSeparator });       

                // State machine: type, then name, then an optional '=' and value. canNext says the
                // declaration so far may end. It is true after the name and after a value, and
                // false after the type or a bare '='.
                ScriptExpectedData exData = ScriptExpectedData.VariableType;
                bool canNext = false;
                ScriptVariable var = default(ScriptVariable);
                // A declaration that is not closed by ';' before the '}' is never added.
                for(int i = 0; i < statements.Length; i++)
                {
                    string words = statements[i];
                    string[] group = words.Split(new char[] { ';' });

                    for (int j = 0; j < group.Length; j++)
                    {
                        
                            string word = group[j];
                            // A ';' inside the word closes the declaration: "5;" splits into "5"
                            // and "", and the second piece adds the variable. A ';' where canNext
                            // is false, as in "int;" or "x =;", throws.
                            if (j != 0)
                            {
                                if (canNext)
                                {
                                    exData = ScriptExpectedData.VariableType;
                                    canNext = false;

                                       script.GlobalVariables.Add(var.Name, var);
                                    

                                }
                                else
                                {
                                    //more data than needed
                                    throw new ScriptNotExpectedException(group[0] + ";" + word, ";");
                                }
                            }

                        if (!string.IsNullOrEmpty(word))
                        {
                            switch (exData)
                            {
                                case ScriptExpectedData.VariableType:
                                    // Marked global. Its type comes from GetVariableType, which
                                    // throws on an unknown type word.
                                    ScriptVariableType type = GetVariableType(word);
                                    var = default(ScriptVariable);
                                    var.IsGlobal = true;
                                    var.Type = type;
                                    exData = ScriptExpectedData.VariableName;
                                    canNext = false;
                                    break;
                                case ScriptExpectedData.VariableName:
                                    var.Name = word;
                                    exData = ScriptExpectedData.EqualSymbol;
                                    canNext = true;
                                    break;
                                // Any word after the name other than '=' becomes the value, so
                                // "int a = 1 2;" gets the value "2". The value stays text until
                                // ParseScript runs.
                                case ScriptExpectedData.EqualSymbol:
                                    if (word == EqualSymbol.ToString())
                                    {
                                        canNext = false;
                                    }
                                    else
                                    {
                                        var.Value = word;
                                        canNext = true;
                                    }
                                    break;
                            }
                        }
                    }
                  
                }
            }
            // The search starts after the global block so a "function" word inside it is not taken
            // as a function; without a global block it starts at the beginning.
            index = scriptContent.IndexOf(Function, Math.Max(index, 0));

            if (index == -1)
            {
                throw new ScriptException("No functions found on Script!");
            }
            // Each pass handles one function; the next search starts just past this "function"
            // keyword.
            while (index != -1)
            {
                int openCurlyIndex = scriptContent.IndexOf(OpenCurlyBrace, index);
                int closetCurlyIndex = scriptContent.IndexOf(CloseCurlyBrace, index);

                


                // The header is the text between the keyword and the first '{', for example "
                // main(float dt : TIME) : UPDATE ".
                string source = scriptContent.Remove(0, index + Function.Length);
                int end = source.IndexOf(OpenCurlyBrace);
                source = source.Remove(end, source.Length - end);

                string sourceData = source;

                // The spaceless copy gives the name and the semantic; sourceData keeps its spaces
                // so parameter words can be split. The example becomes
                // "main(floatdt:TIME):UPDATE", with the name "main".
                source = StringExtensions.RemoveOcurrences(source, WordSeparator);

                

                ScriptFunction function = new ScriptFunction(script);

                int openParentheseIndex = source.IndexOf(OpenParentheses);

                string functionName = source.Remove(openParentheseIndex, source.Length - openParentheseIndex);
                function.Name = functionName;

                ScriptExpectedData exData = ScriptExpectedData.VariableType;
                ScriptVariable var = default(ScriptVariable);
                // Splitting on '(' leaves the parameter text in the pieces after the first. An
                // empty list "()" stops at once.
                string[] smallStatements = sourceData.Split(new char[] { OpenParentheses });
                for (int j = 1; j < smallStatements.Length; j++)
                {
                    string smallStatement = smallStatements[j];
                    int closeParentheseIndex = smallStatement.IndexOf(CloseParentheses);
                    if(closeParentheseIndex == 0)
                    {
                        break;
                    }
                    // Only the text before ')' is read, split on ',' into parameters. "float dt :
                    // TIME" gives type float, name dt and semantic TIME; the ':' word is skipped.
                    string[] twoA = smallStatement.Split(new char[] { CloseParentheses });
                    string parameter = twoA[0];

                    foreach (string parameters in parameter.Split(ParameterSeparator))
                    {
                        exData = ScriptExpectedData.VariableType;
                        string[] words = parameters.Split(new char[] { WordSeparator });

                        for (int n = 0; n < words.Length; n++)
                        {
                            string word = words[n];
                            if (!string.IsNullOrEmpty(word))
                            {
                                switch (exData)
                                {
                                    case ScriptExpectedData.VariableType:
                                        var = default(ScriptVariable);
                                        ScriptVariableType type = GetVariableType(word);
                                        var.Type = type;
                                        exData = ScriptExpectedData.VariableName;
                                        break;
                                    case ScriptExpectedData.VariableName:
                                        var.Name = word;
                                        exData = ScriptExpectedData.Semantic;
                                        break;
                                    case ScriptExpectedData.Semantic:
                                        if (word != SemanticSeparator.ToString())
                                        {
                                            var.Semantic = word;
                                        }
                                        break;
                                }
                            }
                            // A parameter is added at its last word even when that word is empty,
                            // so a trailing space still adds it.
                            if (n == words.Length - 1)
                            {
                                function.Parameters.Add(var.Name, var);
                            }

                        }
                    }

                }

       







                // For the example, the ':' after ')' is found and the semantic is "UPDATE". A
                // header with no ':' after its parameters leaves Semantic null.
                int semanticIndex = FindSemantic(source);
                if (semanticIndex != -1)
                {
                    string semantic = source.Remove(0, semanticIndex + 1);
                    function.Semantic = semantic;
                }

                // The body starts after the header's '{'. end is measured in the same
                // keyword-stripped text, so removing end + 1 characters drops the header and the
                // brace.
                string smallerSource = scriptContent.Remove(0, index + Function.Length);
                smallerSource = smallerSource.Remove(0, end + 1);

                // The body ends at the '}' that matches its opening, counting nested braces.
                int closingBracketIndex = FindCloseCurlyBracket(0, smallerSource);
                smallerSource = smallerSource.Remove(closingBracketIndex, smallerSource.Length - closingBracketIndex);


                // Statements are split on ';', which leaves an empty last piece after the final
                // ';'.
                string[] codelines = smallerSource.Split(new char[] { LineBreaker });
                function.Block =  ReadBlock(codelines, script, function);
                






            
                // Functions are keyed by name and, when they have one, by semantic.
                script.Functions.Add(function.Name, function);
                if (function.Semantic != null)
                {
                    script.Semantics.Add(function.Semantic, function);
                }
                index = scriptContent.IndexOf(Function, index + Function.Length);
            }

            // Globals are typed only after every function is read, so while ReadBlock runs their
            // Value is still text.
            ParseScript(script);

            return script;
        }
        /// <summary>
        /// Each piece between ';' becomes at most one line, and the first word decides the kind. A
        /// type word starts a declaration, a global's name starts an assignment, a word starting
        /// with "if" starts an if, and a word ending in ')' is a call. Anything else, including the
        /// empty last piece, adds nothing. An if also consumes the following pieces up to its
        /// closing "}".
        /// </summary>
        private static ScriptFunctionCodeBlock ReadBlock(string[] lines, Script script, ScriptFunction function)
        {
            ScriptExpectedData exData = ScriptExpectedData.VariableType;
            ScriptVariable var = default(ScriptVariable);
            ScriptFunctionCodeBlock block = new ScriptFunctionCodeBlock(script);
            for (int i = 0; i < lines.Length; i++)
            {
                // Spaces that indent a line are not words.
                string line = lines[i].Trim();

                exData = ScriptExpectedData.VariableType;


                string[] statements = line.Split(new char[] { WordSeparator });


                ScriptFunctionLine f = ScriptFunctionLine.None;
                bool canNext = false;
  

                string word = statements[0];

                // GetVariableType throws for any word that is not a type, and the catch treats
                // that as "not a declaration".
                try
                {
                    var varType = GetVariableType(word);
                    var = default(ScriptVariable);
                    var.Type = varType;
                    exData = ScriptExpectedData.VariableName;
                    f = ScriptFunctionLine.Variable;
                    canNext = false;
                }
                catch
                {
                }
       
                    if (f == ScriptFunctionLine.None)
                    {
                        // Only global names are matched as assignment targets. The second word is
                        // the operator and the equation starts at the third, as in "score += 1".
                        if (script.GlobalVariables.ContainsKey(word))
                        {


                            string op = statements[1];


                            ScriptVariable otherVar = script.GlobalVariables[word];

                            ScriptEquation eq = new ScriptEquation(script, function, statements, 2);
                            ScriptOperation operation = GetOperation(op);
                            ScriptLines.ScriptOperate operateLine = new ScriptLines.ScriptOperate(otherVar, eq, operation);
                            block.Lines.Add(operateLine);
                        }
                        else if (word.StartsWith(IfStatement))
                        {
                            // Words before a comparison form the left equation and words after it
                            // the right one, up to the word holding '{'. What follows the '{' is
                            // the first body statement. "if a > 5 { x += 1" gives "a ", ">", "5 "
                            // and " x += 1".
                            string operation = null;
                            string equation1 = "";
                            string equation2 = "";
                            bool hasEnded = false;

                            string text = "";
                            for (int i2 = 1; i2 < statements.Length; i2++)
                        {
                                string statement = statements[i2];
                                if (hasEnded)
                                {
                                    text += " " + statement;
                                }
                                else
                                {

                                    // Only >, <, >= and <= count as comparisons here; any other
                                    // word, "==" included, becomes part of an equation.
                                    var ifOp = GetIfOperation(statement);
                                    if (ifOp != ScriptLines.ScriptEquationOperation.None)
                                    {
                                        operation = statement;
                                    }
                                    else
                                    {
                                        if (operation == null)
                                        {
                                            equation1 += statement + " ";
                                        }
                                        else
                                        {
                                            if (statement.Contains(OpenCurlyBrace))
                                            {
                                                int f2 = statement.IndexOf(OpenCurlyBrace);
                                                text = statement.Remove(0, f2 + 1);
                                                statement = statement.Remove(f2, statement.Length - f2);
                                                equation2 += statement;
                                                hasEnded = true;
                                            }
                                            else
                                            {
                                                equation2 += statement + " ";
                                            }
                                        }
                                    }
                                }

                    
                        }
                        List<string> sources = new List<string>();
                            sources.Add(text);
                        // The body is gathered from following lines until the line "}" that closes
                        // it (the '{' of nested ifs are counted), advancing the outer index; with
                        // no such line the index runs past the array and throws.
                        int depth = text.Count(c => c == OpenCurlyBrace);
                        for(int j = 0; j < lines.Length;j++)
                        {
                            i++;
                            string line2 = lines[i];

                            // A '}' is matched only as a piece of its own, so it must be followed
                            // by ';', as in "{ x += 1; };". A nested "}" piece is kept for the
                            // inner if.
                            if(line2.Trim() == CloseCurlyBrace.ToString() && depth-- == 0)
                            {
                                break;
                            }
                            depth += line2.Count(c => c == OpenCurlyBrace);
                            sources.Add(line2);
                        }

                        // Each equation ends with a space, so its split ends with an empty word.
                        var firstEq = new ScriptEquation(script, function, equation1.Split(new char[] { ' ' }), 0);
                        var secondEq = new ScriptEquation(script, function, equation2.Split(new char[] { ' ' }), 0);
                        // The gathered pieces are read by a recursive call, which also checks
                        // their lines.
                        var ifBlock = ReadBlock(sources.ToArray(), script, function);

                        // With no comparison word, operation stays null and maps to None.
                        var ifOperation = GetIfOperation(operation);
                        ScriptLines.ScriptIf ifLine = new ScriptLines.ScriptIf(ifBlock, firstEq, secondEq, ifOperation);
                        block.Lines.Add(ifLine);
                    }
                    else
                    {
                        // Only the first word is looked at, so a call must have no spaces. The
                        // text in parentheses is dropped: "spawn(a)" gives a call to "spawn".
                        if (word.EndsWith(CloseParentheses.ToString()))
                        {
                            int openParentheseIndex = word.IndexOf(OpenParentheses);
                            string funcName = word.Remove(openParentheseIndex, word.Length - openParentheseIndex);
                            ScriptLines.ScriptFunctionCall call = new ScriptLines.ScriptFunctionCall(funcName);
                            block.Lines.Add(call);
                        }
                    }
                }

                switch (f)
                {
                    // Declaration: "int count = 3" becomes a ScriptMakeVariable, and "int count"
                    // with no value is accepted, while "int count =" throws "Can't end". A lone
                    // type word adds nothing, since the loop does not run.
                    case ScriptFunctionLine.Variable:
                        {
                            for (int j = 1; j < statements.Length; j++)
                            {
                                string statement = statements[j];

                                // Extra spaces give empty words, which are not part of the line.
                                if (!string.IsNullOrEmpty(statement))
                                switch (exData)
                                {
                                    case ScriptExpectedData.VariableName:
                                        var.Name = statement;
                                        exData = ScriptExpectedData.EqualSymbol;
                                        canNext = true;
                                        break;
                                    case ScriptExpectedData.EqualSymbol:
                                        if (statement == EqualSymbol.ToString())
                                        {
                                            canNext = false;
                                        }
                                        else
                                        {
                                            var.Value = statement;
                                            canNext = true;
                                        }
                                        break;
                                }
                                if (j == statements.Length - 1)
                                {
                                    if (canNext)
                                    {
                                        block.Lines.Add(new ScriptLines.ScriptMakeVariable(var));
                                    }
                                    else
                                    {
                                    throw new ScriptException("Can't end");
                                    }
                                }
                            }
                        }
                        break;
                }
            }

            // Every line of this block is checked once the block is built; a false result from
            // CheckForErrors throws, naming the line.
            for (int i = 0; i < block.Lines.Count; i++)
            {
                var line = block.Lines[i];
                bool hasErrors = line.CheckForErrors(script);
                if (!hasErrors)
                {
                    throw new ScriptException("Error on " + line);
                }
            }
            return block;
        }

        /// <summary>
        /// Exact match only; unmatched text, including null, gives None.
        /// </summary>
        private static ScriptLines.ScriptEquationOperation GetIfOperation(string op)
        {
            if (op == GreaterThan.ToString())
            {
                return ScriptLines.ScriptEquationOperation.GreaterThan;
            }
            else if (op == MinorThan.ToString())
            {
                return ScriptLines.ScriptEquationOperation.MinorThan;
            }
            else if (op == GreaterEqualThan)
            {
                return ScriptLines.ScriptEquationOperation.GreaterEqualThan;
            }
            else if (op == MinorEqualThan)
            {
                return ScriptLines.ScriptEquationOperation.MinorEqualThan;
            }
       
            return ScriptLines.ScriptEquationOperation.None;
        }

        /// <summary>
        /// Maps the whole operator word; unmatched words give None, which is passed on to the
        /// ScriptOperate line as it is.
        /// </summary>
        private static ScriptOperation GetOperation(string op)
        {
            if (op == EqualSymbol.ToString())
            {
                return ScriptOperation.Equal;
            }
            else if (op == PlusEqual)
            {
                return ScriptOperation.PlusEquals;
            }
            else if (op == MinusEqual)
            {
                return ScriptOperation.MinusEquals;
            }
            else if (op == DivideEqual)
            {
                return ScriptOperation.DivideEquals;
            }
            else if (op == MultiplyEqual)
            {
                return ScriptOperation.MultiplyEquals;
            }
            else if (op == Plus.ToString())
            {
                return ScriptOperation.Plus;
            }
            else if (op == Minus.ToString())
            {
                return ScriptOperation.Minus;
            }
            else if (op == Multiply.ToString())
            {
                return ScriptOperation.Multiply;
            }
            else if (op == Divide.ToString())
            {
                return ScriptOperation.Divide;
            }
            return ScriptOperation.None;
        }
        /// <summary>
        /// Converts global values from their text to bool, int or float, defaulting null to false,
        /// 0 or 0f. Floats are read with a dot, whatever the current culture.
        /// </summary>
        private static void ParseScript(Script script)
        {
            List<ScriptVariable> variablesToAdd = new List<ScriptVariable>();
            for (int i = 0; i < script.GlobalVariables.Values.Count; i++)
            {
                var variable = script.GlobalVariables.Values.ElementAt<ScriptVariable>(i);
  
                // Value is re-read by name. Types other than bool, int and float keep their text.
                ScriptVariable var = script.GlobalVariables[variable.Name];
                switch (variable.Type)
                {
                    case ScriptVariableType.BOOL:
                        if (var.Value == null)
                        {
                            var.Value = false;
                        }
                        else
                        {
                            string value = var.Value.ToString();
                            // bool.Parse takes "true" or "false" in any case and throws on
                            // anything else, as do the int and float parses on bad text.
                            var.Value = bool.Parse(value);
                        }
                        break;
                    case ScriptVariableType.INT:
                        if (var.Value == null)
                        {
                            var.Value = 0;
                        }
                        else
                        {
                            string value = var.Value.ToString();
                            var.Value = int.Parse(value);
                        }
                        break;
                    case ScriptVariableType.FLOAT:
                        if (var.Value == null)
                        {
                            var.Value = 0f;
                        }
                        else
                        {
                            string value = var.Value.ToString();
                            var.Value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        break;
                }
                variablesToAdd.Add(var);
            }
            // Converted copies are stored back by name after the scan.
            for (int i = 0; i < variablesToAdd.Count; i++)
            {
                var variable2 = variablesToAdd[i];
                script.GlobalVariables[variable2.Name] = variable2;
            }
        }

        /// <summary>
        /// Upper-cases the word and parses it as an enum name ignoring case, so "float" and "Float"
        /// both give FLOAT. An unknown or empty word throws, which ReadBlock relies on.
        /// </summary>
        private static ScriptVariableType GetVariableType(string variableType)
        {
            return (ScriptVariableType)Enum.Parse(typeof(ScriptVariableType), variableType.ToUpper(), true);
        }
      
        /// <summary>
        /// Returns the first '{' at or after start, or -1.
        /// </summary>
        private static int FindOpenCurlyBracket(int start, string source)
        {
            for (int i = start; i < source.Length; i++)
            {
                char character = source[i];
                if (character == OpenCurlyBrace)
                {
                    return i;
                }
            }
            return -1;
        }



        /// <summary>
        /// Returns the last ':' after the parameter list, so only the final semantic counts and a
        /// parameter's semantic is not taken for the function's.
        /// </summary>
        private static int FindSemantic(string source)
        {
            int index = -1;
            for (int i = 0; i < source.Length; i++)
            {
                char character = source[i];
                if (character == SemanticSeparator)
                {
                    index = i;
                }
                else if (character == CloseParentheses)
                {
                    index = -1;
                }
            }
            return index;
        }
        /// <summary>
        /// Depth-counting search for the '}' that closes an already open block. "a{b}c}d" searched
        /// from 0 skips the inner pair and returns 5; with no such brace it returns -1.
        /// </summary>
        private static int FindCloseCurlyBracket(int start, string source)
        {
            int openCurly = 0;
            for (int i = start; i < source.Length; i++)
            {
                char character = source[i];
                if (character == OpenCurlyBrace)
                {
                    openCurly++;
                    continue;
                }
                if (character == CloseCurlyBrace)
                {
                    if (openCurly <= 0)
                    {
                        return i;
                    }
                    openCurly--;
                }
            }
            return -1;
        }
    }
}
