using Nucleus.UI;
using Nucleus.Rendering;
using Microsoft.Xna.Framework;
using Nucleus.UI.Controls;
namespace Futuron
{
}
