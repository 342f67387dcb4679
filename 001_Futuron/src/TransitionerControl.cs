using Nucleus.UI;
using Nucleus.Rendering;
using Microsoft.Xna.Framework;
using Movement = Futuron.CameraMovements;
using Nucleus.UI.Controls;
using Nucleus.Rendering.Effect;
namespace Futuron
{
}
