using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{ /// <summary>
    /// Stereoscopic static class, translates vector2 types for resolution of stereoscopic rendering to the left/right/top/bottom parts of the frame.
    /// </summary>
    public static class StereoscopicUtil
    {
        /// <summary>
        /// Translates vector2 Frames for stereoscopic mode.
        /// </summary>
        /// <param name="ResolutionWidth">width of the normal buffer</param>
        /// <param name="ResolutionHeight">heigth of the normal buffer</param>
        /// <param name="StereoMode">the mode of stereo</param>
        /// <param name="leftSize">width and height of the left frame</param>
        /// <param name="leftPosition">vector2 of left frame</param>
        /// <param name="rightSize">width and height of the right frame</param>
        /// <param name="rightPosition">vector2 of right frame</param>
        public static void GetFrames(int ResolutionWidth, int ResolutionHeight, StereoscopicType StereoMode, out Vector2 leftSize, out Vector2 leftPosition, out Vector2 rightSize, out Vector2 rightPosition)
        {
            // Any mode other than SBSVertical leaves all four outputs as zero vectors.
            leftSize = Vector2.Zero;
            rightSize = Vector2.Zero;
            leftPosition = Vector2.Zero;
            rightPosition = Vector2.Zero;

            switch (StereoMode)
            {
                case StereoscopicType.SBSVertical:
                    // Integer halving drops an odd pixel, e.g. a width of 801 gives two frames 400
                    // wide at x 0 and x 400.
                    int halfReso = ResolutionWidth / 2;
                    leftSize = new Vector2(halfReso, ResolutionHeight);
                    leftPosition = new Vector2(0, 0);
                    rightSize = new Vector2(halfReso, ResolutionHeight);
                    rightPosition = new Vector2(halfReso, 0);

                    break;



            }
        }
        /// <summary>
        /// Vector2 -> transformation matrix to be used with the sprite batch to indicate the part of the buffer to be rendered.
        /// </summary>
        /// <param name="mode">mode of stereoscopic rendering</param>
        public static Matrix GetFrameMatrix(StereoscopicType mode)
        {
            switch (mode)
            {
                case StereoscopicType.SBSVertical:


                    // Halves the x scale so a full-width sprite batch fits one half of the frame;
                    // any other mode returns identity.
                    Matrix m = Matrix.CreateScale(0.5f, 1, 1);


                    return m;


            }

            return Matrix.Identity;
        }
    }

}
