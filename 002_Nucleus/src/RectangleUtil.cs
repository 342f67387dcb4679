/*
 * Static helpers that build, place, scale, blend and combine XNA Rectangles, keeping no state of
 * their own. Every Center overload ends in the three-argument Center. Overloads without a parent
 * read Core.Instance.RenderManager2D.ScreenBounds at call time. The lerp overloads compute an
 * anchored placement and pass it to Lerp, starting from either the centred placement or the
 * unmodified rect. Float results are cast to int throughout, so fractions truncate toward zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public static class RectangleUtil
    {
        /// <summary>
        /// Fits rect inside newWidth by newHeight while keeping its aspect ratio, scaling by the
        /// larger ratio. 200x100 into 100x100 gives ratios 2 and 1, so the result is 100x50. With
        /// adjustPosition, half the slack replaces the original position, centring the result. In
        /// that example the offset is 25.
        /// </summary>
        public static Rectangle AdjustWithRatio(Rectangle rect, int newWidth, int newHeight, bool adjustPosition)
    {
        float wratio = (float)rect.Width / newWidth;
        float hratio = (float)rect.Height / newHeight;

        // Only the axis that has slack gets its position replaced. Rect (10,10,200,100) into
        // 100x100 with adjustPosition gives (10,25,100,50), with X still 10.
        int newX = rect.X;
        int newY = rect.Y;
        int nWidth = 0;
        int nHeight = 0;
        // Equal ratios fall to the else branch, where the scale is the same and the X offset comes
        // out as 0.
        if (wratio > hratio)
        {
            nWidth = (int)(rect.Width / wratio);
            nHeight = (int)(rect.Height / wratio);
            if (adjustPosition)
            {
                // The offset is measured from 0, not from the original Y. Math.Abs keeps it
                // non-negative.
                int offsetHeight = (int)(Math.Abs(newHeight - nHeight) / 2f);
                newY = offsetHeight;
            }
        }
        else
        {
            // Example for this branch: 100x200 into 100x100 gives ratios 1 and 2, so the size is
            // 50x100 and the X offset is 25.
            nWidth = (int)(rect.Width / hratio);
            nHeight = (int)(rect.Height / hratio);
            if (adjustPosition)
            {
                int offsetWidth = (int)(Math.Abs(newWidth - nWidth) / 2f);
                newX = offsetWidth;
            }
        }
        return new Rectangle(newX, newY, nWidth, nHeight);
    }
    /// <summary>
    /// Places rect at an anchor inside parent. Every case adds parent.X, and every case except
    /// HorizontalCenter adds parent.Y. Halves use integer division, so odd sizes round down.
    /// </summary>
    public static Rectangle Center(Rectangle rect, CenterPosition position, Rectangle parent)
        {
        switch(position)
        {
            // Only X moves here. The result keeps rect.Y and does not add parent.Y.
            case CenterPosition.HorizontalCenter:
            return new Rectangle(CenterRectangleX(rect.Width,parent.Width)+parent.X, rect.Y, rect.Width, rect.Height);
            case CenterPosition.Right:
            // Right edge flush with the parent and vertically centred. Parent (100,50,300,200) and
            // rect 51x40 give X 100+249=349 and Y 100-20+50=130.
            return new Rectangle((parent.Width - rect.Width)+parent.X, parent.Height/2 - rect.Height/2+parent.Y, rect.Width, rect.Height);
            case CenterPosition.TopRight:
            return new Rectangle((parent.Width - rect.Width)+parent.X, parent.Y, rect.Width, rect.Height);
            case CenterPosition.BottomRight:
            return new Rectangle((parent.Width - rect.Width)+parent.X, (parent.Height- rect.Height)+parent.Y, rect.Width,rect.Height);
            case CenterPosition.Left:
            return new Rectangle(parent.X,parent.Height/2 - rect.Height/2+parent.Y,rect.Width,rect.Height);
            case CenterPosition.TopLeft:
            return new Rectangle(parent.X, parent.Y, rect.Width, rect.Height);
            case CenterPosition.BottomLeft:
            return new Rectangle(parent.X,parent.Height- rect.Height+parent.Y, rect.Width, rect.Height);
            case CenterPosition.Top:
            return new Rectangle(parent.Width/2 - rect.Width/2 + parent.X, parent.Y, rect.Width, rect.Height);
            case CenterPosition.Bottom:
            return new Rectangle(parent.Width/2 - rect.Width/2 + parent.X, parent.Height - rect.Height+parent.Y, rect.Width, rect.Height);
            case CenterPosition.Center:
            // Same parent and rect: X 150-25+100=225, Y 130. Halving each side separately can
            // differ by one from halving the difference.
            return new Rectangle(parent.Width/2 - rect.Width/2 + parent.X, parent.Height/2 - rect.Height/2+parent.Y, rect.Width, rect.Height);
            default:
            // Any unlisted CenterPosition returns rect unchanged, position included.
            return rect;
        }
    }
    public static Rectangle Center(Rectangle rect, CenterPosition position)
        {
            Rectangle parent = Core.Instance.RenderManager2D.ScreenBounds;
            return Center(rect, position, parent);
    }
    public static Rectangle Center(Rectangle rect, CenterPosition position,float lerpFactor)
        {
           // The start is the centred placement in the screen bounds, and Lerp blends toward the
           // anchored one by lerpFactor.
           Rectangle toLerpTo = Center(rect, position);
           Rectangle lerpFrom = Center(rect, CenterPosition.Center);
        return Lerp(lerpFrom, toLerpTo, lerpFactor);
    }
    public static Rectangle Center(Rectangle rect, CenterPosition position, Rectangle parent,float lerpFactor)
        {
            // Like the screen overload, but both placements are inside the given parent.
            Rectangle toLerpTo = Center(rect, position,parent);
            Rectangle lerpFrom = Center(rect, CenterPosition.Center, parent);
        return Lerp(lerpFrom, toLerpTo, lerpFactor);
    }
    public static Rectangle Center(Rectangle rect, CenterPosition position, float lerpFactor, bool fromCenter)
        {
           Rectangle toLerpTo = Center(rect, position);
           // When false, the blend starts from rect as passed, so its own position feeds into
           // every intermediate result.
           if (fromCenter)
           {
                Rectangle lerpFrom = Center(rect, CenterPosition.Center);
            return Lerp(lerpFrom, toLerpTo, lerpFactor);
        }
        return Lerp(rect, toLerpTo, lerpFactor);
    }
    public static Rectangle Center(Rectangle rect, CenterPosition position,
                                          Rectangle parent, float lerpFactor, bool fromCenter)
        {
        Rectangle toLerpTo = Center(rect, position, parent);
        if (fromCenter)
        {
            Rectangle lerpFrom = Center(rect, CenterPosition.Center, parent);
            return Lerp(lerpFrom, toLerpTo, lerpFactor);
        }
        return Lerp(rect, toLerpTo, lerpFactor);
    }
    /// <summary>
    /// Only the size scales, and the top-left stays put. Width 101 at 0.5 gives 50.
    /// </summary>
    public static Rectangle Scale(Rectangle rect,float scale)
    {
        return new Rectangle(rect.X,rect.Y,(int)(rect.Width*scale),(int)(rect.Height*scale));
    }
    /// <summary>
    /// Per-axis version: X scales Width and Y scales Height.
    /// </summary>
    public static Rectangle Scale(Rectangle r,Vector2 scale)
    {
        return new Rectangle(r.X,r.Y,(int)(r.Width*scale.X),(int)(r.Height*scale.Y));
    }
    public static Rectangle Lerp(Rectangle start, Rectangle end, float amount)
    {
        Rectangle result = new Rectangle();
            // Each component is blended on its own and then cast, so any fractional part is
            // dropped toward zero.
            result.X = (int)FloatUtil.Lerp(start.X, end.X, amount);
            result.Y = (int)FloatUtil.Lerp(start.Y, end.Y, amount);
            result.Width = (int)FloatUtil.Lerp(start.Width, end.Width, amount);
            result.Height = (int)FloatUtil.Lerp(start.Height, end.Height, amount);
        return result;
    }
    /// <summary>
    /// Keeps the size but moves the rect to the origin, which suits use as a source rectangle.
    /// </summary>
    public static Rectangle ZeroPosition(Rectangle rect)
    {
        return new Rectangle(0, 0, rect.Width, rect.Height);
    }
    public static Rectangle Position(Vector2 vector)
    {
        // Gives a zero-size rectangle at the point, with fractions truncated.
        return new Rectangle((int)vector.X, (int)vector.Y, 0, 0);
    }
    public static Rectangle Position(Rectangle start, Vector2 vector)
    {
        // Keeps the size of start and takes the position from vector.
        return new Rectangle((int)vector.X, (int)vector.Y, start.Width, start.Height);
    }
    public static Rectangle Position(Rectangle start,int x, int y)
        {
        return new Rectangle(x, y, start.Width, start.Height);
        }
    public static bool Intersects(Rectangle r1, Rectangle r2)
        {
            // All comparisons are inclusive, so rectangles that only touch count as intersecting.
            // For r1 (0,0,10,10), r1.Right is 10, and an r2 with X 10 passes the first test.
            return r2.Left <= r1.Right &&
                    r2.Right >= r1.Left &&
                    r2.Top <= r1.Bottom &&
                    r2.Bottom >= r1.Top;
        }
    public static Rectangle Add(Rectangle rect1, Rectangle rect2)
    {
        // Adds all four components, so the sizes grow as well as the positions.
        return new Rectangle(rect1.X+rect2.X,rect1.Y+rect2.Y,rect1.Width+rect2.Width,rect1.Height+rect2.Height);
    }
    public static Rectangle Multiply(Rectangle rect1, Rectangle rect2)
    {
        // Multiplies component by component, sizes included.
        return new Rectangle(rect1.X*rect2.X,rect1.Y*rect2.Y,rect1.Width*rect2.Width,rect1.Height*rect2.Height);
    }
    public static Rectangle Multiply(Rectangle rect1, float value)
        {
            return new Rectangle((int)(rect1.X * value), (int)(rect1.Y * value), (int)(rect1.Width * value), (int)(rect1.Height * value));
    }
    public static Rectangle Multiply(Rectangle rect1, float xvalue,float yvalue)
        {
            // Only the position scales here. Width and height are kept.
            return new Rectangle((int)(rect1.X * xvalue), (int)(rect1.Y * yvalue), rect1.Width, rect1.Height);
        }
    public static Rectangle Multiply(Rectangle rect1, Vector2 value)
        {
            // X scales both X and Width, and Y scales both Y and Height.
            return new Rectangle((int)(rect1.X * value.X), (int)(rect1.Y * value.Y), (int)(rect1.Width * value.X), (int)(rect1.Height * value.Y));
    }
    public static Rectangle Multiply(Rectangle rect1, int value)
        {
        // Pure int arithmetic, so nothing is truncated.
        return new Rectangle(rect1.X * value, rect1.Y * value, rect1.Width * value, rect1.Height * value);
    }
    public static Rectangle Multiply(Rectangle rect1, float x, float y, float width, float height)
        {
            return new Rectangle((int)(rect1.X * x), (int)(rect1.Y * y), (int)(rect1.Width * width), (int)(rect1.Height * height));
        }
    #region Get Rectangle
    public static Rectangle GetStringRectangle(string text, NucleusFont font, Vector2 position)
        {
        // The width and height come from the font's own measurement of the whole string, truncated
        // to whole pixels.
        Vector2 a = font.MeasureString(text);
        return new Rectangle((int)position.X, (int)position.Y, (int)a.X,(int)a.Y);
        }
    public static Rectangle GetStringRectangle(string text, SpriteFont font, Vector2 position)
    {
        Vector2 a = font.MeasureString(text);
        return new Rectangle((int)position.X, (int)position.Y, (int)a.X, (int)a.Y);
    }
    public static Rectangle GetStringRectangle(string text, SpriteFont font, Vector2 position, Vector2 scale)
        {
        Vector2 a = font.MeasureString(text);
        // The scale is applied to the measured size before truncation, so (10.6,20) times 0.5
        // gives 5x10.
        a *= scale;
        return new Rectangle((int)position.X, (int)position.Y, (int)a.X, (int)a.Y);
    }
    public static Rectangle GetStringRectangle(string text, SpriteFont font, Vector2 position,float scale)
        {
        Vector2 a = font.MeasureString(text);
        a *= scale;
        return new Rectangle((int)position.X, (int)position.Y, (int)a.X, (int)a.Y);
    }
    public static Rectangle GetTextureRectangle(Texture2D texture)
    {
        // The rect covers the whole texture at the origin, in pixel units.
        return new Rectangle(0, 0, texture.Width, texture.Height);
    }
    public static Rectangle GetTextureRectangle(Texture2D texture,Vector2 position)
    {
        return new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height);
    }
    public static Rectangle GetTextureRectangle(Texture2D texture, Vector2 position, Vector2 Size)
    {
        // Size is a scale factor per axis, not a pixel size.
        return new Rectangle((int)position.X, (int)position.Y, (int)(texture.Width*Size.X), (int)(texture.Height*Size.Y));
    }
    public static Rectangle GetTextureRectangle(Texture2D texture, Vector2 position, float Size)
    {
        return new Rectangle((int)position.X, (int)position.Y, (int)(texture.Width * Size), (int)(texture.Height * Size));
    }
    public static Rectangle FromVector2(Vector2 vec,int width,int height)
        {
        return new Rectangle((int)vec.X, (int)vec.Y, width, height);
    }
    #endregion
    #region Center Rectangle
    public static int CenterRectangleX(Rectangle rectangle,int viewWidth)
        {
        // Both halves are floored separately. With view 300, width 51 and X 10, this gives
        // 150-25+10=135.
        int rw = viewWidth / 2;
        int rtw = rectangle.Width / 2;
        // Adding rectangle.X makes the result relative to the rectangle's own X, unlike the int
        // overload.
        return (rw - rtw)+rectangle.X;
        }
    public static int CenterRectangleX(int width,int viewWidth)
        {
        int rw = viewWidth / 2;
        int rtw = width / 2;
        // Measured from 0. View 301 and width 51 give 150-25=125.
        return (rw - rtw);
        }
    public static int CenterRectangleY(Rectangle rectangle, int viewHeight)
        {
        int rh = viewHeight / 2;
        int rth = rectangle.Height / 2;
        return (rh - rth)+rectangle.Y;
        }
    public static int CenterRectangleY(int Height, int viewHeight)
        {
        int rh = viewHeight / 2;
        int rth = Height / 2;
        return (rh - rth);
        }
    /// <summary>
    /// Because of the Rectangle overloads of CenterRectangleX/Y, the rect's existing position is
    /// added to each offset.
    /// </summary>
    public static Rectangle CenterRectangle(Rectangle rectangle, int viewWidth, int viewHeight)
        {
        return new Rectangle(CenterRectangleX(rectangle, viewWidth), CenterRectangleY(rectangle, viewHeight), rectangle.Width, rectangle.Height);
        }
    public static Rectangle CenterRectangle(Rectangle rectangle, Rectangle viewRectangle)
        {
        // Only viewRectangle's width and height are used, and its X and Y are ignored.
        return new Rectangle(CenterRectangleX(rectangle, viewRectangle.Width), CenterRectangleY(rectangle, viewRectangle.Height), rectangle.Width, rectangle.Height);
        }
    #endregion
    public static Rectangle Transform(Rectangle rect, Matrix world)
        {
        // Only the top-left corner goes through the matrix. The size is copied unchanged, so
        // rotation or scale in world never resizes the result.
        Vector2 pos = new Vector2(rect.X, rect.Y);
        pos = Vector2.Transform(pos, world);
        return new Rectangle((int)pos.X, (int)pos.Y, rect.Width, rect.Height);
        }
}
}
