/*
 * Flags selecting which vertex channels to extract from a model; each value is its own bit, so
 * channels combine with bitwise OR, for example Position | Normal equals 3.
 */
using System;
namespace Nucleus
{
    [Flags]
    public enum NucleusModelExtractData
    {
        Position = 1,
        Normal = 2,
        TextureCoordinate = 4,
        Tangent = 8,
        Binormal = 16,
        BlendWeight = 32,
        BlendIndices = 64
    }
}
