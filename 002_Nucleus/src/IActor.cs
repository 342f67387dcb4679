/*
 * Contract for a 3D actor that combines I3D and IPickedOriented with a world matrix, rotation,
 * scale, position, model references, a tag and skinning transforms. Orientation and Skinned are
 * read-only, and Visiblity holds an ActorVisibility.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Nucleus
{
    public interface IActor : I3D, IPickedOriented
    {
        Matrix World                { get; set; }
        Vector3 Rotation            { get; set; }
        Quaternion Orientation      { get; }
        Vector3 Scale               { get; set; }
        Vector3 Position            { get; set; }

        object Model                { get; set; }
        NucleusModel NucleusModel   { get; set; }
        object Tag                  { get; set; }

        bool Skinned                { get; }
        Matrix[] SkinTransforms     { get; set; }

        ActorVisibility Visiblity   { get; set; }
    }
}
