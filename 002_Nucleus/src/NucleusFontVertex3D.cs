namespace Nucleus
{
    /// <summary>
    /// Base of the vertex kinds that make up a 3D font character.
    /// </summary>
    public abstract class NucleusFontVertex3D
    {
    }
}
