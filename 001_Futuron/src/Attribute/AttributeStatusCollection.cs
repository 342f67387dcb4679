/*
 * Holds a float value for each attribute status key, using the dictionary it inherits.
 */
using System;
using System.Collections.Generic;
using Nucleus;
using Microsoft.Xna.Framework;

namespace Futuron.Attribute
{
    public class AttributeStatusCollection : Dictionary<AttributeStatusEnum, float>
    {


    }
}
