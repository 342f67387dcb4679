using System;

namespace Nucleus.ScriptLines
{
    /// <summary>
    /// If is a type of Line used to execute code conditionally.
    /// </summary>
    public class ScriptIf : IScriptLine
    {
        /// <summary>
        /// The left most value in the conditional.
        /// </summary>
        protected ScriptEquation Left;

        /// <summary>
        /// The right most value in the conditional.
        /// </summary>
        protected ScriptEquation Right;

        /// <summary>
        /// The operation performed between the left & right.
        /// </summary>
        protected ScriptEquationOperation Operation;

        /// <summary>
        /// The code block to be conditionally executed.
        /// </summary>
        public ScriptFunctionCodeBlock CodeBlock;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="block">The code block that contains this line.</param>
        /// <param name="left">The left most value in the conditional.</param>
        /// <param name="right">The right most value in the conditional.</param>
        /// <param name="op">The operation performed between the left & right.</param>
        public ScriptIf(ScriptFunctionCodeBlock block, 
            ScriptEquation left, 
            ScriptEquation right, 
            ScriptEquationOperation op)
        {
            CodeBlock = block;
            Left = left;
            Right = right;
            Operation = op;
        }

        /// <summary>
        /// Execute the line.
        /// </summary>
        /// <param name="block">The code block containing the line.</param>
        /// <param name="script">The script.</param>
        /// <returns></returns>
        public object Execute(ScriptFunctionCodeBlock block, Script script)
        {
            object left = Left.Solve(block);
            object right = Right.Solve(block);
            // A FLOAT on either side makes the comparison float; otherwise Left.Type decides.
            ScriptVariableType type = Left.Type;
            if (Right.Type == ScriptVariableType.FLOAT) {
                type = Right.Type;
            }

            float floatLeft;
            float floatRight;
            int intLeft;
            int intRight;
            switch (type)
            {
                default:
                    // Unboxing needs a boxed int exactly; any other boxed type throws
                    // InvalidCastException.
                    intLeft = (int)left;
                    intRight = (int)right;
                    // Any operation other than these five runs nothing.
                    switch (Operation)
                    {
                        case ScriptEquationOperation.GreaterThan:
                            if (intLeft > intRight)
                            {
                                // The block stored at construction runs, not the block passed to
                                // Execute, which is only used to solve the operands.
                                return CodeBlock.Execute();
                            }
                            break;
                        case ScriptEquationOperation.GreaterEqualThan:
                            if (intLeft >= intRight)
                            {
                                return CodeBlock.Execute();
                            }
                            break;
                        case ScriptEquationOperation.MinorThan:
                            if (intLeft < intRight)
                            {
                                return CodeBlock.Execute();
                            }
                            break;
                        case ScriptEquationOperation.MinorEqualThan:
                            if (intLeft <= intRight)
                            {
                                return CodeBlock.Execute();
                            }
                            break;
                        case ScriptEquationOperation.Equals:
                            if (intLeft == intRight)
                            {
                                return CodeBlock.Execute();
                            }
                            break;
                    }
                    break;
                case ScriptVariableType.FLOAT:                    
                    // An INT operand is unboxed as int and then widened, because unboxing a boxed
                    // int straight to float throws.
                    if (Left.Type == ScriptVariableType.INT)
                    {
                        intLeft = (int)left;
                        floatLeft = (float)intLeft;
                    }
                    else
                    {
                        floatLeft = (float)left;
                    }
                    if(Right.Type == ScriptVariableType.INT)
                    {
                        intRight = (int)right;
                        floatRight = (float)intRight;
                    }
                    else
                    {
                        floatRight = (float)right;
                    }

                    switch (Operation)
                    {
                        case ScriptEquationOperation.GreaterThan:
                            if (floatLeft > floatRight)
                            {
                                return CodeBlock.Execute();
                            }
                            break;
                        case ScriptEquationOperation.GreaterEqualThan:
                            if (floatLeft >= floatRight)
                            {
                                return CodeBlock.Execute();
                            }
                            break;
                        case ScriptEquationOperation.MinorThan:
                            if (floatLeft < floatRight)
                            {
                                return CodeBlock.Execute();
                            }
                            break;
                        case ScriptEquationOperation.MinorEqualThan:
                            if (floatLeft <= floatRight)
                            {
                                return CodeBlock.Execute();
                            }
                            break;
                        case ScriptEquationOperation.Equals:
                            if (floatLeft == floatRight)
                            {
                                return CodeBlock.Execute();
                            }
                            break;
                    }
                    break;                    
            }

            // Returns null when the block did not run.
            return null;
        }

        /// <summary>
        /// Check for syntax errors in the script line.
        /// </summary>
        /// <param name="script">Current script.</param>
        /// <returns></returns>
        public bool CheckForErrors(Script script)
        {
            // Stops at the first line that reports an error; an empty block counts as error-free.
            for (int i = 0; i < CodeBlock.Lines.Count; i++)
            {
                bool result = CodeBlock.Lines[i].CheckForErrors(script);
                if (!result)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
