/*
 * Builds and caches one vertex buffer per distinct character of a text string from a 3D font's
 * outline vertices. Setting Text rebuilds the letters, and each character's mesh is created once
 * and reused for any later text containing it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public class Font3DActor
    {
        protected string text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                // Runs after the field is assigned because MakeLetters reads text; Text must not
                // be null, since MakeLetters reads its Length.
                MakeLetters();
            }
        }

        public Dictionary<char, NucleusModelMesh> Meshes { get; protected set; }

        public NucleusFont3D Font { get; protected set; }
        public Font3DActor(NucleusFont3D font)
        {
            Font = font;
            Meshes = new Dictionary<char, NucleusModelMesh>();
        }
        protected virtual void MakeLetters()
        {
            for (int i = 0; i < text.Length; i++)
            {
                var letter = text[i];
                // Characters already in Meshes are skipped, so "aab" builds two meshes, one for
                // 'a' and one for 'b'.
                if (!Meshes.ContainsKey(letter))
                {
                    var mesh = new NucleusModelMesh();
                    var fontChar = Font.Chars[letter];
                    var list = new List<VertexPositionColor>();
                    for (int j = 0; j < fontChar.Vertices.Count; j++)
                    {
                        // Each 2D outline point becomes two vertices, one at height 0 and one at
                        // height 1, with the font's X,Y mapped onto world X,Z; a character with 5
                        // points yields 10 vertices.
                        var current = (NucleusFontVertex_Position3D)(object)fontChar.Vertices[j];
                        list.Add(new VertexPositionColor(new Vector3((float)current.Position.X, 0f, (float)current.Position.Y), Color.White));
                        list.Add(new VertexPositionColor(new Vector3((float)current.Position.X, 1f, (float)current.Position.Y), Color.White));
                    }
                    // A character with no vertices still gets a cached mesh, just without a vertex
                    // buffer.
                    if (list.Count > 0)
                    {
                        mesh.VertexBuffer = new VertexBuffer(Core.Instance.GraphicsDevice, VertexPositionColor.VertexDeclaration, list.Count, BufferUsage.None);
                        mesh.VertexBuffer.SetData(list.ToArray());
                        mesh.NumVertices = list.Count;
                    }
                    Meshes.Add(letter, mesh);
                }
            }
        }
    }
}
