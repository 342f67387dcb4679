/*
 * Content pipeline reader that builds an NModel by passing the ContentReader to NModel.Read.
 */
using Microsoft.Xna.Framework.Content;

namespace Nucleus
{
    public class NModelReader : ContentTypeReader<NModel>
    {
        protected override NModel Read(ContentReader input, NModel existingInstance)
        {
            return NModel.Read(input);
        }
    }
}
