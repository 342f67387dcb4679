/*
 * Script line that applies an assignment or compound assignment to one variable. Execute solves
 * the right-hand equation in the current block, reads the variable's current value from the
 * script's globals or the block's variables, combines the two according to Operation for INT and
 * FLOAT variables, writes the result into Left.Value and stores Left back under its name. BOOL
 * variables simply take the solved value, and Execute returns null.
 */
using System;

namespace Nucleus.ScriptLines
{
    public class ScriptOperate : IScriptLine
    {
        /// <summary>
        /// Describes the target: Name, IsGlobal and Type choose where to read and store, and Value
        /// is overwritten on every Execute.
        /// </summary>
        protected ScriptVariable Left;
        protected ScriptEquation Right;
        protected ScriptOperation Operation;
        public ScriptOperate(ScriptVariable left, ScriptEquation rightEquation, ScriptOperation op)
        {
            this.Left = left;
            this.Right = rightEquation;
            this.Operation = op;
        }
        public bool CheckForErrors(Script script)
        {
            // No checks are made; any line passes.
            return true;
        }
        public object Execute(ScriptFunctionCodeBlock block, Script script)
        {
            object leftValue = null;

            //Get the right solution for the equation.
            object rightSolution = Right.Solve(block);

            //Get current value of left variable. 
            //In the case of BOOL, that would just be a waste of time.

            if (Left.Type != ScriptVariableType.BOOL)
            {
                // Globals live on the script and all other variables on the block, both keyed by
                // Left.Name.
                if (Left.IsGlobal)
                {
                    ScriptVariable tempVar = script.GlobalVariables[Left.Name];
                    leftValue = tempVar.Value;
                }
                else
                {
                    leftValue = block.Variables[Left.Name].Value;
                }
            }

            switch (Left.Type)
            {
                case ScriptVariableType.BOOL:
                    {
                        // For BOOL every Operation assigns, storing the right value as solved with
                        // no type conversion.
                        Left.Value = rightSolution;
                    }
                    break;
                case ScriptVariableType.INT:
                    {

                        // Unboxing needs the stored and solved values to be boxed ints, so a boxed
                        // float on either side throws InvalidCastException. Division truncates (7
                        // /= 2 gives 3), dividing by 0 throws DivideByZeroException, and overflow
                        // wraps in an unchecked context.
                        int leftInteger = (int)leftValue;
                        int rightInteger = (int)rightSolution;
                        switch (this.Operation)
                        {
                            case ScriptOperation.PlusEquals:
                                leftInteger += rightInteger;
                                break;
                            case ScriptOperation.MinusEquals:
                                leftInteger -= rightInteger;
                                break;
                            case ScriptOperation.MultiplyEquals:
                                leftInteger *= rightInteger;
                                break;
                            case ScriptOperation.DivideEquals:
                                leftInteger /= rightInteger;
                                break;
                            case ScriptOperation.Equal:
                                leftInteger = rightInteger;
                                break;
                        }
                        // An Operation not matched above leaves the value as read.
                        Left.Value = leftInteger;
                    }
                    break;
                case ScriptVariableType.FLOAT:
                    {
                        // The current value must be a boxed float; an int on the right is widened,
                        // so 2 becomes 2.0f. Dividing by 0 gives infinity or NaN instead of
                        // throwing.
                        float leftFloat = (float)leftValue;
                        float rightFloat = 0;
                        if (rightSolution is int)
                        {
                            int tempInt = (int)rightSolution;
                            rightFloat = tempInt;
                        }
                        else
                        {
                            rightFloat = (float)rightSolution;
                        }
                        switch (this.Operation)
                        {
                            case ScriptOperation.PlusEquals:
                                leftFloat += rightFloat;
                                break;
                            case ScriptOperation.MinusEquals:
                                leftFloat -= rightFloat;
                                break;
                            case ScriptOperation.MultiplyEquals:
                                leftFloat *= rightFloat;
                                break;
                            case ScriptOperation.DivideEquals:
                                leftFloat /= rightFloat;
                                break;
                            case ScriptOperation.Equal:
                                leftFloat = rightFloat;
                                break;
                        }
                        Left.Value = leftFloat;
                    }
                    break;
            }

            if (Left.IsGlobal)
            {
                // The Left object itself replaces the entry, so the dictionary and this line share
                // one object and the next Execute writes into it.
                script.GlobalVariables[Left.Name] = Left;
            }
            else
            {
                block.Variables[Left.Name] = Left;
            }

            return null;
        }
    }
}
