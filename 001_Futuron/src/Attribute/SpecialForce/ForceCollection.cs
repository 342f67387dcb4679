/*
 * A plain list of IForce values with no added behaviour.
 */
using Nucleus;
using System;
using System.Collections.Generic;
using System.Collections.Generic;
namespace Futuron.Attribute.SpecialForce
{
    public class ForceCollection : List<IForce>
    {
        public ForceCollection() : base() { }
    }
}
