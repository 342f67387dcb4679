/*
 * Callback delegate that receives a single System.Type and returns nothing.
 */
using System;

namespace Nucleus
{
    public delegate void SetType(Type type);
}
